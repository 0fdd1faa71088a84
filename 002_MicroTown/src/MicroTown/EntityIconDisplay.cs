/*
 * Draws the icon for any kind of game entity by showing one of several stacked Image children.
 * Each Display overload first hides every image, so only the images set in that call stay visible.
 * Roads are built from up to six direction segment images instead of a single sprite.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using OdinExtraAttributes;
using UnityEngine;
using UnityEngine.UI;

namespace MicroTown
{
    public class EntityIconDisplay : MonoBehaviour
    {
        [ValidateNotNull]
        public Image tileImage;

        [ValidateNotNull]
        public Image buildingImage;

        [ValidateNotNull]
        public Image propImage;

        [ValidateNotNull]
        public Image itemImage;

        [ValidateNotNull]
        public Image unitImage;

        /// <summary>
        /// There is one segment image per hex direction. In order they are up-right, right,
        /// down-right, down-left, left and up-left, and the Road overload relies on that order.
        /// </summary>
        [ValidateNotNull, ValidateSize(6)]
        public List<Image> roadImages;

        public void Display([NotNull] BuildingDefinition building, [CanBeNull] Sprite explicitSprite = null)
        {
            // An explicit sprite, when given, takes the place of the definition's default building
            // sprite.
            Hide();

            if (explicitSprite != null)
            {
                buildingImage.Show(explicitSprite);
            }
            else
            {
                buildingImage.Show(building.sprite);
            }
        }

        public void Display([NotNull] ItemDefinition item)
        {
            Hide();

            itemImage.Show(item.sprite);
        }

        public void Display(Prop prop)
        {
            Hide();

            // The prop's current variant picks the sprite list, and the last sprite in that list
            // is used as the icon.
            List<Sprite> sprites = prop.PropDefinition.variantSprites[prop.Variant].sprites;
            propImage.Show(sprites[sprites.Count - 1]);
        }

        public void Display(PropDefinition prop)
        {
            Hide();

            // A definition has no placed variant, so the first variant's last sprite stands in.
            List<Sprite> sprites = prop.variantSprites[0].sprites;
            propImage.Show(sprites[sprites.Count - 1]);
        }

        public void Display(TileDefinition tile)
        {
            Hide();

            tileImage.Show(tile.sprites[0]);
        }

        public void Display(RoadDefinition road)
        {
            Hide();
            
            // Slots 0 and 3 are up-right and down-left, so together they draw one straight
            // diagonal road as the generic icon for the definition.
            roadImages[0].Show(road.diagonalSprite);
            roadImages[3].Show(road.diagonalSprite);
        }

        public void Display(Road road)
        {
            Hide();

            // Each segment is switched by its own connection flag. A road joined only on its right
            // and left sides shows two horizontal segments.
            if (road.AnyConnected)
            {
                roadImages[0].Toggle(road.RoadDefinition.diagonalSprite, road.UpRightConnected);
                roadImages[1].Toggle(road.RoadDefinition.horizontalSprite, road.RightConnected);
                roadImages[2].Toggle(road.RoadDefinition.diagonalSprite, road.DownRightConnected);
                roadImages[3].Toggle(road.RoadDefinition.diagonalSprite, road.DownLeftConnected);
                roadImages[4].Toggle(road.RoadDefinition.horizontalSprite, road.LeftConnected);
                roadImages[5].Toggle(road.RoadDefinition.diagonalSprite, road.UpLeftConnected);
            }
            else
            {
                // An isolated road has no segment to draw, so the centre sprite is shown in the
                // last slot.
                roadImages[5].Show(road.RoadDefinition.centerSprite);
            }
        }

        public void Display(UnitDefinition unit)
        {
            Hide();

            unitImage.Show(unit.sprite);
        }

        public void Hide()
        {
            tileImage.Hide();
            buildingImage.Hide();
            propImage.Hide();
            unitImage.Hide();
            itemImage.Hide();
            
            foreach (Image roadImage in roadImages)
            {
                roadImage.Hide();
            }
        }
    }
}
