/*
 * Shows a list of patch notes and, when one is clicked, an expanded view with its formatted text.
 * Opening always returns to the collapsed list with no entry highlighted. Clicking an entry
 * switches containers, resets every highlight, highlights the clicked entry and fills patchText.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using OdinExtraAttributes;
using QuickPanel;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;

namespace MicroTown
{
	public class PatchNotePanel : Panel
	{
		[ChildGameObjectsOnly]
		[ValidateNotNull]
		public RectTransform collapsedContainer;
		[ChildGameObjectsOnly]
		[ValidateNotNull]
		public RectTransform expandedContainer;
		[ChildGameObjectsOnly]
		[ValidateNotNull]
		public TextMeshProUGUI patchText;
		private List<PatchNoteDisplay> _displays;

		public override void Initialized()
		{
			// The entries are collected only once. GetComponentsInChildren without arguments skips
			// inactive children, so an entry that is inactive at this point never gets an owner.
			_displays = GetComponentsInChildren<PatchNoteDisplay>().ToList();
			foreach (var patchNoteDisplay in _displays)
			{
				patchNoteDisplay.Initialize(this);
			}
		}

		public override void ManagedUpdate(float deltaTime)
		{
		}

		protected override void Opening()
		{
			Collapse();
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

		public void DisplayClicked(PatchNoteDisplay patchNoteDisplay)
		{
			Expand();
			// Clearing all highlights before highlighting the clicked entry leaves exactly one
			// entry highlighted.
			ClearHighlight();
			patchNoteDisplay.buttonSpriteSwapper.Switch(ButtonSpriteSwapper.Setup.Highlighted);
			patchText.text = CodexManager.Instance.GetFormattedText(patchNoteDisplay.content);
		}

		[UsedImplicitly]
		public void CollapseClicked()
		{
			Collapse();
		}

		private void Expand()
		{
			expandedContainer.Show();
			collapsedContainer.Hide();
		}

		private void Collapse()
		{
			collapsedContainer.Show();
			expandedContainer.Hide();
			ClearHighlight();
		}

		private void ClearHighlight()
		{
			foreach (var patchNoteDisplay in _displays)
			{
				patchNoteDisplay.buttonSpriteSwapper.Switch(ButtonSpriteSwapper.Setup.Normal);
			}
		}
	}
}
