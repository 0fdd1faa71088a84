// Stand-in for Steamworks.NET's SteamUserStats: no Steam client runs here, so every call fails and changes nothing.
namespace Steamworks
{
    public static class SteamUserStats
    {
        public static bool RequestCurrentStats() => false;

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = false;
            return false;
        }

        public static bool SetAchievement(string pchName) => false;

        public static bool StoreStats() => false;
    }
}
