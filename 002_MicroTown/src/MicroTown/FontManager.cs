/*
 * Chooses the TextMeshPro font asset that matches the current UI scale and keeps it for UI
 * components to read. Initialize picks it once, which needs UIManager.Instance and its scale to be
 * ready already. RefreshFonts picks again and asks each TMPFontAdjuster under the panel container
 * to refresh. GetComponentsInChildren is called without includeInactive, so adjusters on inactive
 * objects are skipped. GetCurrentFont only returns the cached asset and never picks again.
 */
using System;
using TMPro;
using UnityEngine;

namespace MicroTown
{
    public class FontManager : GameSystem
    {
        public static FontManager Instance { get; private set; }
        
        public TMP_FontAsset scale10xFont;
        public TMP_FontAsset scale15xFont;
        public TMP_FontAsset scale20xFont;
        public TMP_FontAsset scale25xFont;

        /// <summary>
        /// Set by ChooseFont in Initialize and RefreshFonts; null before Initialize.
        /// </summary>
        private TMP_FontAsset _currentFont;

        public override void Initialize()
        {
            Instance = this;
            _currentFont = ChooseFont();
        }

        public override void GameStarted()
        {
        }

        public override void WorldStarted(World world)
        {
        }

        public override void AlwaysUpdate(float deltaTime)
        {
        }

        public override void SystemUpdate(float deltaTime)
        {
        }

        public override void GameplayUpdate(float deltaTime)
        {
        }

        public override void GameplayPaused()
        {
        }

        public override void GameplayPausedUpdate(float deltaTime)
        {
        }

        public override void GameplayResumed()
        {
        }

        public override void WorldDismantling()
        {
        }

        public void RefreshFonts()
        {
            _currentFont = ChooseFont();
            // Adjusters outside panelContainer, or on inactive objects, are not refreshed by this
            // loop.
            var fontAdjusters = UIManager.Instance.panelManager.panelContainer.GetComponentsInChildren<TMPFontAdjuster>();
            foreach (var fontAdjuster in fontAdjusters)
            {
                fontAdjuster.RefreshFont();
            }
        }

        public TMP_FontAsset GetCurrentFont()
        {
            return _currentFont;
        }
        
        private TMP_FontAsset ChooseFont()
        {
            // One asset for each of the four scales; any other value throws
            // ArgumentOutOfRangeException.
            switch (UIManager.Instance.CurrentScale)
            {
                case UIScale.Unscaled10x:
                    return scale10xFont;
                case UIScale.Scaled15x:
                    return scale15xFont;
                case UIScale.Scaled20x:
                    return scale20xFont;
                case UIScale.Scaled25x:
                    return scale25xFont;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
