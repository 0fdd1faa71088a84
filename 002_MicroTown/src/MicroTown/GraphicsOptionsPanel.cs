/*
 * Lets the player view and change the graphics settings on Options.Instance: screen mode,
 * resolution, frame-rate cap, vsync, UI scaling mode and UI scale. Each dropdown entry is an
 * OptionData subclass carrying its typed value. Opening fills every dropdown from the current
 * Options, and each handler writes the selection back. Some settings depend on others, so
 * ToogleDropdowns re-derives which dropdowns can be used after Opening and after changes to screen
 * mode, vsync, UI scaling or UI scale. Cancel or the back button returns to OptionsPanel.
 */
using System.Linq;
using JetBrains.Annotations;
using QuickPanel;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MicroTown
{
    public class GraphicsOptionsPanel : Panel, IInputActionReceiver
    {
        private class ScreenModeOptionData : TMP_Dropdown.OptionData
        {
            public readonly FullScreenMode screenMode;
            public ScreenModeOptionData(FullScreenMode screenMode, string label) : base(label) 
            { this.screenMode = screenMode; }
        }

        /// <summary>
        /// Holds a full Resolution, but only its width and height are used, both when matching the
        /// stored size and when saving.
        /// </summary>
        private class ResolutionOptionData : TMP_Dropdown.OptionData
        {
            public readonly Resolution resolution;
            public ResolutionOptionData(Resolution resolution, string label) : base(label) 
            { this.resolution = resolution; }
        }

        private class FrameRateOptionData : TMP_Dropdown.OptionData
        {
            public readonly Options.FrameRate frameRate;
            public FrameRateOptionData(Options.FrameRate frameRate, string label) : base(label) 
            { this.frameRate = frameRate; }
        }

        private class VSyncOptionData : TMP_Dropdown.OptionData
        {
            public readonly Options.VSync vSync;
            public VSyncOptionData(Options.VSync vSync, string label) : base(label) 
            { this.vSync = vSync; }
        }

        private class UIScalingOptionData : TMP_Dropdown.OptionData
        {
            public readonly UIScaling scaling;
            public UIScalingOptionData(UIScaling scaling, string label) : base(label) 
            { this.scaling = scaling; }
        }

        private class UIScaleOptionData : TMP_Dropdown.OptionData
        {
            public readonly UIScale scale;
            public UIScaleOptionData(UIScale scale, string label) : base(label) 
            { this.scale = scale; }
        }
        
        /// <summary>
        /// ChildGameObjectsOnly limits what the Inspector will accept to objects under this panel.
        /// The code uses these references without any null checks.
        /// </summary>
        [OdinExtraAttributes.ValidateNotNull, Sirenix.OdinInspector.ChildGameObjectsOnly]
        public TMP_Dropdown screenModeDropdown;

        [OdinExtraAttributes.ValidateNotNull, Sirenix.OdinInspector.ChildGameObjectsOnly]
        public TMP_Dropdown resolutionDropdown;
        
        [OdinExtraAttributes.ValidateNotNull, Sirenix.OdinInspector.ChildGameObjectsOnly]
        public TMP_Dropdown framerateDropdown;

        [OdinExtraAttributes.ValidateNotNull, Sirenix.OdinInspector.ChildGameObjectsOnly]
        public TMP_Dropdown vsyncDropdown;
        
        [OdinExtraAttributes.ValidateNotNull, Sirenix.OdinInspector.ChildGameObjectsOnly]
        public TMP_Dropdown uiScalingDropdown;
        
        [OdinExtraAttributes.ValidateNotNull, Sirenix.OdinInspector.ChildGameObjectsOnly]
        public TMP_Dropdown uiScaleDropdown;
        
        /// <summary>
        /// Outside gameplay the panel blocks both while opening and while closing. During gameplay
        /// it uses the default blocking setup.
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
        /// Outside gameplay the panel shows and hides with no fade. During gameplay the default
        /// fading setup applies.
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
        /// Rebuilt on every open, with the resolution list re-queried from CameraManager each time.
        /// This keeps the lists in line with the current Options.
        /// </summary>
        protected override void Opening()
        {
            screenModeDropdown.SetOptions(
                o => o.screenMode == Options.Instance.GraphicsScreenMode,
                new ScreenModeOptionData(FullScreenMode.ExclusiveFullScreen, "Full screen"),
                new ScreenModeOptionData(FullScreenMode.FullScreenWindow, "Full screen (windowed)"),
                new ScreenModeOptionData(FullScreenMode.Windowed, "Window"));

            // Each usable resolution becomes a "width x height" entry, and Reverse lists them in
            // the opposite order to GetUsableResolutions. Refresh rate is not compared. So with a
            // stored size of 1920 x 1080, every entry of that width and height satisfies the
            // predicate.
            resolutionDropdown.SetOptions(
                    o => (o.resolution.width == Options.Instance.GraphicsScreenSize.width) && 
                         (o.resolution.height == Options.Instance.GraphicsScreenSize.height)
                , CameraManager.Instance.GetUsableResolutions().Select(r => new ResolutionOptionData(r, $"{r.width} x {r.height}")).Reverse());

            framerateDropdown.SetOptions(
                o => o.frameRate == Options.Instance.GraphicsFrameRate,
                new FrameRateOptionData(Options.FrameRate.Unlimited, "Unlimited"),
                new FrameRateOptionData(Options.FrameRate.CappedTo30, "Capped to 30"),
                new FrameRateOptionData(Options.FrameRate.CappedTo60, "Capped to 60"),
                new FrameRateOptionData(Options.FrameRate.CappedTo120, "Capped to 120"),
                new FrameRateOptionData(Options.FrameRate.CappedTo300, "Capped to 300"));
            
            vsyncDropdown.SetOptions(
                o => o.vSync == Options.Instance.GraphicsVSync,
                new VSyncOptionData(Options.VSync.Disabled, "Disabled (no sync)"),
                new VSyncOptionData(Options.VSync.Enabled, "Enabled (synced)"));
            
            uiScalingDropdown.SetOptions(
                o => o.scaling == Options.Instance.GraphicsUIScaling,
                new UIScalingOptionData(UIScaling.Auto, "Automatic (from resolution)"),
                new UIScalingOptionData(UIScaling.Manual, "Manual"));
            
            uiScaleDropdown.SetOptions(
                o => o.scale == Options.Instance.GraphicsUIScale,
                new UIScaleOptionData(UIScale.Unscaled10x, "Unscaled"),
                new UIScaleOptionData(UIScale.Scaled15x, "Upscaled 150%"),
                new UIScaleOptionData(UIScale.Scaled20x, "Upscaled 200%"),
                new UIScaleOptionData(UIScale.Scaled25x, "Upscaled 250%"));
            
            // Runs last, once every dropdown is filled, so which dropdowns are usable reflects the
            // settings just loaded.
            ToogleDropdowns();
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
        /// Returning false reports any other input as not consumed.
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
        /// The new mode is stored first. The current screen size is then assigned back to itself,
        /// which runs the GraphicsScreenSize setter again with an unchanged value while the new
        /// mode is in place. ToogleDropdowns then locks or unlocks the resolution dropdown, which
        /// is unusable in Windowed mode.
        /// </summary>
        [UsedImplicitly]
        public void ScreenModeOptionChanged()
        {
            SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);
            var selected = screenModeDropdown.GetCurrentOption<ScreenModeOptionData>();
            Options.Instance.GraphicsScreenMode = selected.screenMode;
            Options.Instance.GraphicsScreenSize = Options.Instance.GraphicsScreenSize;
            ToogleDropdowns();
        }

        /// <summary>
        /// Builds a ScreenSize from just the width and height of the chosen Resolution.
        /// ToogleDropdowns is not called because resolution feeds none of its conditions.
        /// </summary>
        [UsedImplicitly]
        public void ResolutionOptionChanged()
        {
            SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);
            var selected = resolutionDropdown.GetCurrentOption<ResolutionOptionData>();
            var newSize = new CameraManager.ScreenSize(selected.resolution.width, selected.resolution.height);
            Options.Instance.GraphicsScreenSize = newSize;
        }

        /// <summary>
        /// Frame rate feeds none of the conditions in ToogleDropdowns, so no refresh is needed
        /// here.
        /// </summary>
        [UsedImplicitly]
        public void FrameRateOptionChanged()
        {
            SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);
            var selected = framerateDropdown.GetCurrentOption<FrameRateOptionData>();
            Options.Instance.GraphicsFrameRate = selected.frameRate;
        }

        /// <summary>
        /// Enabling vsync locks the frame-rate dropdown and disabling it unlocks it, so the
        /// dropdowns are refreshed after storing the change.
        /// </summary>
        [UsedImplicitly]
        public void VSyncOptionChanged()
        {
            SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);
            var selected = vsyncDropdown.GetCurrentOption<VSyncOptionData>();
            Options.Instance.GraphicsVSync = selected.vSync;
            ToogleDropdowns();
        }
        
        /// <summary>
        /// Switching to Manual unlocks the UI scale dropdown, and switching back to Auto locks it
        /// again.
        /// </summary>
        [UsedImplicitly]
        public void UIScalingOptionChanged()
        {
            SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);
            var selected = uiScalingDropdown.GetCurrentOption<UIScalingOptionData>();
            Options.Instance.GraphicsUIScaling = selected.scaling;
            ToogleDropdowns();
        }
        
        [UsedImplicitly]
        public void UIScaleOptionChanged()
        {
            SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);
            var selected = uiScaleDropdown.GetCurrentOption<UIScaleOptionData>();
            Options.Instance.GraphicsUIScale = selected.scale;
            ToogleDropdowns();
        }

        [UsedImplicitly]
        public void BackClicked()
        {
            SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);
            Back();
        }

        /// <summary>
        /// Reads every condition from Options rather than from the dropdowns, so the result is the
        /// same whichever handler calls it. For example, Windowed mode with vsync Enabled and
        /// scaling Auto locks the resolution, frame rate and UI scale dropdowns. Locking a dropdown
        /// leaves its stored value as it is.
        /// </summary>
        private void ToogleDropdowns()
        {
            resolutionDropdown.interactable = (Options.Instance.GraphicsScreenMode != FullScreenMode.Windowed);
            framerateDropdown.interactable = (Options.Instance.GraphicsVSync != Options.VSync.Enabled);
            uiScaleDropdown.interactable = (Options.Instance.GraphicsUIScaling == UIScaling.Manual);
        }

        /// <summary>
        /// Closing is requested before OptionsPanel is opened, handing control back to the general
        /// options screen. Both Cancel and the back button end here.
        /// </summary>
        private void Back()
        {
            RequestClosing();
            PanelManager.Instance.OpenPanel<OptionsPanel>();
        }
    }

   
}
