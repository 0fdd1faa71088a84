/*
 * Lets the player view and change the gameplay settings held on Options.Instance, using six
 * dropdowns and one toggle. Each dropdown entry is a small OptionData subclass that carries its
 * enum value next to the label. A handler can therefore read the choice back as a typed value
 * rather than as an index or as text. Opening rebuilds every list against the stored settings and
 * sets the toggle. After that, each change handler plays a click, reads the selection and passes
 * it to Options. Cancel or the back button closes this panel and reopens OptionsPanel.
 */
using JetBrains.Annotations;
using QuickPanel;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MicroTown
{
    public class GameplayOptionsPanel : Panel, IInputActionReceiver
    {
        /// <summary>
        /// Dropdown entry that pairs a shake mode with its label. The screenshake dropdown must
        /// hold entries of this exact subclass, because ScreenShakeOptionChanged reads them back
        /// through GetCurrentOption&lt;ScreenshakeOptionData&gt;. The other nested classes follow
        /// the same pattern for their own settings.
        /// </summary>
        private class ScreenshakeOptionData : TMP_Dropdown.OptionData
        {
            /// <summary>
            /// Set only in the constructor, so an entry's value cannot drift away from its label
            /// once the list is built.
            /// </summary>
            public readonly ScreenshakeManager.ShakeMode shakeMode;
            public ScreenshakeOptionData(ScreenshakeManager.ShakeMode shakeMode, string label) : base(label) 
            { this.shakeMode = shakeMode; }
        }

        private class GoalDisplayOptionData : TMP_Dropdown.OptionData
        {
            public readonly Options.GoalHudDisplay goalDisplay;
            public GoalDisplayOptionData(Options.GoalHudDisplay goalDisplay, string label) : base(label) 
            { this.goalDisplay = goalDisplay; }
        }

        private class AutosaveIntervalOptionData : TMP_Dropdown.OptionData
        {
            public readonly Options.AutosaveInterval autosaveInterval;
            public AutosaveIntervalOptionData(Options.AutosaveInterval autosaveInterval, string label) : base(label) 
            { this.autosaveInterval = autosaveInterval; }
        }

        private class DragModeOptionData : TMP_Dropdown.OptionData
        {
            public readonly InputManager.DragMode dragMode;
            
            public DragModeOptionData(InputManager.DragMode dragMode, string label) : base(label)
            {
                this.dragMode = dragMode;
            }
        }
        
        private class PanSpeedOptionData : TMP_Dropdown.OptionData
        {
            public readonly CameraManager.PanSpeed panSpeed;
            
            public PanSpeedOptionData(CameraManager.PanSpeed panSpeed, string label) : base(label)
            {
                this.panSpeed = panSpeed;
            }
        }

        private class CursorStyleOptionData : TMP_Dropdown.OptionData
        {
            public readonly Options.CursorStyle cursorStyle;
            
            public CursorStyleOptionData(Options.CursorStyle cursorStyle, string label) : base(label)
            {
                this.cursorStyle = cursorStyle;
            }
        }
        
        /// <summary>
        /// ChildGameObjectsOnly limits what the Inspector will accept to objects under this panel.
        /// Opening and the change handlers use these references without any null checks.
        /// </summary>
        [OdinExtraAttributes.ValidateNotNull, Sirenix.OdinInspector.ChildGameObjectsOnly]
        public TMP_Dropdown dragModeDropdown;

        [OdinExtraAttributes.ValidateNotNull, Sirenix.OdinInspector.ChildGameObjectsOnly]
        public TMP_Dropdown panSpeedDropdown;

        [OdinExtraAttributes.ValidateNotNull, Sirenix.OdinInspector.ChildGameObjectsOnly]
        public TMP_Dropdown cursorStyleDropdown;
        
        [OdinExtraAttributes.ValidateNotNull, Sirenix.OdinInspector.ChildGameObjectsOnly]
        public TMP_Dropdown screenShakeDropdown;
        
        [OdinExtraAttributes.ValidateNotNull, Sirenix.OdinInspector.ChildGameObjectsOnly]
        public TMP_Dropdown goalDisplayDropdown;
        
        [OdinExtraAttributes.ValidateNotNull, Sirenix.OdinInspector.ChildGameObjectsOnly]
        public TMP_Dropdown autosaveIntervalDropdown;
        
        [OdinExtraAttributes.ValidateNotNull, Sirenix.OdinInspector.ChildGameObjectsOnly]
        public Toggle runInBackgroundToggle;

        /// <summary>
        /// Outside gameplay (Game.Instance.InGameplay is false), the panel blocks both while
        /// opening and while closing. During gameplay it falls back to the panel's default blocking
        /// setup.
        /// </summary>
        public override PanelBlocker.BlockingSetup BlockingSetup
        {
            get
            {
                if (!Game.Instance.InGameplay)
                {
                    return PanelBlocker.BlockingSetup.OnOpenAndClose;
                }

                return defaultBlockingSetup;
            }
        }

        /// <summary>
        /// Outside gameplay the panel appears and disappears with no fade. During gameplay the
        /// default fading setup applies.
        /// </summary>
        public override PanelFader.FadingSetup FadingSetup
        {
            get
            {
                if (!Game.Instance.InGameplay)
                {
                    return PanelFader.FadingSetup.DontFade;
                }

                return defaultFadingSetup;
            }
        }

        public override void Initialized()
        {
        }

        public override void ManagedUpdate(float deltaTime)
        {
        }

        /// <summary>
        /// Every dropdown is rebuilt each time the panel opens, so the lists always start from the
        /// values Options holds at that moment. The first argument to SetOptions is a predicate
        /// that compares an entry with the stored setting. Entries are listed in the order they are
        /// passed.
        /// </summary>
        protected override void Opening()
        {
            // For example, if GameplayDragMode is SecondaryReverse, only the fifth entry satisfies
            // the predicate.
            dragModeDropdown.SetOptions(o => o.dragMode == Options.Instance.GameplayDragMode,
                    new DragModeOptionData(InputManager.DragMode.Disabled, "Disabled"),
                    new DragModeOptionData(InputManager.DragMode.Primary, "Left mouse button"),
                    new DragModeOptionData(InputManager.DragMode.PrimaryReverse, "Left mouse button (reverse)"),
                    new DragModeOptionData(InputManager.DragMode.Secondary, "Right mouse button"),
                    new DragModeOptionData(InputManager.DragMode.SecondaryReverse, "Right mouse button (reverse)"));
            
            panSpeedDropdown.SetOptions(o => o.panSpeed == Options.Instance.GameplayPanSpeed,
                    new PanSpeedOptionData(CameraManager.PanSpeed.Cinematic, "Cinematic"),
                    new PanSpeedOptionData(CameraManager.PanSpeed.Slow, "Slow"),
                    new PanSpeedOptionData(CameraManager.PanSpeed.Normal, "Normal"),
                    new PanSpeedOptionData(CameraManager.PanSpeed.Fast, "Fast"));
            
            cursorStyleDropdown.SetOptions(o => o.cursorStyle == Options.Instance.GameplayCursorStyle,
                    new CursorStyleOptionData(Options.CursorStyle.Custom, "Custom"),
                    new CursorStyleOptionData(Options.CursorStyle.Small, "Custom (small)"),
                    new CursorStyleOptionData(Options.CursorStyle.System, "System Default"));
            
            screenShakeDropdown.SetOptions(o => o.shakeMode == Options.Instance.GameplayShakeMode,
                    new ScreenshakeOptionData(ScreenshakeManager.ShakeMode.None, "None"),
                    new ScreenshakeOptionData(ScreenshakeManager.ShakeMode.Reduced, "Reduced"),
                    new ScreenshakeOptionData(ScreenshakeManager.ShakeMode.Normal, "Normal"),
                    new ScreenshakeOptionData(ScreenshakeManager.ShakeMode.Exaggerated, "Exaggerated"));
            screenShakeDropdown.Hide();

            goalDisplayDropdown.SetOptions(o => o.goalDisplay == Options.Instance.GameplayGoalHudDisplay,
                    new GoalDisplayOptionData(Options.GoalHudDisplay.Full, "Full"),
                    new GoalDisplayOptionData(Options.GoalHudDisplay.Brief, "Brief"),
                    new GoalDisplayOptionData(Options.GoalHudDisplay.Hidden, "Hidden"));
            
            autosaveIntervalDropdown.SetOptions(o => o.autosaveInterval == Options.Instance.GameplayAutosaveInterval,
                    new AutosaveIntervalOptionData(Options.AutosaveInterval.Never, "Never"),
                    new AutosaveIntervalOptionData(Options.AutosaveInterval.Minutes10, "Every 10 minutes"),
                    new AutosaveIntervalOptionData(Options.AutosaveInterval.Minutes20, "Every 20 minutes"),
                    new AutosaveIntervalOptionData(Options.AutosaveInterval.Minutes30, "Every 30 minutes"),
                    new AutosaveIntervalOptionData(Options.AutosaveInterval.Minutes60, "Every 60 minutes"));

            runInBackgroundToggle.isOn = Options.Instance.GameplayRunInBackground;
        }

        protected override void Opened()
        {
        }

        protected override void Closing()
        {
        }

        protected override void Closed()
        {
        }

        /// <summary>
        /// Only Cancel is handled, and it acts like the back button but without the click sound.
        /// Returning false for any other input reports that this panel did not consume it.
        /// </summary>
        public bool ProcessInput(InputAction input)
        {
            if (input == InputAction.Cancel)
            {
                Back();
                return true;
            }

            return false;
        }

        /// <summary>
        /// UsedImplicitly tells JetBrains analysis that this method is reached without a code
        /// reference, so it is not flagged as unused. The cast in GetCurrentOption relies on
        /// Opening having filled this dropdown with DragModeOptionData entries.
        /// </summary>
        [UsedImplicitly]
        public void DragModeOptionChanged()
        {
            SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);
            var selected = dragModeDropdown.GetCurrentOption<DragModeOptionData>();
            Options.Instance.GameplayDragMode = selected.dragMode;
        }
        
        /// <summary>
        /// Same steps as DragModeOptionChanged: click, read the typed entry, then hand its pan
        /// speed to Options.
        /// </summary>
        [UsedImplicitly]
        public void PanSpeedOptionChanged()
        {
            SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);
            var selected = panSpeedDropdown.GetCurrentOption<PanSpeedOptionData>();
            Options.Instance.GameplayPanSpeed = selected.panSpeed;
        }
        
        /// <summary>
        /// Relies on Opening having filled cursorStyleDropdown with CursorStyleOptionData entries.
        /// </summary>
        [UsedImplicitly]
        public void CursorStyleOptionChanged()
        {
            SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);
            var selected = cursorStyleDropdown.GetCurrentOption<CursorStyleOptionData>();
            Options.Instance.GameplayCursorStyle = selected.cursorStyle;
        }
        
        /// <summary>
        /// Relies on Opening having filled screenShakeDropdown with ScreenshakeOptionData entries.
        /// </summary>
        [UsedImplicitly]
        public void ScreenShakeOptionChanged()
        {
            SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);
            var selected = screenShakeDropdown.GetCurrentOption<ScreenshakeOptionData>();
            Options.Instance.GameplayShakeMode = selected.shakeMode;
        }
        
        /// <summary>
        /// Relies on Opening having filled goalDisplayDropdown with GoalDisplayOptionData entries.
        /// </summary>
        [UsedImplicitly]
        public void GoalDisplayOptionChanged()
        {
            SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);
            var selected = goalDisplayDropdown.GetCurrentOption<GoalDisplayOptionData>();
            Options.Instance.GameplayGoalHudDisplay = selected.goalDisplay;
        }
        
        /// <summary>
        /// Relies on Opening having filled autosaveIntervalDropdown with AutosaveIntervalOptionData
        /// entries.
        /// </summary>
        [UsedImplicitly]
        public void AutosaveIntervalOptionChanged()
        {
            SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);
            var selected = autosaveIntervalDropdown.GetCurrentOption<AutosaveIntervalOptionData>();
            Options.Instance.GameplayAutosaveInterval = selected.autosaveInterval;
        }
        
        /// <summary>
        /// Takes no parameter: it reads the state straight from the toggle's isOn and passes it to
        /// Options.
        /// </summary>
        [UsedImplicitly]
        public void RunInBackgroundToggleChanged()
        {
            SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);
            Options.Instance.GameplayRunInBackground = runInBackgroundToggle.isOn;
        }

        [UsedImplicitly]
        public void BackClicked()
        {
            SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);
            Back();
        }

        /// <summary>
        /// Closing is requested first, and then OptionsPanel is opened, so control goes back to the
        /// general options screen. Both Cancel and the back button end here.
        /// </summary>
        private void Back()
        {
            RequestClosing();
            PanelManager.Instance.OpenPanel<OptionsPanel>();
        }
    }
}
