// Stand-in for the Steam client (Steamworks.NET), used so the game builds and runs without it.
using System;

namespace Steamworks
{
    public static class SteamUserStats
    {
        public static bool SetAchievement(string name)
        {
            Console.WriteLine("achievement unlocked: " + name);
            return true;
        }

        public static bool StoreStats()
        {
            return true;
        }
    }
}

// The Steam client counts as running.
public static class SteamManager
{
    public static bool initialized
    {
        get { return true; }
    }
}
