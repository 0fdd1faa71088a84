using JetBrains.Annotations;
using QuickCoord;
using QuickSaver;

namespace MicroTown
{
	/// <summary>
	/// Represents a building that holds workers.
	/// </summary>
	[Saveable]
	public class Building : EmployerBuilding
	{
		/// <summary>
		/// The world objects creates for this building.
		/// </summary>
		private BuildingWorldObject _worldObject;

		/// <summary>
		/// Initializes a new instance of the <see cref="Building" /> class.
		/// </summary>
		/// <param name="owner">The <fparamref name="owner" />.</param>
		/// <param name="definition">The definition of building <fparamref name="definition" />.</param>
		/// <param name="coord">The positions <fparamref name="coord" />.</param>
		/// <param name="state">The initial state of the building.</param>
		public Building([NotNull] World owner, [NotNull] BuildingDefinition definition, Coord coord, State state)
			: base(owner, definition, coord, state)
		{
			// Runs after the base constructor, so the initial state switch and UpdateConnections
			// happen before this building has a world object.
			this.Initialize();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Building" /> class.
		/// Reserved for save-loading.
		/// </summary>
		[LoadConstructor]
		private Building()
		{
		}

		/// <summary>
		/// Is called upon loading.
		/// </summary>
		[OnLoaded(LoadOrder.building)]
		private void OnLoaded()
		{
			// A loaded building that the world's building list no longer holds gets no world
			// object, so none is taken from the pool.
			if (!this.Owner.Buildings.Entities.Contains(this))
			{
				return;
			}

			this.Initialize();
		}

		/// <inheritdoc />
		#pragma warning disable CS0108
		public override void Destroy(bool redeploying)
		#pragma warning restore CS0108
		{
			base.Destroy(redeploying);
			// Returned after the base destroy, which marks the state Destroyed.
			PoolManager.Instance.ReturnBuilding(this._worldObject!);
		}

		#pragma warning disable SA1642
		/// <summary>
		/// Is called when the entity is recycled.
		/// </summary>
		public override void Recycle()
		{
			base.Recycle();
			PoolManager.Instance.ReturnBuilding(this._worldObject!);
		}
		#pragma warning restore SA1642

		/// <summary>
		/// Gets the current <see cref="BuildingWorldObject" />.
		/// </summary>
		public BuildingWorldObject BuildingWorldObject => this._worldObject!;

		/// <summary>
		/// Creates the world object of this building.
		/// </summary>
		private void Initialize()
		{
			this.CreateWorldObject(this.BuildingDefinition.prefab);
		}

		/// <summary>
		/// Creates the world object.
		/// </summary>
		/// <param name="prefab">Sets the prefab to get the object from. If this is null, a generic prefab will be used.</param>
		private void CreateWorldObject(BuildingWorldObject prefab)
		{
			// One pooled object per building; Destroy and Recycle each return it.
			this._worldObject = PoolManager.Instance.GetBuilding(prefab); // loads this object from the pool.
			this.WorldObject = this._worldObject;

			this._worldObject.Initialize(this);
		}
	}
}
