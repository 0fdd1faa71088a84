// Stand-in for Rewired (input library): the result of polling the devices for the first element pressed.
using UnityEngine;

namespace Rewired
{
    /// <summary>
    /// The default value is a failed poll (success false), which is all polling yields with no
    /// device pressed.
    /// </summary>
    public struct ControllerPollingInfo
    {
        public bool success { get; }

        public ControllerType controllerType { get; }

        public int controllerId { get; }

        public ControllerElementType elementType { get; }

        public int elementIdentifierId { get; }

        public int elementIndex { get; }

        public Pole axisPole { get; }

        public KeyCode keyboardKey { get; }
    }
}
