/*
 * Drives the construction section of the inspection panel, visible only while the building is
 * Constructing. Display fills the progress bar, one row per needed material and the two priority
 * buttons. Tooltips are produced on demand through callbacks registered in Initialize, so their
 * text always reflects the current priority and progress of the building stored by the last
 * Display. The priority clicks change the building's priority and refresh the buttons at once.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using OdinExtraAttributes;
using UnityEngine;
using Sirenix.OdinInspector;

namespace MicroTown
{
	public class BuildingInspectionConstructionDisplay : MonoBehaviour
	{
		[ValidateNotNull][ChildGameObjectsOnly] public BuildingConstructionMaterialDisplay materialDisplayTemplate;
		/// <summary>
		/// Pool size; it must cover the number of entries returned by
		/// GetNeededConstructionMaterials.
		/// </summary>
		[ValidatePositive] public int materialDisplayCount;
		[ValidateNotNull][ChildGameObjectsOnly] public ButtonSpriteSwapper highPriorityButtonSpriteSwapper;
		[ValidateNotNull][ChildGameObjectsOnly] public CallbackTooltipProvider highPriorityButtonTooltip;
		[ValidateNotNull][ChildGameObjectsOnly] public ButtonSpriteSwapper highestPriorityButtonSpriteSwapper;
		[ValidateNotNull][ChildGameObjectsOnly] public CallbackTooltipProvider highestPriorityButtonTooltip;
		[ValidateNotNull][ChildGameObjectsOnly] public ProgressBar progressBar;
		[ValidateNotNull][ChildGameObjectsOnly] public CallbackTooltipProvider progressBarTooltip;

		private BuildingHudInspection _owner;
		private Building _building;
		private List<BuildingConstructionMaterialDisplay> _materialDisplays;

		public void Initialize(BuildingHudInspection owner)
		{
			_owner = owner;
			Clear();
			_materialDisplays = materialDisplayTemplate.InstantiateMany(materialDisplayCount);
			foreach (var b in _materialDisplays) {
				b.Initialize(this);
			}
			// Registered once; the tooltip providers call these methods whenever text is needed,
			// so nothing is cached here.
			highPriorityButtonTooltip.SetCallbacks(OnHighTooltipCaption, OnHighTooltipDescription);
			highestPriorityButtonTooltip.SetCallbacks(OnHighestTooltipCaption, OnHighestTooltipDescription);
			progressBarTooltip.SetCallbacks(OnProgressTooltipCaption, OnProgressTooltipDescription);
		}
		
		public void ManagedUpdate(float deltaTime)
		{
		}

		public void Display(Building building)
		{
			// Stored even when the section hides, so tooltip callbacks and clicks always refer to
			// the building displayed last.
			_building = building;
			if (building.CurrentState == BaseBuilding.State.Constructing) {
				gameObject.SetActive(true);
				
				// TotalProgress is treated as a fraction from 0 to 1, which the progress tooltip
				// multiplies by 100.
				progressBar.fillAmount = building.BuildProgress.TotalProgress;
				
				var materials = building.GetNeededConstructionMaterials();
				for (int i = 0; i < materials.Count; i++) {
					var entry = materials[i];
					// Each material entry carries five values, passed through to the row in order.
					_materialDisplays[i].Display(entry.Item1, entry.Item2, entry.Item3, entry.Item4, entry.Item5);
				}
				// Rows beyond the number of needed materials are cleared; 2 materials with a pool
				// of 4 clear rows 2 and 3.
				for (int i = materials.Count; i < _materialDisplays.Count; i++) {
					_materialDisplays[i].Clear();
				}
				
				UpdatePriorityButtons();
			} else {
				gameObject.SetActive(false);
			}
		}

		public void Clear()
		{
			_building = null;
			gameObject.SetActive(false);
		}
		
		private void UpdatePriorityButtons()
		{
			// Normal highlights neither button, High highlights only the high button, Highest only
			// the highest button; None or any other value throws.
			switch (_building.ConstructionPriority) {
			case ConstructionPriority.Normal:
				highPriorityButtonSpriteSwapper.Switch(ButtonSpriteSwapper.Setup.Normal);
				highestPriorityButtonSpriteSwapper.Switch(ButtonSpriteSwapper.Setup.Normal);
				break;
			case ConstructionPriority.High:
				highPriorityButtonSpriteSwapper.Switch(ButtonSpriteSwapper.Setup.Highlighted);
				highestPriorityButtonSpriteSwapper.Switch(ButtonSpriteSwapper.Setup.Normal);
				break;
			case ConstructionPriority.Highest:
				highPriorityButtonSpriteSwapper.Switch(ButtonSpriteSwapper.Setup.Normal);
				highestPriorityButtonSpriteSwapper.Switch(ButtonSpriteSwapper.Setup.Highlighted);
				break;
			case ConstructionPriority.None:
			default:
				throw new ArgumentOutOfRangeException();
			}
		}
		
		[UsedImplicitly]
		public void HighPriorityClicked()
		{
			SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);
			// Pressing the high button again while High is active returns to Normal; from Normal
			// or Highest it switches to High.
			if (_building.ConstructionPriority == ConstructionPriority.High) {
				_building.SetConstructionPriority(ConstructionPriority.Normal);
			} else {
				_building.SetConstructionPriority(ConstructionPriority.High);
			}
			UpdatePriorityButtons();
		}
		
		[UsedImplicitly]
		public void HighestPriorityClicked()
		{
			SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);
			// Same toggle for the highest button: it returns to Normal if Highest is already set,
			// otherwise sets Highest.
			if (_building.ConstructionPriority == ConstructionPriority.Highest) {
				_building.SetConstructionPriority(ConstructionPriority.Normal);
			} else {
				_building.SetConstructionPriority(ConstructionPriority.Highest);
			}
			UpdatePriorityButtons();
		}

		private string OnHighTooltipCaption()
		{
			return "High priority";
		}
		
		private string OnHighTooltipDescription()
		{
			return GetPriorityTooltipDescription(ConstructionPriority.High, "high", false);
		}
		
		private string OnHighestTooltipCaption()
		{
			return "Highest priority";
		}
		
		private string OnHighestTooltipDescription()
		{
			return GetPriorityTooltipDescription(ConstructionPriority.Highest, "highest", true);
		}

		/// <summary>
		/// The first sentence offers the change when the priority is not yet active and offers the
		/// way back to normal when it is; workerCantLeave picks which builder sentence follows.
		/// </summary>
		private string GetPriorityTooltipDescription(ConstructionPriority priority, string priorityName, bool workerCantLeave)
		{
			string description = ""; 
			if (_building.ConstructionPriority != priority) {
				description += $"Click to change the priority for the construction of this building to {priorityName}.";
			} else {
				description += "Click to change the priority back to normal for the construction of this building.";
			}
			description += System.Environment.NewLine + System.Environment.NewLine;
			description += "Builders will choose this site over other lower priority sites.";
			if (workerCantLeave) {
				description += " The builder won't leave this site once arrived.";
				
			} else {
				description += " The builder may choose to work at other sites."; 
			}
			description += " Material delivery will be prioritized over other lower priority deliveries.";
			return CodexManager.Instance.GetFormattedText(description);
		}
		
		private string OnProgressTooltipCaption()
		{
			return "Construction progress";
		}
		
		private string OnProgressTooltipDescription()
		{
			string description = "";
			// Example: TotalProgress 0.457 reads 45 %, a TotalDuration of 30.2 shows 31 sec since
			// it is rounded up, and an ElapsedDuration of 13.8 shows 13 sec since it is rounded
			// down.
			description += $"The construction of this building is {Mathf.FloorToInt(_building.BuildProgress.TotalProgress * 100)} % complete.";
			description += System.Environment.NewLine + System.Environment.NewLine;
			description += $"* Required time: {Mathf.CeilToInt(_building.BuildProgress.TotalDuration)} sec";
			description += System.Environment.NewLine;
			description += $"* Elapsed time: {Mathf.FloorToInt(_building.BuildProgress.ElapsedDuration)} sec";
			return CodexManager.Instance.GetFormattedText(description);
		}
	}
}
