/*
 * Draws a Road as a centre sprite plus six directional sprites, and redraws whenever the road
 * raises SomethingChanged. Initialize binds the owner, places and sorts the object through
 * WorldObject, sets default sprites, then picks visibility from the road's state and neighbour
 * connections. Recycled unbinds, so the pooled object can serve another road. While the road is
 * under construction or deconstruction only the construction sprite shows; when ready, a few exact
 * two-connection layouts get a single bend or curve sprite, and all others show one straight piece
 * per connection.
 */
using System;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using UnityEngine;
using ValidateNotNull = OdinExtraAttributes.ValidateNotNullAttribute;

namespace MicroTown
{
    public class RoadWorldObject : WorldObject, IPooledElement
    {
        /// <summary>
        /// Centre piece: the construction sprite while building or removing, and the centre sprite
        /// for a road with no connections.
        /// </summary>
        [ValidateNotNull, ChildGameObjectsOnly]
        public SpriteRenderer centerSpriteRenderer;

        /// <summary>
        /// Each direction renderer shows a diagonal or horizontal piece toward one neighbour; the
        /// four diagonal ones also carry the bend or curve sprite in special layouts.
        /// </summary>
        [ValidateNotNull, ChildGameObjectsOnly]
        public SpriteRenderer upRightSpriteRenderer;

        [ValidateNotNull, ChildGameObjectsOnly]
        public SpriteRenderer rightSpriteRenderer;

        [ValidateNotNull, ChildGameObjectsOnly]
        public SpriteRenderer downRightSpriteRenderer;

        [ValidateNotNull, ChildGameObjectsOnly]
        public SpriteRenderer downLeftSpriteRenderer;

        [ValidateNotNull, ChildGameObjectsOnly]
        public SpriteRenderer leftSpriteRenderer;

        [ValidateNotNull, ChildGameObjectsOnly]
        public SpriteRenderer upLeftSpriteRenderer;

        /// <summary>
        /// Null between Recycled and the next Initialize, despite the NotNull mark.
        /// </summary>
        [NotNull]
        private Road _owner;

        public override Entity Owner => _owner;
        [NotNull]
        public Road RoadOwner => _owner;

        public void Created() { }

        public void Activated() { }

        /// <summary>
        /// Unsubscribes before clearing the owner, so a recycled object no longer redraws for its
        /// old road; the null check covers an object recycled without being initialized.
        /// </summary>
        public void Recycled()
        {
            if (_owner != null)
                _owner.SomethingChanged -= Refresh;
            _owner = null;
        }

        /// <summary>
        /// Road objects are not updated per frame; reaching this throws InvalidOperationException.
        /// </summary>
        public bool ManagedUpdate(float deltaTime) => throw new InvalidOperationException("Tiles shouldn't be updated for performance reasons");

        public void Initialize([NotNull] Road owner)
        {
            // The owner is set first because BaseInitialize, through RePosition and Sort, reads
            // Owner, which returns this field.
            _owner = owner;

            BaseInitialize();
            PrepareDisplay();
            Refresh();
            
            // The handler is attached on every Initialize and detached in Recycled.
            _owner.SomethingChanged += Refresh;
        }

        /// <summary>
        /// Runs on Initialize and on every SomethingChanged; every path sets the visibility of all
        /// seven renderers, so nothing from the previous state survives.
        /// </summary>
        private void Refresh()
        {
            switch(_owner.CurrentState)
            {
                // Under construction the road shows only the construction sprite in the centre;
                // Deconstructing below does the same.
                case BaseRoad.State.Constructing:
                    centerSpriteRenderer.Show(_owner.RoadDefinition.constructionSprite);
                    upRightSpriteRenderer.Hide();
                    rightSpriteRenderer.Hide();
                    downRightSpriteRenderer.Hide();
                    downLeftSpriteRenderer.Hide();
                    leftSpriteRenderer.Hide();
                    upLeftSpriteRenderer.Hide();
                    return;

                case BaseRoad.State.Ready:

                    // The centre piece is toggled on only for an isolated road, so any connection
                    // hides it in every layout below.
                    centerSpriteRenderer.Toggle(_owner.RoadDefinition.centerSprite, !_owner.AnyConnected);

                    // Each of the six checks below demands an exact pair with the other four
                    // connections off, so a third connection falls through to the general case.
                    // Example: UpLeft and Right alone draw one bend on the up-left renderer.
                    if(_owner.UpLeftConnected && _owner.RightConnected && _owner.UpRightConnected == false && _owner.LeftConnected == false && _owner.DownRightConnected == false && _owner.DownLeftConnected == false)
                    {
                        upLeftSpriteRenderer.Show(_owner.RoadDefinition.bendSprite);
                        upRightSpriteRenderer.Hide();
                        rightSpriteRenderer.Hide();
                        downRightSpriteRenderer.Hide();
                        downLeftSpriteRenderer.Hide();
                        leftSpriteRenderer.Hide();
                        return;
                    }

                    if(_owner.UpRightConnected && _owner.LeftConnected && _owner.UpLeftConnected == false && _owner.RightConnected == false && _owner.DownRightConnected == false && _owner.DownLeftConnected == false)
                    {
                        upRightSpriteRenderer.Show(_owner.RoadDefinition.bendSprite);
                        upLeftSpriteRenderer.Hide();
                        rightSpriteRenderer.Hide();
                        downRightSpriteRenderer.Hide();
                        downLeftSpriteRenderer.Hide();
                        leftSpriteRenderer.Hide();
                        return;
                    }

                    if(_owner.DownRightConnected && _owner.LeftConnected && _owner.UpLeftConnected == false && _owner.RightConnected == false && _owner.UpRightConnected == false && _owner.DownLeftConnected == false)
                    {
                        downRightSpriteRenderer.Show(_owner.RoadDefinition.bendSprite);
                        upLeftSpriteRenderer.Hide();
                        rightSpriteRenderer.Hide();
                        upRightSpriteRenderer.Hide();
                        downLeftSpriteRenderer.Hide();
                        leftSpriteRenderer.Hide();
                        return;
                    }

                    if(_owner.DownLeftConnected && _owner.RightConnected && _owner.UpRightConnected == false && _owner.LeftConnected == false && _owner.DownRightConnected == false && _owner.UpLeftConnected == false)
                    {
                        downLeftSpriteRenderer.Show(_owner.RoadDefinition.bendSprite);
                        upRightSpriteRenderer.Hide();
                        rightSpriteRenderer.Hide();
                        downRightSpriteRenderer.Hide();
                        upLeftSpriteRenderer.Hide();
                        leftSpriteRenderer.Hide();
                        return;
                    }

                    // Two connections on the same side, up-left with down-left, draw a single
                    // curve on the up-left renderer; the next check mirrors this on the right.
                    if(_owner.UpLeftConnected && _owner.DownLeftConnected && !_owner.LeftConnected && !_owner.RightConnected && !_owner.UpRightConnected && !_owner.DownRightConnected)
                    {
                        upLeftSpriteRenderer.Show(_owner.RoadDefinition.curveSprite);
                        upRightSpriteRenderer.Hide();
                        rightSpriteRenderer.Hide();
                        downRightSpriteRenderer.Hide();
                        downLeftSpriteRenderer.Hide();
                        leftSpriteRenderer.Hide();
                        return;
                    }

                    if(_owner.UpRightConnected && _owner.DownRightConnected && !_owner.LeftConnected && !_owner.RightConnected && !_owner.UpLeftConnected && !_owner.DownLeftConnected)
                    {
                        upRightSpriteRenderer.Show(_owner.RoadDefinition.curveSprite);
                        upLeftSpriteRenderer.Hide();
                        rightSpriteRenderer.Hide();
                        downRightSpriteRenderer.Hide();
                        downLeftSpriteRenderer.Hide();
                        leftSpriteRenderer.Hide();
                        return;
                    }

                    // General case: one straight piece per connected neighbour, with diagonal
                    // sprites for the four slanted directions and horizontal ones for left and
                    // right. Passing the sprite here also replaces any bend or curve left by an
                    // earlier layout. Example: Left and Right alone match no special layout and
                    // draw a straight horizontal road.
                    upRightSpriteRenderer.Toggle(_owner.RoadDefinition.diagonalSprite, _owner.UpRightConnected);
                    rightSpriteRenderer.Toggle(_owner.RoadDefinition.horizontalSprite, _owner.RightConnected);
                    downRightSpriteRenderer.Toggle(_owner.RoadDefinition.diagonalSprite, _owner.DownRightConnected);
                    downLeftSpriteRenderer.Toggle(_owner.RoadDefinition.diagonalSprite, _owner.DownLeftConnected);
                    leftSpriteRenderer.Toggle(_owner.RoadDefinition.horizontalSprite, _owner.LeftConnected);
                    upLeftSpriteRenderer.Toggle(_owner.RoadDefinition.diagonalSprite, _owner.UpLeftConnected);

                    return;

                case BaseRoad.State.Deconstructing:
                    centerSpriteRenderer.Show(_owner.RoadDefinition.constructionSprite);
                    upRightSpriteRenderer.Hide();
                    rightSpriteRenderer.Hide();
                    downRightSpriteRenderer.Hide();
                    downLeftSpriteRenderer.Hide();
                    leftSpriteRenderer.Hide();
                    upLeftSpriteRenderer.Hide();
                    return;

                // Any state other than the three handled throws ArgumentOutOfRangeException.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Gives each renderer its default piece from the road's definition: centre, diagonal or
        /// horizontal, by direction.
        /// </summary>
        private void PrepareDisplay()
        {
            centerSpriteRenderer.sprite = _owner.RoadDefinition.centerSprite;
            upRightSpriteRenderer.sprite = _owner.RoadDefinition.diagonalSprite;
            rightSpriteRenderer.sprite = _owner.RoadDefinition.horizontalSprite;
            downRightSpriteRenderer.sprite = _owner.RoadDefinition.diagonalSprite;
            downLeftSpriteRenderer.sprite = _owner.RoadDefinition.diagonalSprite;
            leftSpriteRenderer.sprite = _owner.RoadDefinition.horizontalSprite;
            upLeftSpriteRenderer.sprite = _owner.RoadDefinition.diagonalSprite;
        }

        /// <summary>
        /// Instantiates a new copy of the prefab through WorldObject.BaseCreate; it needs
        /// Initialize before it can display a road.
        /// </summary>
        public static RoadWorldObject Create(RoadWorldObject prefab) => WorldObject.BaseCreate(prefab);
    }
}
