/*
 * Base for a component that positions a fader from the open, opening and closing panel lists.
 * FadingSetup is each panel's own choice.
 */
using System.Collections.Generic;
using UnityEngine;

namespace QuickPanel
{
    public abstract class PanelFader : MonoBehaviour
    {
        public enum FadingSetup
        {
            DontFade,
            Fade,
        }
        
        // API
        public abstract void Initialize();
        
        public abstract void Fade(List<Panel> openPanels, List<Panel> openingPanels, List<Panel> closingPanels);
    }
}
