/*
 * Opens external community pages through Application.OpenURL, one handler per button; the handlers
 * are marked as used implicitly, so they are wired from outside code.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace MicroTown {
  public class SocialsDisplay : MonoBehaviour {
    [UsedImplicitly]
    public void DiscordClicked() {
      Application.OpenURL("https://discord.gg/exampleinvite");
    }

    [UsedImplicitly]
    public void SteamClicked() {
      Application.OpenURL("https://steamcommunity.com/app/931270/discussions/");
    }

    [UsedImplicitly]
    public void TwitterClicked() {
      Application.OpenURL("https://twitter.com/ExampleGameDev");
    }
  }
}
