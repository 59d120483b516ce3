// Stand-in for the CommandTerminal package's command argument and terminal component (package not available).
namespace CommandTerminal
{
    public struct CommandArg { }

    public class Terminal : UnityEngine.MonoBehaviour { }
}
