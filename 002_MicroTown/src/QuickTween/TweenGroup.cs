using UnityEngine;

namespace QuickTween
{
    /// <summary>
    /// Plays or abandons a set of tweens together.
    /// </summary>
    public class TweenGroup : MonoBehaviour
    {
        public Tween[] tweens;

        public void Play(float delay)
        {
            foreach (Tween tween in tweens)
            {
                tween.Play(delay);
            }
        }

        public void Abandon()
        {
            foreach (Tween tween in tweens)
            {
                tween.Abandon();
            }
        }
    }
}
