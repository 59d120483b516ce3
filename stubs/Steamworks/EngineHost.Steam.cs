// Stand-in host control for the Steam client (engine and client not available).
namespace UnityEngine
{
    public static partial class EngineHost
    {
        // Whether a Steam client runs beside the game (SteamAPI.Init fails when not); true again after Reset.
        public static bool SteamClientRunning { get => Steamworks.LocalSteamClient.running; set => Steamworks.LocalSteamClient.running = value; }
    }
}
