using System;
using QuickCoord;
using QuickSaver;

namespace MicroTown
{
	/// <summary>
	/// A wrapper-class for a tile. This exists so I don't have ton worry about if a tile is derelict or not because of how this game's code has been set up.
	/// </summary>
	[Saveable]
	public abstract class BaseTile : TiledEntity
	{
		/// <summary>
		/// Represents the actual game object.
		/// </summary>
		private TileWorldObject _worldObject;

		/// <summary>
		/// Initializes a new instance of the <see cref="BaseTile" /> class.
		/// </summary>
		/// <param name="owner">The world leader that owns this tile.</param>
		/// <param name="coord">The position.</param>
		/// <param name="definition">The type of tile.</param>
		protected BaseTile(World owner, Coord coord, TileDefinition definition)
			: base(owner, coord, 0)
		{
			this.TileDefinition = definition;
			// Runs only for new tiles; loaded tiles get their world object through OnLoaded on
			// Initialize.
			this.Initialize();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="BaseTile" /> class.
		/// Reserved for save-loading.
		/// </summary>
		[LoadConstructor]
		protected BaseTile()
		{
		}

		/// <summary>
		/// Called when data in this unit has been updated.
		/// </summary>
		public event Action SomethingChanged;

		/// <inheritdoc />
		public override EntityDefinition Definition => this.TileDefinition;

		/// <summary>
		/// Gets the current <see cref="BaseTile.TileDefinition" />.
		/// </summary>
		[SaveExternal]
		public TileDefinition TileDefinition { get; private set; }

		/// <summary>
		/// Gets the current <see cref="TileWorldObject" />.
		/// </summary>
		public TileWorldObject TileWorldObject => this._worldObject!;

		/// <summary>
		/// Creates the world object of this tile.
		/// </summary>
		[OnLoaded]
		private void Initialize()
		{
			this.CreateWorldObject(this.TileDefinition.prefab);
		}

		/// <inheritdoc />
		#pragma warning disable CS0108
		public override void Destroy(bool redeploying)
		#pragma warning restore CS0108
		{
			base.Destroy(redeploying);

			// The object goes back to the pool after the base destroy has run.
			PoolManager.Instance.ReturnTile(this._worldObject!);
		}

		#pragma warning disable SA1642

		/// <inheritdoc />
		protected override void UpdateRevision() => this.Revision = this.TileDefinition.revision;

		/// <summary>
		/// Is called when the entity is recycled.
		/// </summary>
		public override void Recycle()
		{
			base.Recycle();
			PoolManager.Instance.ReturnTile(this._worldObject!);
		}
		#pragma warning restore SA1642

		/// <summary>
		/// Creates the world object.
		/// </summary>
		/// <param name="prefab">Sets the prefab to get the object from. If this is null, a generic prefab will be used.</param>
		private void CreateWorldObject(TileWorldObject prefab)
		{
			this._worldObject = PoolManager.Instance.GetTile(prefab);
			this.WorldObject = this._worldObject;

			// The cast assumes every concrete BaseTile is a Tile.
			this._worldObject.Initialize((Tile)this);
		}

		/// <summary>
		/// Invokes the something changed event.
		/// </summary>
		protected void InvokeSomethingChanged() => this.SomethingChanged?.Invoke();
	}
}
