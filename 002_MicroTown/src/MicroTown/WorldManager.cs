/*
 * Owns the running World and the save files. It creates worlds with the generator or loads them
 * from a slot, advances the world each gameplay frame at the chosen speed, and tears it down
 * again. Saving and loading are lazy iterators that report progress and do work only as the caller
 * enumerates them; a save can first rotate up to three backups of the slot's file. saveVersion is
 * the version written, and minSaveVersion is the oldest one SlotManager treats as loadable. Pool
 * containers are disabled during generation, loading and teardown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using JetBrains.Annotations;
using UnityEngine;
using QuickSaver;

namespace MicroTown {
	public class WorldManager : GameSystem {
		public const int saveVersion    = 46;
		public const int minSaveVersion = 40;

		public static WorldManager Instance { get; private set; }

		public World World { get; private set; }
		/// <summary>
		/// StopWorld sets this to -1; UpgradeSummary.GetText reads it as the version the world was
		/// upgraded from.
		/// </summary>
		public int CurrentSaveVersion { get; set; }

		public GameSpeed Speed { get; private set; }

		private Saver<World> _saver;

		/// <summary>
		/// Minimum number of world ticks per frame; GameplayUpdate uses the larger of this and the
		/// speed value.
		/// </summary>
		[NonSerialized]
		public int __speed = 1;

		/// <summary>
		/// When true, GameplayUpdate skips world updates entirely.
		/// </summary>
		public bool __suspend;

		public UpgradeSummary UpgradeSummary { get; set; }

		public override void Initialize() {
			Instance = this;

			Speed = GameSpeed.Regular;

			// If the Saver cannot be built, the error is logged, startup continues, and _saver
			// stays null.
			try {
				_saver = new Saver<World>(saveVersion);
			}
			catch (Exception ex) {
				Debug.LogError("Saver not ready (saving/loading will not work)");
				Debug.LogException(ex);
			}
		}

		public override void GameStarted() {}
		public override void WorldStarted(World world) {}

		public override void AlwaysUpdate(float deltaTime) {}
		public override void SystemUpdate(float deltaTime) {}

		public override void GameplayUpdate(float deltaTime) {
			if (__suspend) {
				return;
			}

			var gameSpeed = GetCurrentGameSpeedValue();
			// Example: SpedUp gives 2, so with __speed 1 the world ticks twice, and with __speed 4
			// it ticks four times.
			gameSpeed = Mathf.Max(gameSpeed, __speed);

			for (var i = 0; i < gameSpeed; i++) {
				// Each tick is capped at 1/30 s: at speed 2 with deltaTime 0.05, the world
				// advances 2 × 0.0333 s instead of 0.1 s.
				World.ManagedUpdate(Mathf.Min(1f/30f, deltaTime));
			}
		}

		public override void GameplayPaused() {}
		public override void GameplayPausedUpdate(float deltaTime) {}
		public override void GameplayResumed() {}

		public override void WorldDismantling() {
			UpgradeSummary = null;
		}

		public World GenerateAndStartWorld(int size, ObjectiveDefinition.Designation objectiveDesignation, TutorialAmount tutorialAmount) {
			var world = new World(size, size, objectiveDesignation, tutorialAmount);
			var generator = new WorldGenerator();

			// Generation runs with pool containers disabled; they are enabled again before the
			// world starts.
			PoolManager.Instance.DisablePoolContainers();

			generator.Generate(size, world);

			PoolManager.Instance.EnablePoolContainers();

			StartWorld(world);

			return world;
		}

		public void StopWorld() {
			PoolManager.Instance.DisablePoolContainers();
			// Needs a running world; it is recycled before the pool containers are cleared.
			World.Recycle();
			World = null;
			CurrentSaveVersion = -1;

			PoolManager.Instance.ClearPoolContainers();
			PoolManager.Instance.EnablePoolContainers();
		}

		[MustUseReturnValue]
		public IEnumerable<(bool finished, float handledUnits)> SaveWorld(int slotIndex, bool doBackup) {
			Options.Instance.SavingWorld();

			if (doBackup) {
				var saveName = GetSaveFileName(slotIndex);

				if (File.Exists(saveName)) {
					// Rotation runs from oldest to newest so each Move target is already free:
					// bak3 is deleted, then bak2 becomes bak3, bak1 becomes bak2, and the save
					// becomes bak1.
					if (File.Exists(GetBackupSaveFileName(slotIndex, 3))) {
						File.Delete(GetBackupSaveFileName(slotIndex, 3));
						yield return (false, 0);
					}

					if (File.Exists(GetBackupSaveFileName(slotIndex, 2))) {
						File.Move(GetBackupSaveFileName(slotIndex, 2), GetBackupSaveFileName(slotIndex, 3));
						yield return (false, 0);
					}

					if (File.Exists(GetBackupSaveFileName(slotIndex, 1))) {
						File.Move(GetBackupSaveFileName(slotIndex, 1), GetBackupSaveFileName(slotIndex, 2));
						yield return (false, 0);
					}

					File.Move(saveName, GetBackupSaveFileName(slotIndex, 1));
					yield return (false, 0);
				}
			}

			var writer = GetSaveWriter(slotIndex);
			var save = _saver.SaveGradual(Instance.World, writer);
			while (save.MoveNext()) {
				yield return (false, _saver.LastSaveInfo.Iterations);
			}

			// The slot is stamped with the saver's version and the current time, then the profile
			// is saved so the slot table persists.
			SlotManager.Instance.slots[slotIndex].SetJustSaved(_saver.version);
			Game.Instance.SaveProfile(SaveableGameSystem.SaveReason.OptionsChanged);

			yield return (true, 1);
		}

		[MustUseReturnValue]
		public IEnumerable<(bool finished, float handledUnits)> LoadWorld(int slotIndex) {
			// Like SaveWorld, this does nothing until enumerated; the world used is the last value
			// the loader yields.
			var reader = GetSaveReader(slotIndex);
			var load = _saver.LoadGradual(reader,
				DefinitionManager.Instance.buildingDefinitions.definitions,
				DefinitionManager.Instance.itemDefinitions    .definitions,
				DefinitionManager.Instance.unitDefinitions    .definitions,
				DefinitionManager.Instance.propDefinitions    .definitions,
				DefinitionManager.Instance.roadDefinitions    .definitions,
				DefinitionManager.Instance.tileDefinitions    .definitions,
				DefinitionManager.Instance.techDefinitions    .definitions,
				DefinitionManager.Instance.goalDefinitions    .definitions,
				DefinitionManager.Instance.objectiveDefinitions.definitions,
				DefinitionManager.Instance.tutorialDefinitions.definitions
			);

			PoolManager.Instance.DisablePoolContainers();

			World world = null;
			// A new UpgradeSummary replaces any earlier one before loading begins.
			UpgradeSummary = new UpgradeSummary();

			while (load.MoveNext()) {
				world = load.Current;
				yield return (false, _saver.LastLoadInfo.Iterations);
			}

			PoolManager.Instance.EnablePoolContainers();

			// If the loader yields nothing, World is set to null.
			StartWorld(world);
			yield return (true, 1);
		}

		public void SetGameSpeed(GameSpeed newSpeed) {
			Speed = newSpeed;
			EffectManager.Instance.AdjustEffectSpeed();

			// Assumes a DockHudPanel is open.
			QuickPanel.PanelManager.Instance.GetOpenPanel<DockHudPanel>().RefreshDisplay();
		}

		[Pure]
		public int GetCurrentGameSpeedValue() => GameSpeedToValue(Speed);

		[Pure]
		public int GameSpeedToValue(GameSpeed speed) {
			// SpedUp, SpedUpInitial and SpedUpHeld all currently run 2 ticks per frame.
			switch (speed) {
				case GameSpeed.Regular:
					return 1;
				case GameSpeed.SpedUp:
				case GameSpeed.SpedUpInitial:
				case GameSpeed.SpedUpHeld:
					return 2;
				default:
					throw new ArgumentOutOfRangeException(nameof(speed), speed, null);
			}
		}

		[Pure]
		public static string GetSaveFileName(int slotIndex) {
			// Slot 3 gives "Save_3.sav" under the save base path; its backup 2 is
			// "Save_3.sav.bak2".
			var slotName = $"Save_{slotIndex}.sav";
			return Path.Combine(ApplicationManager.Instance.GetSaveBasePath(), slotName);
		}

		[Pure]
		public static string GetBackupSaveFileName(int slotIndex, int iteration) {
			var slotName = $"Save_{slotIndex}.sav.bak{iteration}";
			return Path.Combine(ApplicationManager.Instance.GetSaveBasePath(), slotName);
		}

		[Pure]
		private static SaveWriter GetSaveWriter(int slotIndex) => new BinaryFileSaveWriter(GetSaveFileName(slotIndex));

		[Pure]
		private static SaveReader GetSaveReader(int slotIndex) => new BinaryFileSaveReader(GetSaveFileName(slotIndex));

		private void StartWorld(World world) {
			// Only assigns World; nothing else happens here.
			World = world;
		}
	}
}
