/*
 * Plays a list of dialog steps through the DialogBox on the same object, or shows one question
 * with options. Each step closes into OnClosing, which shows the next step. After the last step it
 * closes the window unless keepOpened was set, then runs onClose. ShowOptions passes the chosen
 * option's index, or -1, to its callback.
 */
using NorviVan;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Gets data from scrpt engine and sends it to the Dialog system.
/// </summary>

public class DialogRunner : MonoBehaviour
{
	private DialogBox displayBox;

	private SimpleMenu window;

	public CharacterDescriptions characters;
	
	private UnityAction onClose;
	private UnityAction<int> onCloseResult;

	int currentStep = 0;
	private DialogTextStep[] messages;

	private bool closeWindowOnDone = true;

	void Init()
	{
		displayBox = GetComponent<DialogBox>();
		window = GetComponent<SimpleMenu>();
	}

	// Use this for initialization
	void Awake()
	{
		Init();
	}

	public void ShowOptions(CharacterDescription character, string header, string body, DialogActions actions, UnityAction<int> onClosed, bool canCancel = false)
	{
		if (displayBox == null)
		{
			Init();
		}

		var options = new System.Collections.Generic.List<string>();

		foreach (var action in actions.menuActions)
		{
			options.Add(action.message);
			
		}

		displayBox.SetOptions(character, header, body, options, canCancel: canCancel);

		onCloseResult = onClosed;

		displayBox.Open(OnOptionChosen, true);
	}

    void OnOptionChosen()
    {
        onCloseResult?.Invoke(displayBox.GetResult());
    }

	void OnClosing()
	{
		// Steps are shown with closeOnDone false, so the window stays open between steps and is
		// closed here only after the last one.
		if (currentStep + 1>= messages.Length)
		{
			if (closeWindowOnDone)
			{
				displayBox.GetComponent<SimpleMenu>().Close();
			}

			onClose?.Invoke();
			
			return;
		}
		
		currentStep++;
		
		ShowStep(messages[currentStep]);
	}

	void ShowStep(DialogTextStep message)
	{
		displayBox.Show(characters.ItemById(message.character),
			"<b><color=orange>"+ TranslationHandler.Translate("character.header."+message.character) +"</color></b> ",
			TranslationHandler.Translate(message.text), "", OnClosing, false);
	}
		
	public void ShowDialog(DialogTextStep[] messages, UnityAction onClose, bool keepOpened)
	{ 
		if (displayBox == null)
		{
			Init();
		}
		
		this.onClose = onClose;
		
		currentStep = 0;

		this.messages = messages;

		closeWindowOnDone = !keepOpened;
		
		// messages needs at least one step, since the first is read without a check.
		ShowStep(messages[0]);
	}
}
