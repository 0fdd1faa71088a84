/*
 * Runs the game as a single Unity component that finds every GameSystem beneath it and drives them
 * all through shared lifecycle callbacks and per-frame updates, chosen by a Menu, Playing or
 * Paused state. Awake sets up the systems, then loads the player profile, then tells them the game
 * has started. StartPlaying and StopPlaying bracket each world with WorldStarted and
 * WorldDismantling calls, and SaveWorld and LoadWorld report their progress step by step through
 * enumerators. The profile is one SaveBox holding one blob per saveable system, keyed by that
 * system's identifier.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using JetBrains.Annotations;
using UnityEngine;


namespace MicroTown
{
    public class Game : MonoBehaviour
    {
        public enum State
        {
            Menu,
            Playing,
            Paused
        }
        
        public enum GameStopResult
        {
            Victory,
            Loss,
            Abandon
        }
        
        /// <summary>
        /// Version stamped onto every profile upload.
        /// </summary>
        private const int profileSaveVersion = 5;
        /// <summary>
        /// Lowest version handed to Download as acceptable; any result other than Okay makes
        /// LoadProfile build fresh data instead.
        /// </summary>
        private const int minProfileSaveVersion = 4;
        
        public static Game Instance { get; private set; }

        public event Action<State, State> GameStateSwitched;
        
        public State CurrentState { get; private set; }
        public bool InGameplay => CurrentState == State.Playing || CurrentState == State.Paused;
        public bool Playing => CurrentState == State.Playing;
        public bool Paused => CurrentState == State.Paused;
        
        /// <summary>
        /// Filled once in Awake; its order sets the order in which every callback and update
        /// reaches the systems.
        /// </summary>
        private List<GameSystem> _allSystems;

        private SystemSaver.SaveBox _saveBox;
        private SystemSaver.ISaveProvider _saveProvider;

        public void Awake()
        {
            // Set before the systems are initialized, so they can already reach Game.Instance
            // inside Initialize.
            Instance = this;
            _allSystems = GetComponentsInChildren<GameSystem>().ToList();
            // CurrentState already defaults to Menu, the enum's first member, so this raises
            // GameStateSwitched with Menu as both old and new state.
            SwitchState(State.Menu);
            
            foreach (var system in _allSystems)
            {
                system.Initialize();
            }
            
            // Runs after Initialize and before GameStarted, so each system has loaded or newly
            // created profile data by the time it is told the game started.
            FirstLoad();
            
            foreach (var system in _allSystems)
            {
                system.GameStarted();
            }
        }

        public void Update()
        {
            var deltaTime = Time.deltaTime;

            // Runs every frame in every state, before the one state-specific update below.
            foreach (var system in _allSystems)
            {
                system.AlwaysUpdate(deltaTime);
            }
            
            switch (CurrentState)
            {
                case State.Menu:
                    foreach (var system in _allSystems)
                    {
                        system.SystemUpdate(deltaTime);
                    }

                    break;
                case State.Playing:
                    foreach (var system in _allSystems)
                    {
                        system.GameplayUpdate(deltaTime);
                    }
                    
                    break;
                case State.Paused:
                    foreach (var system in _allSystems)
                    {
                        system.GameplayPausedUpdate(deltaTime);
                    }
                    
                    break;
                default:
                    // Reached only if CurrentState holds a value outside the three declared
                    // states.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Gives instant starts the same progress-enumerator shape as SaveWorld and LoadWorld; all
        /// the work happens on the first MoveNext, which yields (true, 1).
        /// </summary>
        public IEnumerator<(bool done, float progress)> StartPlayingInstantly([CanBeNull] WorldStartOptions startOptions)
        {
            StartPlaying(startOptions);
            yield return (true, 1);
        }

        public void StartPlaying([CanBeNull] WorldStartOptions startOptions)
        {
            World world;
            
            // Null options means no new world is generated and WorldManager's current world is
            // started instead, which is how LoadWorld uses it.
            if (startOptions != null)
            {
                world = WorldManager.Instance.GenerateAndStartWorld(startOptions.Size, startOptions.ObjectiveDesignation, startOptions.TutorialAmount);
                
                if (startOptions.UnlockTechs)
                {
                    foreach (var techDef in DefinitionManager.Instance.techDefinitions.definitions)
                    {
                        // Skips techs marked _Secret, techs already unlocked, and any tech whose
                        // name begins with an underscore.
                        if (techDef.designation != TechDefinition.Designation._Secret && !world.TechManager.IsTechUnlocked(techDef) && !techDef.name.StartsWith("_"))
                        {
                            world.TechManager.UnlockTech(techDef);
                        }
                    }
                }

                if (startOptions.Prebuild)
                {
                    WorldGenerator.Prebuild(world);
                }
            }
            else
            {
                world = WorldManager.Instance.World;
            }
            
            foreach (var system in _allSystems)
            {
                system.WorldStarted(world);
            }
            
            // The state becomes Playing only after every system has received WorldStarted.
            SwitchState(State.Playing);
        }
        
        public void Pause()
        {
            // The state changes before the GameplayPaused callbacks, so systems already see Paused
            // while handling them.
            SwitchState(State.Paused);

            foreach (var system in _allSystems)
            {
                system.GameplayPaused();
            }
        }

        public void Resume()
        {
            SwitchState(State.Playing);

            foreach (var system in _allSystems)
            {
                system.GameplayResumed();
            }
        }

        [MustUseReturnValue]
        public IEnumerator<(bool done, float progress)> SaveWorld(int slotIndex, bool doBackup)
        {
            // Remembers the prior pause so that only a pause made here is undone afterwards.
            var alreadyPaused = Paused;
            if (!alreadyPaused)
            {
                Pause();
            }
            
            foreach (var result in WorldManager.Instance.SaveWorld(slotIndex, doBackup))
            {
                // Passes each step's handledUnits on as the progress value, with done false until
                // the final yield.
                yield return (false, result.handledUnits);
            }

            if (!alreadyPaused)
            {
                Resume();
            }
            
            yield return (true, 1);
        }
        
        [MustUseReturnValue]
        public IEnumerator<(bool done, float progress)> LoadWorld(int slotIndex)
        {
            if (InGameplay)
            {
                // A running game is abandoned before another is loaded.
                Instance.StopPlaying(GameStopResult.Abandon);
            }
            
            // Pool containers stay disabled for the whole load and are re-enabled once
            // WorldManager finishes.
            PoolManager.Instance.DisablePoolContainers();
            foreach (var result in WorldManager.Instance.LoadWorld(slotIndex))
            {
                yield return (false, result.handledUnits);
            }
            PoolManager.Instance.EnablePoolContainers();
            
            // Null options make StartPlaying use the world WorldManager now holds rather than
            // generating one.
            Instance.StartPlaying(null);

            yield return (true, 1);
        }

        /// <summary>
        /// Calls to this method are compiled in only when the DEBUG_LOG symbol is defined.
        /// </summary>
        [Conditional("DEBUG_LOG")]
        private void __Log(string message, UnityEngine.Object target = null)
        {
        }

        public void StopPlaying(GameStopResult result)
        {
            // Systems dismantle before WorldManager stops the world, and the state returns to Menu
            // only after both.
            foreach (var system in _allSystems)
            {
                system.WorldDismantling();
            }

            WorldManager.Instance.StopWorld();

            SwitchState(State.Menu);
        }
        
        public void SaveProfile(SaveableGameSystem.SaveReason reason)
        {
            // The box is rebuilt from every saveable system before each upload.
            GetSaveDataFromSystems(_saveBox, reason);
            
            _saveBox.Upload(_saveProvider, profileSaveVersion);
        }

        public void LoadProfile(SaveableGameSystem.LoadReason reason)
        {
            var downloadResult = _saveBox.Download(_saveProvider, minProfileSaveVersion, profileSaveVersion);

            if (downloadResult == SystemSaver.SaveBox.DownloadResult.Okay)
            {
                DistributeLoadedDataToSystems(_saveBox, reason);
            }
            else
            {
                // On any download result other than Okay, every saveable system makes new data and
                // the profile is written at once, so the next load finds a file.
                CreateNewDataInSystems();
                SaveProfile(SaveableGameSystem.SaveReason.NewSave);
            }
        }

        private void SwitchState(State newState)
        {
            var oldState = CurrentState;
            CurrentState = newState;
            // Raised with the old state and then the new one, even when the two are equal.
            GameStateSwitched?.Invoke(oldState, CurrentState);
        }
        
        private void FirstLoad()
        {
            // The box and provider are created only here, so SaveProfile and LoadProfile depend on
            // Awake having run first.
            _saveBox = new SystemSaver.SaveBox();

            var profileSavePath = Path.Combine(ApplicationManager.Instance.GetSaveBasePath(), "Profile.sav");
            _saveProvider = new SystemSaver.BinaryFileSaveProvider(profileSavePath);

            LoadProfile(SaveableGameSystem.LoadReason.Normal);
        }
        
        private void GetSaveDataFromSystems([NotNull] SystemSaver.SaveBox box, SaveableGameSystem.SaveReason reason)
        {
            // Cleared first so that no blobs from an earlier save remain alongside the new ones.
            box.Clear();
            
            foreach (var saveableSystem in _allSystems.OfType<SaveableGameSystem>())
            {
                var saveIdentifier = saveableSystem.GetSaveIdentifier();
                var saveData = saveableSystem.GetSaveData(reason);
                
                box.AppendBlob(saveIdentifier, saveData);
            }
        }
        
        private void DistributeLoadedDataToSystems([NotNull] SystemSaver.SaveBox saveBox, SaveableGameSystem.LoadReason reason)
        {
            foreach (var saveableSystem in _allSystems.OfType<SaveableGameSystem>())
            {
                var saveIdentifier = saveableSystem.GetSaveIdentifier();
                var saveData = saveBox.GetBlobFor(saveIdentifier);
                
                // A system with no blob in the profile gets fresh data while the other systems
                // still load theirs.
                if (saveData == null)
                {
                    saveableSystem.CreateNewData(SaveableGameSystem.CreateReason.MissingDataWhenLoading);
                }
                else
                {
                    saveableSystem.DistributeLoadedData(saveData, reason);
                }
            }
        }
        
        private void CreateNewDataInSystems()
        {
            foreach (var saveableSystem in _allSystems.OfType<SaveableGameSystem>())
            {
                saveableSystem.CreateNewData(SaveableGameSystem.CreateReason.NewSave);
            }
        }
    }
}
