// Stand-in for Steamworks.NET's SteamManager script: no Steam client runs here, so it never reports initialised.
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    /// <summary>
    /// False: Steam is never initialised here.
    /// </summary>
    public static bool Initialized { get; private set; }

    /// <summary>
    /// Tries to connect to the Steam client; there is none, so Initialized stays false.
    /// </summary>
    public void Initialize()
    {
        Initialized = false;
    }
}
