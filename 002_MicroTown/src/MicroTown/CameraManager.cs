/*
 * Game system that owns the orthographic camera and the display settings. Initialize reads the pan
 * speed from Options and sizes the camera. WorldStarted centres the camera over the world, and
 * every AlwaysUpdate resizes the view again if the screen height has changed. Pan, GetPosition and
 * SetPosition map a 2D vector onto the world's x/z plane and never change the camera's height. The
 * Change* methods apply option values to Unity's Screen, Application and QualitySettings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OdinExtraAttributes;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MicroTown {
    public class CameraManager : GameSystem {
        public static CameraManager Instance { get; private set; }

        [ValidateNotNull, ChildGameObjectsOnly]
        public Camera ourCamera;

        [ValidateAllValuesUnique("panSpeed")]
        [ValidateAllEnumValuesUsed("panSpeed")]
        public List<PanSpeedEntry> panSpeeds;

        /// <summary>
        /// This is the world units per second taken from the matching panSpeeds entry. It stays
        /// zero until ChangePanSpeed runs.
        /// </summary>
        private float _panSpeed;

        /// <summary>
        /// This divides the screen height to set the view size, so it works as screen pixels per
        /// world unit.
        /// </summary>
        public float scale;

        /// <summary>
        /// It starts at -1, which no real screen height equals, so the first call to
        /// SetCameraBaseDistance always sets the view size.
        /// </summary>
        private int _lastScreenHeight = -1;
        public int minResolutionHeight;

        public override void Initialize() {
            Instance = this;
            // Options.Instance must already be initialized here, and panSpeeds must contain that
            // speed, or First will throw.
            ChangePanSpeed(Options.Instance.GameplayPanSpeed);
            SetCameraBaseDistance();
        }

        public override void GameStarted() { }

        public override void WorldStarted(World world) {
            // The centre is the midpoint of the cell indices, so a world 64 wide gives x = 31.5.
            // The size is read from WorldManager rather than from the world parameter.
            QuickCoord.Coord center = new QuickCoord.Coord((WorldManager.Instance.World.Width - 1) / 2f, (WorldManager.Instance.World.Length - 1) / 2f);
            ourCamera.transform.position = WorldObject.CoordToPosition(center, ourCamera.transform.position.y);
           
        }

        /// <summary>
        /// This runs every frame, including while paused, so a window resize changes the view size
        /// immediately.
        /// </summary>
        public override void AlwaysUpdate(float deltaTime) {
            SetCameraBaseDistance();
        }

        public override void SystemUpdate(float deltaTime) { }

        public override void GameplayUpdate(float deltaTime) { }

        public override void GameplayPaused() { }

        public override void GameplayPausedUpdate(float deltaTime) { }

        public override void GameplayResumed() { }

        public override void WorldDismantling() { }

        /// <summary>
        /// The movement is direction × speed × deltaTime, and input y drives world z. For example,
        /// (1,0) at speed 10 with a deltaTime of 0.02 moves the camera 0.2 units along x. A longer
        /// direction vector moves the camera further.
        /// </summary>
        public void Pan(Vector2 panDirection, float deltaTime) {
            ourCamera.transform.position = new Vector3(ourCamera.transform.position.x + panDirection.x * _panSpeed * deltaTime,
                                                       ourCamera.transform.position.y,
                                                       ourCamera.transform.position.z + panDirection.y * _panSpeed * deltaTime);
        }

        public Vector2 GetPosition() {
            return new Vector2(ourCamera.transform.position.x, ourCamera.transform.position.z);
        }

        public void SetPosition(Vector2 newPosition) {
            ourCamera.transform.position = new Vector3(newPosition.x, ourCamera.transform.position.y, newPosition.y);
        }

        public void ChangeScreenMode(FullScreenMode value) {
            Screen.fullScreenMode = value;
        }

        public void ChangeResolution(ScreenSize value) {
            // In windowed mode the call does nothing. Otherwise the resolution is applied with the
            // screen mode stored in Options, not with the current Screen mode.
            if(Screen.fullScreenMode != FullScreenMode.Windowed) {
                Screen.SetResolution(value.width, value.height, Options.Instance.GraphicsScreenMode);
            }
        }

        public void ChangeFrameRate(Options.FrameRate frameRate) {
            switch (frameRate)
            {
                // A value of -1 lets Unity use the platform's default rate. Any enum value not
                // listed throws.
                case Options.FrameRate.Unlimited:    Application.targetFrameRate = -1;   return;
                case Options.FrameRate.CappedTo30:   Application.targetFrameRate = 30;   return;
                case Options.FrameRate.CappedTo60:   Application.targetFrameRate = 60;   return;
                case Options.FrameRate.CappedTo120:  Application.targetFrameRate = 120;  return;
                case Options.FrameRate.CappedTo300:  Application.targetFrameRate = 300;  return;
                default:                            throw new ArgumentOutOfRangeException(nameof(frameRate), frameRate, null);
            }
        }

        public void ChangeVSync(Options.VSync vSync) {
            switch (vSync)
            {
                case Options.VSync.Disabled: QualitySettings.vSyncCount = 0; return;
                case Options.VSync.Enabled: QualitySettings.vSyncCount = 1; return;
                default: throw new ArgumentOutOfRangeException(nameof(vSync), vSync, null);
            }
        }

        /// <summary>
        /// Unity's 'Screen.resolutions' is very inconsistent between builds and platforms and many resolutions aren't actually supported, so this gives a working list.
        /// </summary>
        public List<Resolution> GetUsableResolutions() {
            var result = new List<Resolution>();
            var values = Screen.resolutions;
            foreach(Resolution resolution in values) {
                bool resolutionBigEnough = resolution.height >= minResolutionHeight;
                if(resolutionBigEnough) { result.Add(resolution); }
            }

            // If no resolution reaches the minimum height, the error is logged and the full
            // unfiltered list is returned, so callers never get an empty list unless Unity reports
            // none. For example, with a minimum of 720, the list 600 and 1080 yields just 1080.
            if(result.Count == 0) {
                Debug.LogError("No resolution found above or at " + minResolutionHeight + " height");
                result.AddRange(values);
            }

            return result;
        }

        private void SetCameraBaseDistance() {
            if(Screen.height != _lastScreenHeight) {
                // Automatically change the camera field size when the screen height size changes.
                // This is good to scale with resolutions.
                _lastScreenHeight = Screen.height;
                // Orthographic size is half the visible height in world units. So a height of 1080
                // with a scale of 2 gives 270, which shows 540 units at 2 pixels each.
                ourCamera.orthographicSize = (float)Screen.height / scale / 2f;
            }
        }

        public void ChangePanSpeed(PanSpeed value) {
            // First throws InvalidOperationException if panSpeeds has no entry for the value.
            _panSpeed = panSpeeds.First(s => s.panSpeed == value).speed;
        }

        public struct ScreenSize {
            public readonly int    width;
            public readonly int height;

            public ScreenSize(int width, int height) {
                this.width  = width;
                this.height = height;
            }
        }

        [Serializable]
        public class PanSpeedEntry {
            public PanSpeed panSpeed;

            [ValidatePositive]
            public float speed;
        }

        public enum PanSpeed {
            Slow,
            Normal,
            Fast,
            Cinematic
        }
    }
}
