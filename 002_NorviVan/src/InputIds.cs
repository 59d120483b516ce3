using RewiredConsts;

/// <summary>
/// Rewired action ids of the player's buttons.
/// </summary>
public static class InputIds
{
    public enum Buttons
    {
        Interact = Action.Interact,
        Pause = Action.Pause,
        Inventory = Action.Inventory,
        Building = Action.Build,
        Teardown = Action.DestroyBuilding,
        QuestsJournal = Action.Quest,
    }
}

/// <summary>
/// Rewired action ids of the quest journal: the journal button closes it, the page buttons turn
/// its character pages.
/// </summary>
public enum DefinedInputs
{
    SelectTab = Action.Quest,
    TabRight = Action.NextPage,
    TabLeft = Action.PrevPage,
}

namespace NorviVan
{
    /// <summary>
    /// Rewired action ids for steering a seagull: the movement axes, and the two buttons the
    /// helper boats use for their actions.
    /// </summary>
    public enum SamAction
    {
        Movement = Action.Move_Horizontal,
        MovementY = Action.Move_Vertical,
        Star = Action.Interact,
        UionJump = Action.UICancel,
    }
}
