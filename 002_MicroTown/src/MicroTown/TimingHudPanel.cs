/*
 * ManagedUpdate drives the indicator every frame. The timer and the blink flag reset whenever
 * speed returns to Regular, so each speed-up starts with the indicator visible.
 */
using OdinExtraAttributes;
using QuickPanel;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MicroTown
{
    /// <summary>
    /// Blinks the speed indicator while the world runs at any speed other than Regular, and hides
    /// it at Regular speed.
    /// </summary>
    public class TimingHudPanel : HudPanel
    {
        [ValidateNotNull, ChildGameObjectsOnly]
        public RectTransform spedUpIndicatorContainer;

        [ValidatePositive]
        public float blinkSpeed;

        /// <summary>
        /// Time gathered since the last flip of the blink flag.
        /// </summary>
        private float _blinkerTimer;
        private bool _blink;

        public override void Initialized()
        {
        }

        public override void ManagedUpdate(float deltaTime)
        {
            if (WorldManager.Instance.Speed != GameSpeed.Regular)
            {
                // Applies the current flag before advancing the timer, so a flip shows on the next
                // frame.
                spedUpIndicatorContainer.Toggle(_blink);
                _blinkerTimer += deltaTime;
                blinkSpeed = 0.15f;
                if (_blinkerTimer > blinkSpeed)
                {
                    // Subtracts rather than zeroing so the overshoot carries over; for example, a
                    // timer of 0.17 against 0.15 leaves 0.02.
                    _blinkerTimer -= blinkSpeed;
                    _blink = !_blink;
                }
            }
            else
            {
                spedUpIndicatorContainer.Hide();
                _blinkerTimer = 0f;
                _blink = true;
            }
        }

        protected override void Opening()
        {
            // Starts hidden. The first frame then shows or hides it according to the speed.
            spedUpIndicatorContainer.Hide();
        }

        protected override void Opened()
        {
        }

        protected override void Closing()
        {
        }

        protected override void Closed()
        {
        }

        public override void GameplayInitialize(World world)
        {
        }

        public override void GameplayOptionsChanged()
        {
        }
    }
}
