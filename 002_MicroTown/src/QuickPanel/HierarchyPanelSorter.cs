/*
 * Reorders panel transforms among their siblings by visual layer, and by state within each layer.
 * Sort tags each panel with its state and passes the list to the private overload. That overload
 * fills sibling slots from index 0 upward: first all panels of the furthest layer, and inside each
 * layer the closing panels, then the open ones, then the opening ones. Later siblings draw on top,
 * so nearer layers and opening panels end up in front.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuickPanel
{
    public class HierarchyPanelSorter : PanelSorter
    {
        enum PanelState
        {
            Closing,
            Open,
            Opening,
        }

        Panel.VisualLayer[] _visualLayers;
        PanelState[] _states;
        
        public override void Sort(List<Panel> openPanels, List<Panel> openingPanels, List<Panel> closingPanels)
        {         
            // Separate panels by state
            List<(PanelState, Panel)> panels = new List<(PanelState, Panel)>(openPanels.Count + openingPanels.Count + closingPanels.Count);
            foreach (Panel panel in openingPanels)
            {
                panels.Add((PanelState.Opening, panel));   
            }
            foreach (Panel panel in openPanels)
            {
                panels.Add((PanelState.Open, panel));
            }
            foreach (Panel panel in closingPanels)
            {
                panels.Add((PanelState.Closing, panel));   
            }
            
            // Sort
            Sort(panels);
        }
        
        void Sort(List<(PanelState, Panel)> panels)
        {
            if (_visualLayers == null)
            {
                // OrderBy puts the layers in numeric order, Furthest to Closest. Enum.GetValues
                // orders by unsigned magnitude, which would place the negative layers after the
                // positive ones. Both arrays are built on the first call and reused afterwards.
                _visualLayers = (
                    (Panel.VisualLayer[]) Enum.GetValues(typeof(Panel.VisualLayer)))
                    .OrderBy<Panel.VisualLayer, Panel.VisualLayer>(x => x).ToArray();
            }
            if (_states == null)
            {
                _states = ((PanelState[]) Enum.GetValues(typeof(PanelState))).OrderBy<PanelState, PanelState>(x => x).ToArray();
            }
            
            // layerStart is the first sibling slot of the current layer; indexInLayer counts panels
            // already placed within that layer.
            int layerStart = 0;
            for (int a = 0; a < _visualLayers.Length; a++)
            {
                int indexInLayer = 0;
                for (int b = 0; b < _states.Length; b++)
                {
                    for (int i = 0; i < panels.Count; i++)
                    {
                        if (panels[i].Item1 == _states[b] && panels[i].Item2.visualLayer == _visualLayers[a])
                        {
                            // Example: R (Far, closing), P (Normal, open) and Q (Normal, opening)
                            // get slots 0, 1 and 2, because R's layer ends with layerStart = 1.
                            panels[i].Item2.transform.SetSiblingIndex(layerStart + indexInLayer);
                            indexInLayer++;
                        }
                    }
                }
                layerStart += indexInLayer;
            }
        }
    }
}
