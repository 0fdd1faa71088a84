/*
 * Registers how each of the two scenes is built, loads the first scene and runs a set number of
 * frames. Each time the progress bar's label or the game's state changes, it prints the new value.
 * The first scene's builder stores its bar in Bar, which is how the frame loop finds it; the main
 * scene's builder hangs one object per entry of Systems under the Game object. After the run, the
 * profile file's timestamp from before and after decides which of four outcomes is printed.
 */
using System;
using System.IO;
using MicroTown;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace MicroTownStart
{
    /// <summary>
    /// The engine's part of starting the game: says what the two scenes that the code names hold,
    /// loads the first one and runs frames. The scenes' art, panels and prefabs are not here.
    /// </summary>
    public static class Program
    {
        public const string FirstScene = "Loader";
        public const string MainScene = "Main scene";

        /// <summary>
        /// The systems that run with no scene content, in an order their Initialize accepts.
        /// </summary>
        public static readonly Type[] Systems =
        {
            typeof(ApplicationManager), typeof(WorldManager), typeof(SlotManager), typeof(Statistics),
            typeof(TipManager), typeof(CodexManager), typeof(SelectionManager), typeof(InputManager),
            typeof(PrefabManager), typeof(RaycastManager), typeof(ScreenshakeManager), typeof(DebugManager),
            typeof(CursorManager)
        };

        /// <summary>The first scene's bar, for printing its label.</summary>
        public static ProgressBar Bar { get; private set; }

        public static void RegisterScenes()
        {
            SceneManager.RegisterScene(FirstScene, () =>
            {
                var bar = Bar = new GameObject("Progress bar").AddComponent<ProgressBar>();
                bar.maskImage = new GameObject("Mask", typeof(Image)).GetComponent<Image>();
                bar.label = new GameObject("Label", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
                bar.text = "Loading %%%";
                new GameObject("Loader").AddComponent<Loader>().progressBar = bar;
            });
            SceneManager.RegisterScene(MainScene, () =>
            {
                var game = new GameObject("Game").AddComponent<Game>();
                foreach (var system in Systems)
                {
                    // The two-argument GameObject constructor adds the system type as a component,
                    // so the systems appear under Game in Systems order.
                    new GameObject(system.Name, system).transform.SetParent(game.transform);
                }
            });
        }

        public static int Main(string[] args)
        {
            // Runs ten frames unless the first argument gives a count; int.Parse throws on an
            // argument that is not a number.
            var frames = args.Length > 0 ? int.Parse(args[0]) : 10;
            var profile = Path.Combine(Application.persistentDataPath, "Profile.sav");
            // Null when no profile existed before the run, which the end check reads as written if
            // a file is there afterwards.
            var before = File.Exists(profile) ? File.GetLastWriteTimeUtc(profile) : (DateTime?)null;

            RegisterScenes();
            SceneManager.LoadSceneAsync(FirstScene);

            string label = null;
            Game.State? state = null;
            for (var frame = 1; frame <= frames; frame++)
            {
                EngineLoop.RunFrame();

                // Bar stays null until the first scene's builder runs, and only a changed label is
                // printed.
                if (Bar != null && Bar.label.text != label)
                {
                    label = Bar.label.text;
                    Console.WriteLine($"frame {frame}: {label}");
                }

                // state starts null, so the first state the game reports is always printed.
                if (Game.Instance != null && Game.Instance.CurrentState != state)
                {
                    state = Game.Instance.CurrentState;
                    Console.WriteLine($"frame {frame}: game state {state}");
                }
            }

            // A profile that is present with an unchanged timestamp counts as read only when a
            // game state was seen during the run.
            if (!File.Exists(profile))
                Console.WriteLine("no profile written");
            else if (before == null || before != File.GetLastWriteTimeUtc(profile))
                Console.WriteLine("profile written: " + profile);
            else if (state != null)
                Console.WriteLine("profile read: " + profile);
            else
                Console.WriteLine("profile not read: the game did not start");
            return 0;
        }
    }
}
