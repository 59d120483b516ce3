/// <summary>
/// Names of the Rewired actions the game reads, so input code never spells them itself. Every
/// player uses the same action names.
/// </summary>
public class PlayerInputAxes
{
    public static string GetConfirmButtonName(int player = 0) { return "Submit"; }
    public static string GetCancelButtonName() { return "Cancel"; }
    public static string GetPauseButtonName() { return "Start"; }
    public static string GetXSpecialButtonName() { return "XSpecial"; }
    public static string GetYSpecialButtonName() { return "YSpecial"; }
    public static string GetL1SpecialName() { return "L1Special"; }
    public static string GetL2SpecialName() { return "L2Special"; }
    public static string GetR1SpecialName() { return "R1Special"; }
    public static string GetR2SpecialName() { return "R2Special"; }
    public static string GetHMovementAxis() { return "Horizontal"; }
    public static string GetVMovementAxis() { return "Vertical"; }
    public static string GetHScrollAxis() { return "ScrollHorizontal"; }
    public static string GetVScrollAxis() { return "ScrollVertical"; }
}
