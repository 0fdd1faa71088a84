// Stand-in for Rewired (input library): the entry point to its players, devices, polling and actions.
using System.Collections.Generic;
using System.Linq;

namespace Rewired
{
    /// <summary>
    /// One player (id 0) with the keyboard and the mouse; no joystick, and no input manager data,
    /// so no action is defined.
    /// </summary>
    public static class ReInput
    {
        private static readonly Keyboard _keyboard = new Keyboard();
        private static readonly Mouse _mouse = new Mouse();

        public static PlayerHelper players { get; } = new PlayerHelper(new Player(_keyboard, _mouse));

        public static ControllerHelper controllers { get; } = new ControllerHelper();

        public static MappingHelper mapping { get; } = new MappingHelper();

        public class PlayerHelper
        {
            private readonly Player[] _players;

            internal PlayerHelper(params Player[] players)
            {
                this._players = players;
            }

            /// <summary>
            /// The player with the id, or null if there is none.
            /// </summary>
            public Player GetPlayer(int playerId)
            {
                return playerId >= 0 && playerId < this._players.Length ? this._players[playerId] : null;
            }

            public IList<Player> AllPlayers => this._players.ToList().AsReadOnly();
        }

        public class ControllerHelper
        {
            internal ControllerHelper()
            {
            }

            public PollingHelper polling { get; } = new PollingHelper();

            /// <summary>
            /// Polling finds nothing: no element of any device is pressed.
            /// </summary>
            public class PollingHelper
            {
                internal PollingHelper()
                {
                }

                public ControllerPollingInfo PollAllControllersOfTypeForFirstElementDown(ControllerType controllerType)
                {
                    return default(ControllerPollingInfo);
                }
            }
        }

        public class MappingHelper
        {
            private readonly List<InputAction> _actions = new List<InputAction>();

            internal MappingHelper()
            {
            }

            public IList<InputAction> Actions => this._actions.AsReadOnly();

            internal InputAction GetAction(int actionId)
            {
                return this._actions.FirstOrDefault(a => a.id == actionId);
            }
        }
    }
}
