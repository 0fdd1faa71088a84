/*
 * Plays the interface click sound each time SomethingClicked runs; it is marked as used
 * implicitly, so it is reached through wired events rather than direct calls.
 */
using JetBrains.Annotations;
using Rewired;
using UnityEngine;

namespace MicroTown {
  public class RewiredClickSoundHelper : MonoBehaviour {
    [UsedImplicitly]
    public void SomethingClicked() {
      SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);
    }
  }
}
