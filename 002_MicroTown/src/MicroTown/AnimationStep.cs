/*
 * Describes one frame of an animation: the sprite to show, how long to hold it (delay plus or
 * minus a random variation), the item carry elevation offset, and any effect or sound fired when
 * the frame is entered.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using OdinExtraAttributes;

namespace MicroTown
{
    [System.Serializable]
    public class AnimationStep
    {
        public enum EffectActuation
        {
            NoEffect,
            Burst
        }
        
        [HorizontalGroup("Split"), HideLabel]
        public Sprite sprite;

        [VerticalGroup("Split/Left"), LabelWidth(60), ValidateNotNegative] public
        float delay;

        [VerticalGroup("Split/Left"), LabelWidth(60)] public
        float variation;

        [VerticalGroup("Split/Left"), LabelWidth(60)] public
        float itemCarryElevationOffset;

        [VerticalGroup("Split/Right"), HideLabel] public
        EffectActuation effect;
        
        [VerticalGroup("Split/Right"), HideLabel] public
        SoundEffect sound;
    }
}
