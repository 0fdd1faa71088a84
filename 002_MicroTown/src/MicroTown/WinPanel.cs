/*
 * A panel whose only behaviour is continuing play: the Continue button, or a Cancel input passed
 * to ProcessInput, plays the click sound, asks the panel to close and resumes the game.
 */
using JetBrains.Annotations;
using QuickPanel;
using QuickSaver;

namespace MicroTown {
  public class WinPanel : Panel, IInputActionReceiver, IGameplayInputBlockingPanel {
    public override void Initialized() {
    }

    public override void ManagedUpdate(float deltaTime) {
    }

    protected override void Opening() {
    }

    protected override void Opened() {
    }

    protected override void Closing() {
    }

    protected override void Closed() {
    }

    /// <summary>
    /// Returns true only for Cancel, marking it handled; every other action returns false.
    /// </summary>
    public bool ProcessInput(InputAction input) {
      switch (input) {
        case InputAction.Cancel:
          ContinueClicked();
          return true;
        default:
          return false;
      }
    }

    [UsedImplicitly]
    public void ContinueClicked() {
      SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);
      RequestClosing();
      Game.Instance.Resume();
    }
  }
}
