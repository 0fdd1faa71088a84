/*
 * A panel with no behaviour of its own: every lifecycle hook is empty, so it relies entirely on
 * the base Panel.
 */
using QuickPanel;

namespace MicroTown {
  public class SocialsPanel : Panel {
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
  }
}
