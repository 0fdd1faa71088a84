using System;
using System.Collections.Generic;
using System.Linq;
using Rewired;
using Rewired.Data;

namespace MicroTown
{
    /// <summary>
    /// Rewired data store that keeps the players' controller maps in RewiredPlayerPrefsCapture
    /// rather than in PlayerPrefs, so ControlsManager can carry them in the profile blob. Each
    /// device of each player has one key, holding the XML of its maps, one per line.
    /// </summary>
    public class UserDataStore_FakePlayerPrefs : UserDataStore, IRewiredPlayerPrefsCapturer
    {
        private static readonly ControllerType[] controllerTypes = { ControllerType.Keyboard, ControllerType.Mouse, ControllerType.Joystick };

        public RewiredPlayerPrefsCapture PlayerPrefs => RewiredPlayerPrefsCapture.Instance;

        public override void Save()
        {
            IList<Player> players = ReInput.players.AllPlayers;
            for (int i = 0; i < players.Count; i++)
            {
                foreach (ControllerType type in controllerTypes)
                {
                    foreach (Controller controller in GetControllers(players[i], type))
                    {
                        IEnumerable<string> maps = players[i].controllers.maps.GetMaps(type, controller.id).Select(m => m.ToXmlString());
                        PlayerPrefs.SetString(GetKey(i, type, controller.id), string.Join("\n", maps));
                    }
                }
            }

            PlayerPrefs.Save();
        }

        /// <summary>
        /// Every device first gets its default maps back; a device with a stored key then takes the
        /// stored maps, so an empty store leaves the defaults.
        /// </summary>
        public override void Load()
        {
            IList<Player> players = ReInput.players.AllPlayers;
            for (int i = 0; i < players.Count; i++)
            {
                foreach (ControllerType type in controllerTypes)
                {
                    players[i].controllers.maps.LoadDefaultMaps(type);
                    foreach (Controller controller in GetControllers(players[i], type))
                    {
                        string key = GetKey(i, type, controller.id);
                        if (!PlayerPrefs.HasKey(key))
                        {
                            continue;
                        }

                        foreach (string xml in PlayerPrefs.GetString(key).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            players[i].controllers.maps.AddMapFromXml(type, controller.id, xml);
                        }
                    }
                }
            }
        }

        private static IEnumerable<Controller> GetControllers(Player player, ControllerType type)
        {
            switch (type)
            {
                case ControllerType.Keyboard:
                    return player.controllers.hasKeyboard ? new Controller[] { player.controllers.Keyboard } : new Controller[0];
                case ControllerType.Mouse:
                    return player.controllers.hasMouse ? new Controller[] { player.controllers.Mouse } : new Controller[0];
                default:
                    return player.controllers.Joysticks;
            }
        }

        private static string GetKey(int playerIndex, ControllerType type, int controllerId)
        {
            return "P" + playerIndex + "_" + type + "_" + controllerId;
        }
    }
}
