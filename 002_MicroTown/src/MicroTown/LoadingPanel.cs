/*
 * Runs a loading coroutine supplied by the caller and shows a caption, a description, the progress
 * and an optional tip. Show opens the panel through the panel manager, and Prepare stores the
 * enumerator and fills the texts. Each frame, ManagedUpdate advances the enumerator in batches of
 * 20 steps until about 100 ms have passed, then prints the last progress it got. When a step
 * reports finished, the panel requests closing, and Closed drops the enumerator.
 */
using System.Collections.Generic;
using System.Diagnostics;
using JetBrains.Annotations;
using OdinExtraAttributes;
using QuickPanel;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace MicroTown
{
    public class LoadingPanel : Panel
    {
        [ValidateNotNull, ChildGameObjectsOnly]
        public TextMeshProUGUI captionText;

        [ValidateNotNull, ChildGameObjectsOnly]
        public TextMeshProUGUI descriptionText;

        [ValidateNotNull, ChildGameObjectsOnly]
        public TextMeshProUGUI progressText;

        [ValidateNotNull, ChildGameObjectsOnly]
        public TextMeshProUGUI tipText;

        private IEnumerator<(bool finished, float progress)> _loadEnumerator;


        /// <summary>
        /// Fades only when opened during gameplay. Otherwise the panel appears and disappears
        /// without a fade.
        /// </summary>
        public override PanelFader.FadingSetup FadingSetup =>
            Game.Instance.InGameplay ? defaultFadingSetup : PanelFader.FadingSetup.DontFade;

        public override void Initialized()
        {
        }

        protected override void Opening()
        {
        }

        protected override void Opened()
        {
        }

        public override void ManagedUpdate(float deltaTime)
        {
            var sw = new Stopwatch();
            sw.Start();

            float progressValue = 0f;
            // The clock is checked only after each batch of 20 steps, so at least one batch runs
            // per frame and a frame can pass 100 ms by up to 20 steps.
            do
            {
                for (int i = 0; i < 20; i++)
                {
                    // The return value of MoveNext is not used. Completion is read from the
                    // finished flag of Current.
                    _loadEnumerator.MoveNext();
                    (bool finished, float progress) loadEnumeratorCurrent = _loadEnumerator.Current;
                    progressValue = loadEnumeratorCurrent.progress;
                    if (loadEnumeratorCurrent.finished)
                    {
                        RequestClosing();
                        return;
                    }
                }
            } while (sw.ElapsedMilliseconds < 100);


            // Shows the progress from the last step of this frame as plain float text.
            progressText.text = progressValue.ToString();
        }

        protected override void Closing()
        {
        }

        protected override void Closed()
        {
            _loadEnumerator = null;
        }

        public static void Show([NotNull] IEnumerator<(bool finished, float progress)> loadEnumerator, string caption,
            string description, TipDefinition.Purpose tipPurpose)
        {
            PanelManager.Instance.OpenPanel<LoadingPanel>()
                .Prepare(loadEnumerator, caption, description, tipPurpose);
        }

        private void Prepare(IEnumerator<(bool finished, float progress)> loadEnumerator, string caption,
            string description, TipDefinition.Purpose tipPurpose)
        {
            _loadEnumerator = loadEnumerator;
            captionText.text = caption;
            descriptionText.text = description;
            // Purpose None hides the tip line. Any other purpose fetches a loading tip and
            // prefixes it with "Tip: ".
            if (tipPurpose != TipDefinition.Purpose.None)
                tipText.Show("Tip: " + TipManager.Instance.GetTipForLoading(tipPurpose).text);
            else
                tipText.Hide();
        }
    }
}
