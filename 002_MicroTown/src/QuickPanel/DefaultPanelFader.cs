/*
 * Places one fader Image in the stack directly under the topmost open or opening panel that asks
 * for fading, and plays a fade or unfade tween group. Fade merges the three state lists into
 * (state, panel) pairs. It then walks the shared parent's active children from the top down,
 * matching each child back to its pair. The first matching panel whose FadingSetup is Fade gets
 * the fader just below it and the fade group plays. When no panel matches, or all lists are empty,
 * the unfade group plays instead.
 */
using System;
using System.Collections.Generic;
using QuickTween;
using UnityEngine;
using UnityEngine.UI;

namespace QuickPanel
{
    public class DefaultPanelFader : PanelFader
    {
        public Image fader;
        public TweenGroup tweenFade;
        public TweenGroup tweenUnfade;

        enum PanelState
        {
            Closing,
            Open,
            Opening,
        }
        
        public override void Initialize()
        {
            // nothing to do
        }
        
        public override void Fade(List<Panel> openPanels, List<Panel> openingPanels, List<Panel> closingPanels)
        {
            // Gather all group panels.
            List<(PanelState, Panel)> groupPanels = new List<(PanelState, Panel)>(openPanels.Count + openingPanels.Count + closingPanels.Count);
            foreach (Panel panel in openingPanels)
            {
                groupPanels.Add((PanelState.Opening, panel));   
            }
            foreach (Panel panel in openPanels)
            {
                groupPanels.Add((PanelState.Open, panel));
            }
            foreach (Panel panel in closingPanels)
            {
                groupPanels.Add((PanelState.Closing, panel));   
            }
            
            // No panels left, unfade.
            if (groupPanels.Count == 0)
            {
                Unfade();
                return;
            }
            
            // Iterate sorted panels to find first fading one
            bool faded = false;
            // The parent of the first listed panel is taken as the page for every panel. The fader
            // is first moved to the last slot, so indices 0 to childCount - 2 cover only the other
            // children.
            RectTransform pageRectTransform = groupPanels[0].Item2.transform.parent.GetComponent<RectTransform>();
            fader.transform.SetSiblingIndex(pageRectTransform.childCount - 1);
            for (int i = pageRectTransform.childCount - 2; i >= 0; i--)
            {
                Transform child = pageRectTransform.GetChild(i);
                if (!child.gameObject.activeSelf) continue;
                Panel panel = child.GetComponent<Panel>();
                if (panel == null) continue;
                
                // A child absent from all three lists gets the default tuple, whose state is
                // Closing (value 0), so it is passed over. A panel listed twice takes the state of
                // the earlier list: opening, then open, then closing.
                PanelState panelState = groupPanels.Find(x => x.Item2 == panel).Item1;
                if (panelState is PanelState.Open or PanelState.Opening)
                {
                    switch (panel.FadingSetup)
                    {
                        case FadingSetup.DontFade:
                            break;
                        case FadingSetup.Fade:
                            // Example: with children A, B, C, fader and B the match at i = 1,
                            // SetSiblingIndex(1) gives A, fader, B, C, which puts the fader just
                            // under B.
                            fader.transform.SetSiblingIndex(i);
                            Fade();
                            faded = true;
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                    if (faded) break;
                }
            }
            
            // Unfade if no panel faded.
            if (!faded)
            {
                Unfade();
            }
        }

        void Fade()
        {
            // Each of Fade and Unfade abandons the other tween group first, then plays its own
            // with 0.
            tweenUnfade.Abandon();
            tweenFade.Play(0);
        }

        void Unfade()
        {
            tweenFade.Abandon();
            tweenUnfade.Play(0);
        }
        
        [System.Diagnostics.Conditional("DEBUG_LOG")]
        void __Log(string message, UnityEngine.Object context = null)
        {
        }
    }
}
