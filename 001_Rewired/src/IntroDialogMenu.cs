/*
 * Dialog box that shows a character portrait and types its body text one character at a time
 * before letting the player close it. Show resets the typing state and opens the panel through
 * MenuManager. Update appends characters as elapsed time covers charDelay, and enables the choice
 * menu and close button once the whole text is out. Pressing Confirm, or trying to Close before
 * the text is finished, divides the delay by four instead. Only a Close after typing ends animates
 * the panel out and hands onClose to MenuManager.
 */
using UnityEngine;
using TMPro;
using Rewired;

public class IntroDialogMenu : MonoBehaviour
{
    public GamepadMultiRowMenu choiceMenu;
    public TextMeshProUGUI header;
    public TextMeshProUGUI message;
    public TextMeshProUGUI buttonMessage;
    public GameObject closeButton;
    private Player inputHandler;
    private MenuManager.OnActionCallback onClose;
    public CharacterPortrait charPortrait;
    private string plannedText;
    private int activeSymbol;
    private float charDelay;
    float defaultCharDelay = 0.03f;
    private float lastCharPostedTime;
    private bool actionTaken;
    private static readonly Vector2 HiddenPos = new Vector2(0f, -1024f);

    public void Show(string charKey, string headerMsg, string bodyMsg, string buttonMsg, MenuManager.OnActionCallback _onClose)
    {
        charDelay = defaultCharDelay;
        activeSymbol = 0;
        plannedText = bodyMsg;
        gameObject.SetActive(true);
        closeButton.SetActive(true);
        buttonMessage.text = buttonMsg;
        // The close button stays hidden until Update has posted the last character.
        closeButton.SetActive(false);
        onClose = _onClose;
        inputHandler = ReInput.players.GetPlayer(0);
        actionTaken = false;
        Profile profile = Profile.getInstance();
        header.text = headerMsg;
        message.text = "";
        choiceMenu.selectionIndicator.transform.localScale = Vector3.zero;
        MenuManager.OpenWithOverlay(
            gameObject,
            choiceMenu.gameObject,
            choiceMenu,
            HiddenPos,
            new MenuManager.OnActionCallback(() =>
            {
              // If typing finished before the open animation ended, the menu becomes interactive
              // here; otherwise Update enables it when the last character is posted.
              choiceMenu.interactable = activeSymbol >= plannedText.Length;
                choiceMenu.selectionIndicator.transform.localScale = choiceMenu.interactable ? Vector3.one : Vector3.zero;
            }),
            new Vector2(-60f, 140f),
            true, true, false
        );
        charPortrait.Show(charKey);
    }

    public void SpeedUp()
    {
        // Each call quarters the delay, floored at 0.001 seconds. For example, 0.03 becomes
        // 0.0075, then 0.001875, then 0.001.
        charDelay /= 4f;
        charDelay = Mathf.Max(charDelay, 0.001f);
        Debug.Log("Speed up? " + charDelay);
    }

    void Update()
    {
        if (!actionTaken && inputHandler.GetButtonDown(PlayerInputAxes.GetYSpecialButtonName()))
        {
            Close();
        }
        if(inputHandler.GetButtonDown(PlayerInputAxes.GetConfirmButtonName(0)))
        {
            SpeedUp();
        }
        //Update message listing
        if(activeSymbol < plannedText.Length)
        {
            // Time builds up in lastCharPostedTime, and the loop posts as many characters as that
            // time covers. A long frame or a tiny charDelay can therefore post several characters
            // in one frame.
            lastCharPostedTime += Time.deltaTime;
            while(lastCharPostedTime > charDelay && activeSymbol < plannedText.Length)
            {
                message.text += plannedText[activeSymbol];
                lastCharPostedTime -= charDelay;
                if(plannedText[activeSymbol] == '.' || plannedText[activeSymbol] == ',' || plannedText[activeSymbol] == '!')
                {
                    // After '.', ',' or '!' the budget drops by two extra delays, so the next
                    // character waits three delays instead of one.
                    lastCharPostedTime -= charDelay * 2f;
                }
                activeSymbol += 1;

                if(activeSymbol >= plannedText.Length)
                {
                    choiceMenu.selectionIndicator.gameObject.SetActive(true);
                    choiceMenu.selectionIndicator.transform.localScale = Vector3.one;
                    choiceMenu.interactable = true;
                    choiceMenu.RefreshIndicator();
                    closeButton.SetActive(true);
                }
            }
        }
    }
    public void Close()
    {
        // The panel animates out only once every character is posted, and only once per Show; any
        // other call speeds up the typing instead.
        if(!actionTaken && activeSymbol >= plannedText.Length)
        {
            choiceMenu.selectionIndicator.transform.localScale = Vector3.zero;
            choiceMenu.interactable = false;
            actionTaken = true;
            MenuManager.CloseWithOverlay(
                gameObject,
                choiceMenu.gameObject,
                choiceMenu,
                HiddenPos,
                onClose,
                0.33f,
                true,
                true
            );
        } else
        {
            SpeedUp();
        }
    }
}
