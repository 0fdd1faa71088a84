/*
 * A road that tracks, for each of the six hex directions, whether the neighbouring road is Ready,
 * and keeps those flags in step with its neighbours. Connections are recomputed on the first
 * update, on every state switch and on destruction. Each recomputation also makes the neighbours
 * recompute theirs, since their flags depend on this road's state.
 */
using JetBrains.Annotations;
using QuickCoord;
using QuickSaver;

namespace MicroTown
{
    [Saveable]
    public abstract class ConnectingRoad : BaseRoad
    {
        [Save]
        public bool UpRightConnected { get; private set; }
        [Save]
        public bool RightConnected { get; private set; }
        [Save]
        public bool DownRightConnected { get; private set; }
        [Save]
        public bool DownLeftConnected { get; private set; }
        [Save]
        public bool LeftConnected { get; private set; }
        [Save]
        public bool UpLeftConnected { get; private set; }
        
        [Save]
        public bool AnyConnected { get; private set; }
        
        /// <summary>
        /// Saved so that a loaded road does not rerun its deferred first-update refresh.
        /// </summary>
        [Save]
        private bool _updatedOnce;

        protected ConnectingRoad([NotNull] World owner, [NotNull] RoadDefinition definition, Coord coord, State state) : 
            base(owner, definition, coord, state)
        {
        }
        
        [LoadConstructor]
        protected ConnectingRoad() : base() {}

        public override void ManagedUpdate(float deltaTime)
        {
            // Connections are deferred to the first update, so all neighbouring roads exist
            if (!_updatedOnce)
            {
                _updatedOnce = true;
                UpdateConnections(true, true);
            }
        }

        public override void Destroy(bool redeploying)
        {
            // Lets neighbours recompute before the base teardown, without raising this road's own
            // event.
            UpdateConnections(true, false);
            base.Destroy(redeploying);
        }

        protected override void StateSwitched()
        {
            base.StateSwitched();
            UpdateConnections(true, true);
        }

        private void UpdateConnections(bool updateNeighbours, bool callEvent)
        {
            UpRightConnected = UpdateConnection(Direction.UpRight, updateNeighbours);
            RightConnected = UpdateConnection(Direction.Right, updateNeighbours);
            DownRightConnected = UpdateConnection(Direction.DownRight, updateNeighbours);
            DownLeftConnected = UpdateConnection(Direction.DownLeft, updateNeighbours);
            LeftConnected = UpdateConnection(Direction.Left, updateNeighbours);
            UpLeftConnected = UpdateConnection(Direction.UpLeft, updateNeighbours);
            
            // This road's own state plays no part here; the flags describe only its neighbours.
            AnyConnected = UpRightConnected || RightConnected || DownRightConnected || 
                             DownLeftConnected || LeftConnected || UpLeftConnected;

            if (callEvent)
                InvokeSomethingChanged();
        }
        
        private bool UpdateConnection(
            Direction direction,
            bool updateNeighbour
        )
        {
            // Neighbours are refreshed with updateNeighbours false, which stops the recursion
            // after one level. A missing neighbour counts as not connected, and so does one in any
            // state other than Ready.
            var neighbour = Owner.Roads.GetFirstAt(TileCoord.Shift(direction));
            if (updateNeighbour && neighbour != null)
                neighbour.UpdateConnections(false, true);
            return neighbour is {CurrentState: State.Ready};
        }
    }
}
