/*
 * One set of edge sprites, drawn where a tile from the over list borders a tile from the under
 * list. There is one sprite for each of six directions: up-right, right, down-right, down-left,
 * left and up-left.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using OdinExtraAttributes;
using UnityEngine;

namespace MicroTown
{
    [CreateAssetMenu(menuName = "Own/TileTransitionDefinition")]
    public class TileTransitionDefinition : ScriptableObject
    {
        [ValidateNotNull]
        public List<TileDefinition> over;
        
        [ValidateNotNull]
        public List<TileDefinition> under;

        [ValidateNotNull]
        public Sprite upRightSprite;
        [ValidateNotNull]
        public Sprite rightSprite;
        [ValidateNotNull]
        public Sprite downRightSprite;
        [ValidateNotNull]
        public Sprite downLeftSprite;
        [ValidateNotNull]
        public Sprite leftSprite;
        [ValidateNotNull]
        public Sprite upLeftSprite;
    }
}
