/// <summary>
/// Holds a session and an island id, which starts at -1.
/// </summary>
public class DuplicateQuestTracker
{
	public GameSession lastSession;
	public int lastProposedIslandId = -1;
}
