// Stand-in host controls for the Steam client (engine and client not available).
namespace UnityEngine
{
    public static partial class EngineHost
    {
        // Whether a Steam client runs beside the game (SteamAPI.Init fails when not); true again after Reset.
        public static bool SteamClientRunning { get => Steamworks.LocalSteamClient.running; set => Steamworks.LocalSteamClient.running = value; }
        // Whether the local client holds this achievement (what the player's Steam profile would show).
        public static bool HasSteamAchievement(string name) => Steamworks.LocalSteamClient.achievements.Contains(name);
    }
}
