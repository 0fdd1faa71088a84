/*
 * Finds the world object under the mouse by casting a physics ray through CameraManager's camera
 * and walking up from the hit collider to the nearest WorldObject; all other lifecycle hooks do
 * nothing.
 */
using UnityEngine;

namespace MicroTown {
	public class RaycastManager : GameSystem {
		public static RaycastManager Instance { get; private set; }

		public override void Initialize() {
			Instance = this;
		}

		public override void GameStarted() {
		}

		public override void WorldStarted(World world) {
		}

		public override void AlwaysUpdate(float deltaTime) {
		}

		public override void SystemUpdate(float deltaTime) {
		}

		public override void GameplayUpdate(float deltaTime) {
		}

		public override void GameplayPausedUpdate(float deltaTime) {
		}

		public override void GameplayPaused() {
		}

		public override void GameplayResumed() {
		}

		public override void WorldDismantling() {
		}

		public TileWorldObject GetTileUnderMouse() {
			// Returns null when nothing is hit or the hit object is not a tile; the ray stops at
			// its first collider, so a tile behind another object is not found.
			return GetWorldObjectUnderMouse() as TileWorldObject;
		}

		private static WorldObject GetWorldObjectUnderMouse() {
			if (Physics.Raycast(CameraManager.Instance.ourCamera.ScreenPointToRay(Input.mousePosition), out var hit)) {
				// GetComponentInParent checks the hit object and then its ancestors, so a collider
				// on a child still resolves to its WorldObject, or null if none has one.
				return hit.transform.GetComponentInParent<WorldObject>();
			}
			return null;
		}
		
	}
}
