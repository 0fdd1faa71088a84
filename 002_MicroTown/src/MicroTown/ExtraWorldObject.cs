/*
 * Base for extra behaviours: each subclass carries a designation and supplies its own setup and
 * per-frame update.
 */
using OdinExtraAttributes;
using UnityEngine;

namespace MicroTown {
  public abstract class ExtraWorldObject : MonoBehaviour {
    [ValidateNotDefault]
    public Designation designation;

    public abstract void Initialize();
    public abstract void ManagedUpdate(float deltaTime);

    public enum Designation {
      None = 0,
      Flag = 10,
    }
  }
}
