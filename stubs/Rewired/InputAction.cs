// Stand-in for Rewired (input library): an action as the input manager's data defines it.
namespace Rewired
{
    public class InputAction
    {
        public int id { get; }

        public string descriptiveName { get; }

        public int categoryId { get; }
    }
}
