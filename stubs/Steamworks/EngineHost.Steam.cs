// Stand-in host control for the Steam client (engine and client not available).
namespace UnityEngine
{
    public static partial class EngineHost
    {
        // Whether a Steam client runs beside the game (SteamAPI.Init fails when not).
        public static bool SteamClientRunning { get; set; } = true;
    }
}
