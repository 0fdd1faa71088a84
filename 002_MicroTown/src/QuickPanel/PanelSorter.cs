/*
 * Abstract ordering step that PanelManager runs over the open, opening and closing panel lists.
 */
using System.Collections.Generic;
using UnityEngine;

namespace QuickPanel
{
	public abstract class PanelSorter : MonoBehaviour
	{
		public abstract void Sort(List<Panel> openPanels, List<Panel> openingPanels, List<Panel> closingPanels);
	}
}
