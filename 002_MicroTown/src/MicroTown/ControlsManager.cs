using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using QuickPanel;
using QuickSaver;
using Rewired;
using Rewired.Data;
using UnityEngine;

namespace MicroTown
{
    /// <summary>
    /// Reads Rewired input for player 0 and saves that player's control mappings with the game
    /// under the "CO" identifier.
    /// </summary>
    public class ControlsManager : SaveableGameSystem
    {
        public static ControlsManager Instance { get; private set; }

        /// <summary>
        /// The Rewired action ids the game reads, by what they do.
        /// </summary>
        public static class Action
        {
            public const int Primary = RewiredConsts.Actions.DoPrimaryAction;
            public const int Secondary = RewiredConsts.Actions.DoSecondaryAction;
            public const int PanRight = RewiredConsts.Actions.PanRight;
            public const int PanLeft = RewiredConsts.Actions.PanLeft;
            public const int PanUp = RewiredConsts.Actions.PanUp;
            public const int PanDown = RewiredConsts.Actions.PanDown;
            public const int ShortcutBuild = RewiredConsts.Actions.AlternateMode;
            public const int OpenTechPanel = RewiredConsts.Actions.TechMenu;
            public const int PauseMenu = RewiredConsts.Actions.UICancel;
        }

        /// <summary>
        /// The camera the input system will use to convert input to world space.
        /// </summary>
        public Camera inputCamera;


        /// <summary>
        /// Current aim direction after all input has been polled.
        /// </summary>
        public Vector2 AimDirection { get; private set; }

        /// <summary>
        /// True if you have a keyboard attached
        /// </summary>
        public bool HaveKeyboard => RewiredPlayer.controllers.hasKeyboard;

        /// <summary>
        /// True if you have a mouse attached
        /// </summary>
        public bool HaveMouse => RewiredPlayer.controllers.hasMouse;

        /// <summary>
        /// True if you have a joystick of any kind attached
        /// </summary>
        public bool HaveJoystick => RewiredPlayer.controllers.joystickCount > 0;

        public Player RewiredPlayer { get; private set; }

        public bool InputProcessedByPanel { get; private set; }

        /// <summary>
        /// Holds the control mappings so they can be stored with the save data.
        /// </summary>
        public UserDataStore_FakePlayerPrefs rewiredStorage;

        /// <summary>
        /// How much should the platform coordinate live under the tapped position
        /// </summary>
        public float coordUnderPositionOffset;

        public override void Initialize()
        {
            Instance = this;

            RewiredPlayer = ReInput.players.GetPlayer(0);
        }

        public override void GameStarted()
        {
        }

        public override void WorldStarted(World world)
        {
        }

        public override void AlwaysUpdate(float deltaTime)
        {
            // Menu navigation runs every frame, whether the game is playing or paused. The result
            // tells the game whether a panel used the input this frame.
            InputProcessedByPanel = PerformMenuInput();
        }

        public override void SystemUpdate(float deltaTime)
        {
        }

        public override void GameplayUpdate(float deltaTime)
        {
            PerformPlayingInput();
        }

        public override void GameplayPausedUpdate(float deltaTime)
        {
            PerformPausedInput();
        }

        public override void GameplayPaused()
        {
        }

        public override void GameplayResumed()
        {
        }

        public override void WorldDismantling()
        {
        }

        public bool IsButtonDown(int control)
        {
            return RewiredPlayer.GetButtonDown(control);
        }

        public bool IsButtonHeld(int control)
        {
            return RewiredPlayer.GetButton(control);
        }

        public bool IsButtonUp(int control)
        {
            return RewiredPlayer.GetButtonUp(control);
        }

        public float GetButtonAxis(int control)
        {
            return RewiredPlayer.GetAxis(control);
        }

        public void RestoreControls()
        {
            RewiredPlayer.controllers.maps.LoadDefaultMaps(ControllerType.Joystick);
            RewiredPlayer.controllers.maps.LoadDefaultMaps(ControllerType.Keyboard);
            RewiredPlayer.controllers.maps.LoadDefaultMaps(ControllerType.Mouse);
        }

        [Pure]
        public string GetKeybindString(int action)
        {
            return GetRewiredActionBoundKeyNames(action);
        }

        /// <summary>
        /// SpeedUp changes game speed. A first press from Regular starts SpedUpInitial. A short
        /// press while it is still held moves to SpedUpHeld. Releasing keeps SpedUp after a tap, or
        /// goes back to Regular after a hold. Pressing again while SpedUp returns to Regular.
        /// </summary>
        private void PerformPlayingInput()
        {
            bool holdingSpeedDown = RewiredPlayer.GetButtonDown(RewiredConsts.Actions.SpeedUp);
            bool shortPressSpeedDown = RewiredPlayer.GetButtonShortPressDown(RewiredConsts.Actions.SpeedUp);
            bool upSpeedDown = RewiredPlayer.GetButtonUp(RewiredConsts.Actions.SpeedUp);

            if(holdingSpeedDown)
            {
                if(WorldManager.Instance.Speed == GameSpeed.Regular)
                {
                    WorldManager.Instance.SetGameSpeed(GameSpeed.SpedUpInitial);
                }
                else if(WorldManager.Instance.Speed == GameSpeed.SpedUp)
                {
                    WorldManager.Instance.SetGameSpeed(GameSpeed.Regular);
                }
            }
            else if(shortPressSpeedDown)
            {
                if(WorldManager.Instance.Speed == GameSpeed.SpedUpInitial)
                {
                    WorldManager.Instance.SetGameSpeed(GameSpeed.SpedUpHeld);
                }
            }
            else if(upSpeedDown)
            {
                if(WorldManager.Instance.Speed == GameSpeed.SpedUpInitial)
                {
                    WorldManager.Instance.SetGameSpeed(GameSpeed.SpedUp);
                }

                // This check is not an else branch. It reads the speed again after the change
                // above, which moved to SpedUp, not SpedUpHeld, so it cannot fire in the same
                // frame.
                if(WorldManager.Instance.Speed == GameSpeed.SpedUpHeld)
                {
                    WorldManager.Instance.SetGameSpeed(GameSpeed.Regular);
                }
            }
        }

        private void PerformPausedInput()
        {
            // Menu input is sent once a frame from AlwaysUpdate, which also runs while paused;
            // sending it here again would make one press act twice.
        }

        private bool PerformMenuInput()
        {
            // Compare the raw values with the previous ones to detect crossing the 0.5 threshold
            float upDownPrev = GetAxisTotalRawPrev(2, 3);
            float leftRightPrev = GetAxisTotalRawPrev(4, 5);

            float upDown = GetAxisTotalRaw(2, 3);
            float leftRight = GetAxisTotalRaw(4, 5);

            // A direction fires only on the frame the raw axis crosses ±0.5, so holding a stick or
            // key moves one step, not one step per frame.
            bool up = upDown <= -0.5f && upDownPrev > -0.5f;
            bool down = upDown >= 0.5f && upDownPrev < 0.5f;

            bool left = leftRight <= -0.5f && leftRightPrev > -0.5f;
            bool right = leftRight >= 0.5f && leftRightPrev < 0.5f;

            bool confirm = RewiredPlayer.GetButtonDown(RewiredConsts.Actions.UISubmit);
            bool cancel = RewiredPlayer.GetButtonDown(RewiredConsts.Actions.UICancel);

            bool specialKeyOne = RewiredPlayer.GetButtonDown(RewiredConsts.Actions.UIClear);
            // Only the first special key is bound. The rest are always false but are still passed
            // to the panels.
            bool specialKeyTwo = false;
            bool specialKeyThree = false;
            bool specialKeyFour = false;

            bool requestedInput = up || down || left || right || confirm || cancel || specialKeyOne || specialKeyTwo || specialKeyThree || specialKeyFour;
            // Panels are only called when at least one navigation input fired this frame.
            return requestedInput && PanelManager.Instance.SendInput(up, down, left, right, confirm, cancel, specialKeyOne, specialKeyTwo, specialKeyThree, specialKeyFour);
        }

        /// <summary>
        /// Gets the value of two axis together
        /// </summary>
        private float GetAxisTotal(int positiveAxisAction, int negativeAxisAction)
        {
            return GetAxisValues(positiveAxisAction, negativeAxisAction, RewiredPlayer.GetAxis);
        }

        /// <summary>
        /// Gets the value of two axis together
        /// </summary>
        private float GetAxisTotalRaw(int positiveAxisAction, int negativeAxisAction)
        {
            return GetAxisValues(positiveAxisAction, negativeAxisAction, RewiredPlayer.GetAxisRaw);
        }

        /// <summary>
        /// Gets the value of two axis together
        /// </summary>
        private float GetAxisTotalRawPrev(int positiveAxisAction, int negativeAxisAction)
        {
            return GetAxisValues(positiveAxisAction, negativeAxisAction, RewiredPlayer.GetAxisRawPrev);
        }

        /// <summary>
        /// Gets the value of two axis together with the given lookup call
        /// </summary>
        private float GetAxisValues(int positiveAxisAction, int negativeAxisAction, Func<int, float> lookupCall)
        {
            float positive = Mathf.Abs(lookupCall(positiveAxisAction));
            float negative = -Mathf.Abs(lookupCall(negativeAxisAction));

            return positive + negative;
        }

        [UsedImplicitly]
        public void OnRewiredScreenOpened()
        {
        }

        [UsedImplicitly]
        public void OnRewiredScreenClosed()
        {
        }

        /// <summary>
        /// Lists keyboard, mouse and joystick bindings joined by ";", e.g. "Up;M-0;J-3". Returns
        /// "&lt;UNB&gt;" if nothing is bound.
        /// </summary>
        [Pure, NotNull]
        private string GetRewiredActionBoundKeyNames(int action)
        {
            List<string> names = new List<string>();
            List<ActionElementMap> foundMaps = new List<ActionElementMap>();

            RewiredPlayer.controllers.maps.GetButtonMapsWithAction(ControllerType.Keyboard, action, true, foundMaps);
            // The shared foundMaps list is refilled for each controller type. This assumes
            // GetButtonMapsWithAction clears it before adding, otherwise earlier entries would be
            // counted again.
            names.AddRange(foundMaps.Select(r => ShortenKeyName(r.keyboardKeyCode.ToString())));

            RewiredPlayer.controllers.maps.GetButtonMapsWithAction(ControllerType.Mouse, action, true, foundMaps);
            names.AddRange(foundMaps.Select(r => "M-" + r.elementIndex));

            RewiredPlayer.controllers.maps.GetButtonMapsWithAction(ControllerType.Joystick, action, true, foundMaps);
            names.AddRange(foundMaps.Select(r => "J-" + r.elementIndex));

            if(names.Count == 0)
            {
                return "<UNB>";
            }

            return names.JoinToString(";");
        }

        [Pure, NotNull]
        private static string ShortenKeyName([NotNull] string name)
        {
            // Removes Unity KeyCode prefixes and suffixes, e.g. "UpArrow" becomes "Up" and
            // "Alpha1" becomes "1".
            if(name.EndsWith("Arrow"))
            {
                return name.Substring(0, name.Length - "Arrow".Length);
            }

            if(name.StartsWith("Alpha"))
            {
                return name.Substring("Alpha".Length);
            }

            return name;
        }


        public override string GetSaveIdentifier()
        {
            return "CO";
        }

        public override SystemSaver.SaveBlob GetSaveData(SaveReason reason)
        {
            // Blob version 2; loading checks this number to decide whether to apply the older-save
            // upgrade below.
            var blob = new SystemSaver.SaveBlob(2);
            // Saving must run first so that the fake PlayerPrefs dictionary holds the current
            // mappings before it is copied into the blob.
            rewiredStorage.Save();
            blob.SetStringStringDictionary("REW", rewiredStorage.PlayerPrefs.Data);
            return blob;
        }

        public override void DistributeLoadedData(SystemSaver.SaveBlob blob, LoadReason reason)
        {
            rewiredStorage.PlayerPrefs.Data = blob.GetStringStringDictionary("REW");

            rewiredStorage.Load();

            // Version 2 adds tab as speed
            if(blob.Version < 2)
            {
                AddKeyAssignment(RewiredConsts.Actions.SpeedUp, KeyCode.Tab);
            }
        }

        /// <summary>
        /// Binds a key to an action in the keyboard map with category 0 and layout 0. Any binding
        /// that conflicts with that key is removed first, so the key ends up with only this action.
        /// </summary>
        private static void AddKeyAssignment(int actionId, KeyCode keyCode)
        {
            Player.ControllerHelper controllers = Instance.RewiredPlayer.controllers;
            KeyboardMap keyMap = controllers.maps.GetMap<KeyboardMap>(controllers.Keyboard.id, 0, 0);
            ElementAssignment keyAssignment = ElementAssignment.KeyboardKeyAssignment(keyCode, ModifierKeyFlags.None, actionId, Pole.Positive);
            ActionElementMap keyMapping = new ActionElementMap(actionId, ControllerElementType.Button, Pole.Positive, keyCode, ModifierKey.None, ModifierKey.None, ModifierKey.None);
            keyMap.RemoveElementAssignmentConflicts(keyMapping);
            keyMap.ReplaceOrCreateElementMap(keyAssignment);
        }

        public override void CreateNewData(CreateReason createReason)
        {
            // A new game clears the stored mappings and loads from the now empty store.
            rewiredStorage.PlayerPrefs.Data.Clear();
            rewiredStorage.Load();
        }
    }
}
