// Stand-in for Unity's engine (UnityEngine.Keyframe), written from this game's calls.
using System;

namespace UnityEngine
{
    /// <summary>A point of an AnimationCurve with the slopes the curve leaves and enters it by.</summary>
    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        /// <summary>Both slopes flat.</summary>
        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
            inTangent = 0f;
            outTangent = 0f;
        }
    }
}
