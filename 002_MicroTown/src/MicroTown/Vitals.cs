/*
 * Stores a saveable health value and its maximum. Construction starts at full health, Damage
 * subtracts the amount as given, and __Sync overwrites Health directly.
 */
using QuickSaver;

namespace MicroTown
{
    [Saveable]
    public class Vitals
    {
        [Save]
        public int Health { get; private set; }
        [Save]
        public int MaxHealth { get; private set; }

        public Vitals(int baseHealth)
        {
            MaxHealth = baseHealth;
            Health = MaxHealth;
        }

        [LoadConstructor]
        private Vitals()
        {
        }

        public void Damage(int amount)
        {
            Health -= amount;
        }

        public void __Sync(int mh)
        {
            Health = mh;
        }
    }
}
