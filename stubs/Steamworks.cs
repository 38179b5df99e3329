// Stand-in for Steamworks.NET (SteamUserStats and its SteamManager script): no Steam client runs
// here, so SteamManager.Initialized is false unless a test sets it, and the stats only keep what
// was set and stored.
using System.Collections.Generic;
using UnityEngine;

namespace Steamworks
{
    public static class SteamUserStats
    {
        public static readonly HashSet<string> setAchievements = new HashSet<string>();
        public static readonly HashSet<string> storedAchievements = new HashSet<string>();

        public static bool SetAchievement(string pchName)
        {
            setAchievements.Add(pchName);
            return true;
        }

        public static bool StoreStats()
        {
            storedAchievements.UnionWith(setAchievements);
            return true;
        }
    }
}

public class SteamManager : MonoBehaviour
{
    public static bool Initialized { get; set; }
}
