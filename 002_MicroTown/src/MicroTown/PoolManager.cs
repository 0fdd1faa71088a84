/*
 * Hands out and takes back reusable world objects. Six typed ElementPools are built in Initialize,
 * each from its prefab with its own container transform, and are used through matching Get and
 * Return pairs; extras are pooled separately in one list per designation. Every gameplay frame the
 * pools and all handed-out extras get a ManagedUpdate, the extras with time scaled by game speed.
 * The containers can also be hidden, shown or emptied together.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using OdinExtraAttributes;
using UnityEngine;

namespace MicroTown {
	public class PoolManager : GameSystem {
		[ValidateNotNull]
		public TileWorldObject tilePrefab;
		[ValidateNotNull]
		public Transform tileContainer;
		[ValidateNotNull]
		public PropWorldObject propPrefab;
		[ValidateNotNull]
		public Transform propContainer;
		[ValidateNotNull]
		public BuildingWorldObject buildingPrefab;
		[ValidateNotNull]
		public Transform buildingContainer;
		[ValidateNotNull]
		public ItemWorldObject itemPrefab;
		[ValidateNotNull]
		public Transform itemContainer;
		[ValidateNotNull]
		public UnitWorldObject unitPrefab;
		[ValidateNotNull]
		public Transform unitContainer;
		[ValidateNotNull]
		public RoadWorldObject roadPrefab;
		[ValidateNotNull]
		public Transform roadContainer;
		[ValidateNotNull]
		public Transform extrasContainer;

		private ElementPool<TileWorldObject> _tilePool;
		private ElementPool<PropWorldObject> _propPool;
		private ElementPool<BuildingWorldObject> _buildingPool;
		private ElementPool<ItemWorldObject> _itemPool;
		private ElementPool<UnitWorldObject> _unitPool;
		private ElementPool<RoadWorldObject> _roadPool;

		/// <summary>
		/// One list of inactive extras per designation, filled in Initialize for every designation
		/// except None.
		/// </summary>
		private Dictionary<ExtraWorldObject.Designation, List<ExtraWorldObject>> _extrasPool;
		/// <summary>
		/// Every extra currently handed out, whether newly created or reused; only these get
		/// ManagedUpdate.
		/// </summary>
		private List<ExtraWorldObject> _activeExtras = new List<ExtraWorldObject>();

		public static PoolManager Instance { get; private set; }

		#region SaveableGameSystem

		public override void Initialize() {
			Instance = this;

			_tilePool = new ElementPool<TileWorldObject>(tilePrefab, 10_000, tileContainer, false);
			_propPool = new ElementPool<PropWorldObject>(propPrefab, 2_000, propContainer, false);
			_buildingPool = new ElementPool<BuildingWorldObject>(buildingPrefab, 1_000, buildingContainer);
			_itemPool = new ElementPool<ItemWorldObject>(itemPrefab, 3_000, itemContainer, false);
			_unitPool = new ElementPool<UnitWorldObject>(unitPrefab, 1_000, unitContainer, false);
			_roadPool = new ElementPool<RoadWorldObject>(roadPrefab, 2_000, roadContainer, false);
			_extrasPool = new Dictionary<ExtraWorldObject.Designation, List<ExtraWorldObject>>();
			// None gets no list, so getting or returning a None extra throws KeyNotFoundException
			// from the dictionary indexer.
			foreach (ExtraWorldObject.Designation designation in System.Enum.GetValues(typeof(ExtraWorldObject.Designation))) {
				if (designation != ExtraWorldObject.Designation.None) {
					_extrasPool.Add(designation, new List<ExtraWorldObject>());
				}
			}
		}

		public override void GameStarted() {
		}

		public override void WorldStarted(World world) {
		}

		public override void AlwaysUpdate(float deltaTime) {
		}

		public override void SystemUpdate(float deltaTime) {
		}

		/// <summary>
		/// Pools get the raw frame time; only extras get it multiplied by game speed.
		/// </summary>
		public override void GameplayUpdate(float deltaTime) {
			_tilePool.ManagedUpdate(deltaTime);
			_propPool.ManagedUpdate(deltaTime);
			_buildingPool.ManagedUpdate(deltaTime);
			_itemPool.ManagedUpdate(deltaTime);
			_unitPool.ManagedUpdate(deltaTime);
			_roadPool.ManagedUpdate(deltaTime);

			int gameSpeed = WorldManager.Instance.GetCurrentGameSpeedValue();
			// The larger of the current speed value and __speed is used: with 3 and 1, a 0.02
			// second frame becomes 0.06 for each extra, and when both are 0 extras do not advance.
			gameSpeed = Mathf.Max(gameSpeed, WorldManager.Instance.__speed);
			// An extra's ManagedUpdate must not get or return extras, because changing
			// _activeExtras during this foreach throws InvalidOperationException.
			foreach (var extra in _activeExtras) {
				extra.ManagedUpdate(deltaTime * gameSpeed);
			}
		}

		public override void GameplayPaused() {
		}

		public override void GameplayPausedUpdate(float deltaTime) {
		}

		public override void GameplayResumed() {
		}

		public override void WorldDismantling() {
		}
		#endregion

		/// <summary>
		/// Deactivating a container also hides every object beneath it, whatever each one's own
		/// active flag is.
		/// </summary>
		public void DisablePoolContainers() {
			tileContainer.gameObject.SetActive(false);
			propContainer.gameObject.SetActive(false);
			buildingContainer.gameObject.SetActive(false);
			itemContainer.gameObject.SetActive(false);
			unitContainer.gameObject.SetActive(false);
			roadContainer.gameObject.SetActive(false);
			extrasContainer.gameObject.SetActive(false);
		}

		public void EnablePoolContainers() {
			tileContainer.gameObject.SetActive(true);
			propContainer.gameObject.SetActive(true);
			buildingContainer.gameObject.SetActive(true);
			itemContainer.gameObject.SetActive(true);
			unitContainer.gameObject.SetActive(true);
			roadContainer.gameObject.SetActive(true);
			extrasContainer.gameObject.SetActive(true);
		}

		/// <summary>
		/// Only children that are themselves active are destroyed, so inactive ones, such as
		/// returned extras, stay in place.
		/// </summary>
		public void ClearPoolContainers() {
			ClearContainer(tileContainer);
			ClearContainer(propContainer);
			ClearContainer(buildingContainer);
			ClearContainer(itemContainer);
			ClearContainer(unitContainer);
			ClearContainer(roadContainer);
			ClearContainer(extrasContainer);
		}

		private void ClearContainer(Transform container) {
			// Children are gathered first and destroyed afterwards, because DestroyImmediate
			// removes each one from the container at once and would shift the indices this loop
			// walks.
			var childrenToDestroy = new List<Transform>();
			for (int i = 0; i < container.childCount; i++) {
				var child = container.GetChild(i);
				if (child.gameObject.activeSelf) {
					childrenToDestroy.Add(child);
				}
			}
			foreach (var child in childrenToDestroy) {
				DestroyImmediate(child.gameObject);
			}
		}

		[NotNull, MustUseReturnValue]
		public TileWorldObject GetTile([NotNull] TileWorldObject prefab) {
			return _tilePool.GetObject();
		}

		public void ReturnTile([NotNull] TileWorldObject tile) {
			_tilePool.RecycleObject(tile);
		}

		[NotNull, MustUseReturnValue]
		public PropWorldObject GetProp([NotNull] PropWorldObject prefab) {
			return _propPool.GetObject();
		}

		public void ReturnProp([NotNull] PropWorldObject prop) {
			_propPool.RecycleObject(prop);
		}

		[NotNull, MustUseReturnValue]
		public BuildingWorldObject GetBuilding([NotNull] BuildingWorldObject prefab) {
			return _buildingPool.GetObject();
		}

		public void ReturnBuilding([NotNull] BuildingWorldObject building) {
			_buildingPool.RecycleObject(building);
		}

		[NotNull, MustUseReturnValue]
		public ItemWorldObject GetItem([NotNull] ItemWorldObject prefab) {
			return _itemPool.GetObject();
		}

		public void ReturnItem([NotNull] ItemWorldObject item) {
			_itemPool.RecycleObject(item);
		}

		[NotNull, MustUseReturnValue]
		public UnitWorldObject GetUnit([NotNull] UnitWorldObject prefab) {
			return _unitPool.GetObject();
		}

		public void ReturnUnit([NotNull] UnitWorldObject unit) {
			_unitPool.RecycleObject(unit);
		}

		[NotNull, MustUseReturnValue]
		public RoadWorldObject GetRoad([NotNull] RoadWorldObject prefab) {
			return _roadPool.GetObject();
		}

		public void ReturnRoad([NotNull] RoadWorldObject road) {
			_roadPool.RecycleObject(road);
		}

		[MustUseReturnValue]
		public ExtraWorldObject GetExtraWorldObject(ExtraWorldObject.Designation designation) {
			// With no returned extra waiting, a new one is made from the prefab DefinitionManager
			// holds for this designation and initialized once.
			var extrasPool = _extrasPool[designation];
			if (extrasPool.Count == 0) {
				var prefab = DefinitionManager.Instance.extraWorldObjectPrefabs.GetPrefab(designation);
				var extra = Object.Instantiate(prefab);
				extra.Initialize();
				_activeExtras.Add(extra);
				return extra;
			} else {
				// Otherwise the most recently returned extra is reused, taken from the end so the
				// removal shifts nothing; it is reactivated but not initialized again.
				var extra = extrasPool[extrasPool.Count - 1];
				extrasPool.RemoveAt(extrasPool.Count - 1);
				extra.gameObject.SetActive(true);
				_activeExtras.Add(extra);
				return extra;
			}
		}

		public void ReturnExtraWorldObject([NotNull] ExtraWorldObject extra) {
			// SetParent with false keeps the extra's local position, rotation and scale values
			// under the new parent. Each extra must be returned once per Get, or it would sit in
			// its designation list twice.
			extra.transform.SetParent(extrasContainer, false);
			_extrasPool[extra.designation].Add(extra);
			_activeExtras.Remove(extra);
			extra.gameObject.SetActive(false);
		}
	}
}
