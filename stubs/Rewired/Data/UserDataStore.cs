// Stand-in for Rewired (input library): the base of a component that saves and loads the players' bindings.
using UnityEngine;

namespace Rewired.Data
{
    public abstract class UserDataStore : MonoBehaviour
    {
        /// <summary>
        /// Writes the current bindings of every player to the store.
        /// </summary>
        public abstract void Save();

        /// <summary>
        /// Reads the bindings from the store into the players' maps.
        /// </summary>
        public abstract void Load();
    }
}
