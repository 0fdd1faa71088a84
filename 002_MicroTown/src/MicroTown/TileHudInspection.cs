using System;
using JetBrains.Annotations;
using UnityEngine;

namespace MicroTown
{
    /// <summary>
    /// Component that displays tile information.
    /// </summary>
    public class TileHudInspection : EntityHudInspection
    {
        private Tile _tile;
        
        /// <summary>
        /// Performs initializing setup.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            
            // The inspection starts hidden until Show is called with a tile.
            Hide();
        }

        /// <summary>
        /// An update function performed during the game's Update cycle.
        /// </summary>
        /// <param name="deltaTime">Simulation time passed since the last managed update call.</param>
        public void ManagedUpdate(float deltaTime)
        {
        }

        /// <summary>
        /// Gets the general tooltip caption text.
        /// </summary>
        protected override string GetGeneralTooltipCaption()
        {
            // The tooltip callbacks read _tile, so they depend on Show having been called first.
            return CodexManager.Instance.GetFormattedText("[T=" + _tile.TileDefinition.designation + "]");
        }

        /// <summary>
        /// Gets the general tooltip description text.
        /// </summary>
        protected override string GetGeneralTooltipDescription()
        {
            return CodexManager.Instance.GetFormattedText(_tile.TileDefinition);
        }

        /// <summary>
        /// Displays the specified tile.
        /// </summary>
        /// <param name="tile">The tile to display.</param>
        public void Show(Tile tile)
        {
            _tile = tile;
            gameObject.SetActive(true);
            iconDisplay.Display(tile.TileDefinition);
            // The caption uses the tile markup with a trailing '#', unlike the tooltip caption; a
            // tilled surface appends a suffix.
            captionText.text = CodexManager.Instance.GetFormattedText("[T=" + tile.TileDefinition.designation + "#]");
            switch (tile.CurrentSurface)
            {
                case TileSurface.Normal:
                    break;
                case TileSurface.Tilled:
                    captionText.text += " (Tilled)";
                    break;
                // Any surface other than Normal or Tilled throws, so a new surface value needs a
                // case here.
                default:
                    throw new ArgumentOutOfRangeException();
            }
            // Tiles have no description text; clearing it removes text left from a previous
            // entity.
            descriptionText.text = "";
        }

        /// <summary>
        /// Hides the info.
        /// </summary>
        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
