/*
 * Collects, while an old save is upgraded, how many buildings and roads of each designation were
 * reset and for which reason, then turns those counts into a report. Each Add call raises one
 * counter in a two-level map keyed by reason and then by designation, creating missing entries at
 * zero first. GetText builds the message from the world's save version and the current one, groups
 * lines by reason and passes the result to the codex formatter. WorldManager creates a new summary
 * at the start of each load and drops it when the world is dismantled.
 */
using System;
using System.Collections.Generic;

namespace MicroTown {
	public class UpgradeSummary {
		public enum UpgradeReason {
			NewRevision,
			SingleToMultiStack,
			ConstructionCancelable,
			DeconstructionCancelable,
			WoodRoadDeprecated,
			RoadsTooSoon,
		}

		/// <summary>
		/// The outer key is the reason; the inner map counts resets per designation.
		/// </summary>
		private readonly Dictionary<UpgradeReason, Dictionary<BuildingDefinition.Designation, int>> _buildingChanges = new Dictionary<UpgradeReason, Dictionary<BuildingDefinition.Designation, int>>();
		private readonly Dictionary<UpgradeReason, Dictionary<RoadDefinition.Designation,     int>>	_roadChanges     = new Dictionary<UpgradeReason, Dictionary<RoadDefinition.Designation, int>>();

		/// <summary>
		/// Entries are only ever added, so any Add call makes this true.
		/// </summary>
		public bool AnythingToReport => _buildingChanges.Count > 0 || _roadChanges.Count > 0;

		public string GetText() {
			// Reads WorldManager.Instance.CurrentSaveVersion, so it must hold the loaded world's
			// version when this is called.
			var text = $"The world was upgraded from version {WorldManager.Instance.CurrentSaveVersion} to {WorldManager.saveVersion}.";
			// Only one intro phrase is chosen, by whether buildings, roads or both have entries.
			if (_buildingChanges.Count > 0 && _roadChanges.Count > 0) {
				text += " For compatibility reasons, these buildings and roads were reset:";
			}
			else if (_buildingChanges.Count > 0) {
				text += " For compatibility reasons, these buildings were reset:";
			}
			else if (_roadChanges.Count > 0) {
				text += " For compatibility reasons, these roads were reset:";
			}

			// All building sections come before all road sections, each headed by its reason text.
			foreach (var change in _buildingChanges) {
				text += Environment.NewLine + Environment.NewLine + UpgradeReasonToString(change.Key) + ":";
				foreach (var kvp in change.Value) {
					// A designation X counted three times gives the line "* [B=X] x 3"; the
					// bracket tags are passed on unchanged to GetFormattedText.
					text += $"{Environment.NewLine}* [B={kvp.Key}] x {kvp.Value}";
				}
			}
			foreach (var change in _roadChanges) {
				text += Environment.NewLine + Environment.NewLine + UpgradeReasonToString(change.Key) + ":";
				foreach (var kvp in change.Value) {
					text += $"{Environment.NewLine}* [R={kvp.Key}] x {kvp.Value}";
				}
			}

			return CodexManager.Instance.GetFormattedText(text, false);
		}

		private string UpgradeReasonToString(UpgradeReason upgradeReason) {
			switch (upgradeReason) {
				case UpgradeReason.SingleToMultiStack:
					return "Output items now support multiple stacks";
				case UpgradeReason.NewRevision:
					return "New revision/version";
				case UpgradeReason.ConstructionCancelable:
					return "Construction progress reworked";
				case UpgradeReason.DeconstructionCancelable:
					return "Deconstruction progress reworked";
				case UpgradeReason.RoadsTooSoon:
					return "Roads built before their time reverted to dirt roads";
				default:
					throw new ArgumentOutOfRangeException(nameof(upgradeReason), upgradeReason, null);
			}
		}

		public void Add(BuildingDefinition buildingDefinition, UpgradeReason reason) {
			if (!_buildingChanges.ContainsKey(reason)) {
				_buildingChanges.Add(reason, new Dictionary<BuildingDefinition.Designation, int>());
			}

			if (!_buildingChanges[reason].ContainsKey(buildingDefinition.designation)) {
				_buildingChanges[reason].Add(buildingDefinition.designation, 0);
			}
			
			// Adding the same building twice under one reason leaves its count at 2.
			_buildingChanges[reason][buildingDefinition.designation]++;
		}

		public void Add(RoadDefinition roadDefinition, UpgradeReason reason) {
			if (!_roadChanges.ContainsKey(reason)) {
				_roadChanges.Add(reason, new Dictionary<RoadDefinition.Designation, int>());
			}

			if (!_roadChanges[reason].ContainsKey(roadDefinition.designation)) {
				_roadChanges[reason].Add(roadDefinition.designation, 0);
			}
			
			// Same counting as for buildings, kept in a separate map so roads get their own
			// [R=...] lines.
			_roadChanges[reason][roadDefinition.designation]++;
		}
	}
}
