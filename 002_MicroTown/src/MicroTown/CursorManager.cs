/*
 * Hides or shows the mouse pointer as the game moves between play, pause and teardown, and sets
 * the pointer image from the options. Lifecycle callbacks force a grab or release and record it as
 * the primary state. Window focus changes alter only the current state, so regaining focus hides
 * the pointer again only if the primary state was grabbed. Grabbing here only sets Cursor.visible
 * to false; nothing locks or confines the pointer. UpdateCursorSprite is independent of that state
 * and is not called from this class; it reads Options.Instance each time it runs.
 */
using UnityEngine;

namespace MicroTown
{
    public class CursorManager : GameSystem
    {
        /// <summary>
        /// Set in Initialize, so it is null until the system list has been initialized.
        /// </summary>
        public static CursorManager Instance { get; private set; }

        [OdinExtraAttributes.ValidateNotNull] public Texture2D cursorSprite;
        [OdinExtraAttributes.ValidateNotNull] public Texture2D cursorSmallSprite;
        /// <summary>
        /// When false, GrabCursor and ReleaseCursor return at once, so the pointer's visibility is
        /// never touched.
        /// </summary>
        public bool grabCursor = true;

        /// <summary>
        /// The current state; a focus loss frees it without changing _primaryCursorState.
        /// </summary>
        private CursorState _cursorState = CursorState.Free;
        /// <summary>
        /// The state the game itself asked for, through a forced grab or a desired release; focus
        /// regain checks it to decide whether to hide the pointer again.
        /// </summary>
        private CursorState _primaryCursorState = CursorState.Free;

        /// <summary>
        /// Unity sends this message on focus changes; both calls pass false, so focus alone never
        /// changes the primary state.
        /// </summary>
        private void OnApplicationFocus(bool hasFocus)
        {
            if (hasFocus)
            {
                GrabCursor(false);
            }
            else
            {
                ReleaseCursor(false);
            }
        }

        public override void Initialize()
        {
            Instance = this;
        }

        public override void GameStarted()
        {
        }

        public override void WorldStarted(World world)
        {
            // Forced, so a new world hides the pointer even if the primary state was Free from a
            // previous release.
            GrabCursor(true);
        }

        public override void AlwaysUpdate(float deltaTime)
        {
        }

        public override void SystemUpdate(float deltaTime)
        {
        }

        public override void GameplayUpdate(float deltaTime)
        {
        }

        public override void GameplayPausedUpdate(float deltaTime)
        {
        }

        public override void GameplayPaused()
        {
            // A desired release, so later focus regains will not hide the pointer while paused.
            ReleaseCursor(true);
        }

        public override void GameplayResumed()
        {
            GrabCursor(true);
        }

        public override void WorldDismantling()
        {
            ReleaseCursor(true);
        }

        public void UpdateCursorSprite()
        {
            // The hotspot is Vector2.zero, the image's top-left corner; the System case passes a
            // null texture to go back to the platform cursor, and an unknown style throws.
            switch (Options.Instance.GameplayCursorStyle)
            {
                case Options.CursorStyle.Custom:
                    Cursor.SetCursor(cursorSprite, Vector2.zero, CursorMode.Auto);
                    break;
                case Options.CursorStyle.Small:
                    Cursor.SetCursor(cursorSmallSprite, Vector2.zero, CursorMode.Auto);
                    break;
                case Options.CursorStyle.System:
                    Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }

        private void GrabCursor(bool force)
        {
            if (!grabCursor) return;
            // Without force, the grab only happens when the primary state is already Grabbed, e.g.
            // alt-tab back during play hides the pointer, but alt-tab back on the pause menu does
            // not.
            if (!force && _primaryCursorState != CursorState.Grabbed) return;
            _cursorState = CursorState.Grabbed;
            // Every grab that gets this far becomes the primary state too.
            _primaryCursorState = _cursorState;
            Cursor.visible = false;
        }

        private void ReleaseCursor(bool desired)
        {
            if (!grabCursor) return;
            _cursorState = CursorState.Free;
            // A focus loss (not desired) shows the cursor but keeps the primary state.
            if (desired) _primaryCursorState = _cursorState;
            Cursor.visible = true;
        }

        private enum CursorState
        {
            Free,
            Grabbed,
        }
    }
}
