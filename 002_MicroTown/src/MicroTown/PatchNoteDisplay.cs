/*
 * One clickable patch-note entry holding codex text. Clicks are forwarded to the owning
 * PatchNotePanel, so Initialize must set the owner before any click.
 */
using JetBrains.Annotations;
using OdinExtraAttributes;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MicroTown
{
	public class PatchNoteDisplay : MonoBehaviour
	{
		[ChildGameObjectsOnly]
		[ValidateNotNull]
		public ButtonSpriteSwapper buttonSpriteSwapper;
		[TextArea(3, 30)]
		[ValidateNotEmpty]
		[ValidateCodexText]
		public string content;

		private PatchNotePanel _owner;
		
		public void Initialize(PatchNotePanel owner)
		{
			_owner = owner;
		}

		[UsedImplicitly]
		public void Clicked()
		{
			_owner.DisplayClicked(this);
		}
	}
}
