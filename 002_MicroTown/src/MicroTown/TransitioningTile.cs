/*
 * A tile that works out, for six neighbouring directions, whether its edge blends into a neighbour
 * of another designation and which sprite draws that blend. UpdateTransitions recomputes all six
 * directions and raises a change notice. With updateNeighbours set it first has each existing
 * neighbour recompute its own edges, going no further. It runs on preparation, on load and on
 * destruction, and the Tile subclass calls it when its surface changes.
 */
using System;
using JetBrains.Annotations;
using QuickCoord;
using QuickSaver;
using UnityEngine;

namespace MicroTown
{
    [Saveable]
    public abstract class TransitioningTile : BaseTile
    {
        [Save] public bool UpRightTransitioning { get; private set; }
        [Save] public bool RightTransitioning { get; private set; }
        [Save] public bool DownRightTransitioning { get; private set; }
        [Save] public bool DownLeftTransitioning { get; private set; }
        [Save] public bool LeftTransitioning { get; private set; }
        [Save] public bool UpLeftTransitioning { get; private set; }

        /// <summary>
        /// The sprites are not saved; OnLoaded recomputes them together with the flags.
        /// </summary>
        public Sprite UpRightTransitionSprite { get; private set; }
        public Sprite RightTransitionSprite { get; private set; }
        public Sprite DownRightTransitionSprite { get; private set; }
        public Sprite DownLeftTransitionSprite { get; private set; }
        public Sprite LeftTransitionSprite { get; private set; }
        public Sprite UpLeftTransitionSprite { get; private set; }

        protected TransitioningTile(
            [NotNull] World owner,
            Coord coord,
            [NotNull] TileDefinition definition)
            : base(owner, coord, definition)
        {
        }

        [LoadConstructor]
        protected TransitioningTile()
        {
        }

        [OnLoaded]
        private void OnLoaded()
        {
            // False is enough here, because every loaded tile runs this itself.
            UpdateTransitions(false);
        }

        public void Prepare()
        {
            UpdateTransitions(true);
        }

        public override void Destroy(bool redeploying)
        {
            // Runs before the base destruction so that the neighbours redraw their edges against
            // the gap left by this tile.
            UpdateTransitions(true);

            base.Destroy(redeploying);
        }

        protected void UpdateTransitions(bool updateNeighbours)
        {
            UpRightTransitioning = UpdateTransition(Direction.UpRight, updateNeighbours, out var sprite,
                d => d.upRightSprite);
            UpRightTransitionSprite = UpRightTransitioning ? sprite : null;

            RightTransitioning = UpdateTransition(Direction.Right, updateNeighbours, out sprite, d => d.rightSprite);
            RightTransitionSprite = RightTransitioning ? sprite : null;

            DownRightTransitioning = UpdateTransition(Direction.DownRight, updateNeighbours, out sprite,
                d => d.downRightSprite);
            DownRightTransitionSprite = DownRightTransitioning ? sprite : null;

            DownLeftTransitioning = UpdateTransition(Direction.DownLeft, updateNeighbours, out sprite,
                d => d.downLeftSprite);
            DownLeftTransitionSprite = DownLeftTransitioning ? sprite : null;

            LeftTransitioning = UpdateTransition(Direction.Left, updateNeighbours, out sprite, d => d.leftSprite);
            LeftTransitionSprite = LeftTransitioning ? sprite : null;

            UpLeftTransitioning = UpdateTransition(Direction.UpLeft, updateNeighbours, out sprite, d => d.upLeftSprite);
            UpLeftTransitionSprite = UpLeftTransitioning ? sprite : null;

            InvokeSomethingChanged();
        }

        private bool UpdateTransition(
            Direction direction,
            bool updateNeighbour,
            out Sprite sprite,
            Func<TileTransitionDefinition, Sprite> spriteLookup)
        {
            // The cast requires every instance to be a Tile. A tilled tile shows no transitions
            // and returns before reaching its neighbour, so no neighbour is refreshed through it.
            var currentTile = (Tile) this;
            if (currentTile.CurrentSurface == TileSurface.Tilled)
            {
                sprite = null;
                return false;
            }

            var neighbour = Owner.Tiles.GetFirstAt(TileCoord.Shift(direction));
            // Neighbours update with false, which keeps the refresh to one ring of tiles instead
            // of spreading across the map.
            if (updateNeighbour && neighbour != null)
                neighbour.UpdateTransitions(false);

            if (neighbour == null)
            {
                sprite = null;
                return false;
            }

            // Tiles of the same designation join without a transition sprite.
            if (neighbour.TileDefinition.designation == TileDefinition.designation)
            {
                sprite = null;
                return false;
            }

            // The lookup takes the neighbour's designation first and this tile's second; a pair
            // with no definition gets no transition.
            var transitionDefinition =
                DefinitionManager.Instance.tileTransitionDefinitions.GetTransition(
                    neighbour.TileDefinition.designation, TileDefinition.designation);

            if (transitionDefinition == null)
            {
                sprite = null;
                return false;
            }

            sprite = spriteLookup(transitionDefinition);
            return true;
        }
    }
}
