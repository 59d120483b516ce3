/*
 * Shows one dialog message: the header appears at once and Update types the body character by
 * character, with talk sounds and pauses after punctuation. SetText or SetOptions reset the typing
 * state, and Open hands the window to the SimpleMenu on the same object. Submit, cancel and clicks
 * all end in Close or SpeedUp. Input during typing speeds it up, and input after it finishes runs
 * onClose once.
 */
using System;
using System.Collections.Generic;
using NorviVan;
using NorviVan.UI;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Deals with the display of dialog messages in the Dialog system.
/// </summary>
/// 
public class DialogBox : MonoBehaviour, ISubmitHandler, ICancelHandler, IPointerClickHandler
{
	public TextMeshProUGUI message;
	public TextMeshProUGUI buttonMessage;
	public GameObject closeButton;
	public Image portrait;
	
	private string headerText = "";

	private Player inputHandler;

	private UnityAction onClose;
	
	private string plannedText;
	private int activeSymbol;
	public float defaultCharDelay = 0.03f;
	private float charDelay;
	public  float speedupMultiplier = 0.01f;
	/// <summary>
	/// Time banked toward the next character. It goes negative after punctuation, which holds back
	/// the next character.
	/// </summary>
	private float lastCharPostedTime;

	public DataItemContainer responseList;
	int result = -1;

	[NonSerialized]
	private bool closeOnDone;
	
	private bool autoClose;
	private bool hasResponses;
	private bool canCancel;

	private const float displayTime = 2;
	/// <summary>
	/// Seconds after typing ends before Close may act. Earlier calls fall through to SpeedUp.
	/// </summary>
	private const float closeDelay = 0.3f;
	
	int currentAudioChannel = -1;

	private int speedupCount;

	private float lastSound;
	private const float SOUND_DELAY = 0.2f;

	private AudioClip[] talkSounds;

	/// <summary>
	/// Set once onClose has run for the current text, so later submits or cancels cannot run it
	/// again until SetText.
	/// </summary>
	private bool actionTaken;
	private float t;

	public void Show(CharacterDescription character, string headerMsg, string bodyMsg, string buttonMsg, UnityAction _onClose, bool closeOnDone = true)
	{
		talkSounds = character.talkSounds;
		currentAudioChannel = -1;
		
		SetText(character, headerMsg, bodyMsg);
		
		Open(_onClose, closeOnDone);
	}
	
	public void Open(UnityAction _onClose, bool closeOnDone = true)
	{
		result = -1;
		onClose = _onClose;
		this.closeOnDone = closeOnDone;
		
		// SimpleMenu.Open returns early when the menu is already open, so a repeated Show only
		// swaps the text and callback without reopening.
		GetComponent<SimpleMenu>().Open();
	}

	public int GetResult()
	{
		return result;
	}

	public void SetText(CharacterDescription character, string headerMsg, string bodyMsg, bool canCancel = false)
	{
		plannedText = bodyMsg;
		
		headerText = headerMsg;
		
		message.text = headerText;

		activeSymbol = 0;

		actionTaken = false;
		t = 0;

		charDelay = defaultCharDelay;
		lastCharPostedTime = 0;

		speedupCount = 0;

		this.canCancel = canCancel;
		
		if (character != null)
		{
			portrait.sprite = character.portrait;
			talkSounds = character.talkSounds;
		}

		responseList.Clear();
		hasResponses = false;
		
		GetComponent<SimpleMenu>().firstSelected = gameObject;
	}

    public void SetOptions(CharacterDescription character, string headerMsg, string bodyMsg,  List<string> options, bool canCancel = false)
    {
        SetText(character, headerMsg, bodyMsg, canCancel);

        List<object> responses = new List<object>();

        var i = 0;
        foreach (string opt in options)
        {
            // Ids follow list order, so option n gets id n and GetResult returns that index.
            responses.Add(new DialogResponseData { text = opt, id = i });
            ++i;
        }
        
        responseList.SetData(responses);

        hasResponses = true;

	    GetComponent<SimpleMenu>().firstSelected = responseList.gameObject;
    }

	public void SpeedUp()
	{
		// The first speed-up scales the delay, e.g. 0.03 * 0.01 = 0.0003, which is raised to the
		// 0.0005 floor. Any later one sets it to zero, so the rest of the text is typed in the
		// next frame whose banked time is above zero.
		if (speedupCount == 0)
		{
			charDelay *= speedupMultiplier;
			charDelay = Mathf.Max(charDelay, 0.0005f);
		}

		else
		{
			charDelay = 0;
		}

		speedupCount++;
	}
	
	private void OnEnable()
	{
		inputHandler = ReInput.players.GetPlayer(0);
	}

	private static readonly Vector2 HiddenPos = new Vector2(0, -1024);
    private bool IsDisplayFinished()
    {
		return activeSymbol >= plannedText.Length && t > closeDelay;
    }

    void Update()
	{		
		if (activeSymbol < plannedText.Length)
		{
			lastCharPostedTime += Time.deltaTime;

			// Several characters can be typed in one frame when the banked time covers several
			// delays, e.g. 0.1 s at 0.03 s per character gives three.
			while (lastCharPostedTime > charDelay && activeSymbol < plannedText.Length)
			{
				message.text += plannedText[activeSymbol];

				//Sound effect
				if ((charDelay == defaultCharDelay && activeSymbol % 3 == 0) || activeSymbol % 4 == 0)
				{
					// At default speed a sound starts on each index divisible by 3 or 4, and once
					// sped up only on multiples of 4. The channel of the previous sound is stopped
					// with a short fade first.
					lastSound = Time.realtimeSinceStartup;
					if (currentAudioChannel != -1)
					{
						MusicHandler.currentHandler.StopChannel(currentAudioChannel, 0.01f);
					}
					
					currentAudioChannel = MusicHandler.currentHandler.PlayRandomizedAudio(talkSounds);
				}

				lastCharPostedTime -= charDelay;
				
				//Adds delay for . , and !
				if (plannedText[activeSymbol] == '.' || plannedText[activeSymbol] == ',' || plannedText[activeSymbol] == '!')
				{
					// Punctuation costs two extra delays, so at 0.03 s a period holds back the
					// next character for 0.09 s in total.
					lastCharPostedTime -= charDelay * 2;
				}

				activeSymbol++;
			}
		}
		else
		{
			t +=  Time.deltaTime;
			if (t > displayTime && autoClose)
			{
				Close();
			}
		}
    }
	

	public void Close(bool force = false)
	{
		// Acts once per text, and only after typing plus closeDelay unless forced. Every other
		// call speeds the text up, so a submit during typing skips ahead instead of closing.
		if (!actionTaken && (IsDisplayFinished() || force))
		{
			actionTaken = true;
			if (closeOnDone)
			{
				GetComponent<SimpleMenu>().Close();
			}

			if (onClose != null)
			{
				onClose.Invoke();
			}
			
		}
		
		else SpeedUp();
	}

	public void Forward()
	{
		//Option forwarding in here :)
		if (hasResponses)
		{
			var response = (DialogResponseData)responseList.SelectedData;
			if (response != null)
			{
				result = response.id;
			}
		}

		Close();
	}

	public void OnSubmit(BaseEventData eventData)
	{
		Forward();
	}

	public void OnCancel(BaseEventData eventData)
	{
		if (hasResponses && !canCancel)
		{
			SpeedUp();
			return;
		}

		if (!actionTaken)
		{
			// A cancel answers nothing, even after a submit that only sped the text up.
			result = -1;
			Close();
		}
	}


	public void OnPointerClick(PointerEventData eventData)
	{
		SpeedUp();
	}
}
