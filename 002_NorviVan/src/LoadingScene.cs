/*
 * Drives the startup loading screen. It picks a language, loads the main menu scene in the
 * background without activating it, then waits for a button press before fading out and activating
 * the scene. Update moves through the steps across frames: the progress bar first, then the
 * press-any-button panel, then a one-time fade whose completion allows activation.
 */
using Rewired;
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadingScene : MonoBehaviour
{
	private AsyncOperation asyncLoad;

	public Image progressBarFront;
	public GameObject loadingPanel;
	public GameObject anyButtonPanel;
	public Canvas mainCanvas;
	/// <summary>
	/// Unity holds progress at 0.9 while activation is not allowed, so 0.9 counts as fully loaded
	/// and as a full bar.
	/// </summary>
	private const float FILL_AMOUNT_DONE = 0.9f;
	private string preselectedLanguage;
	public Rewired.Player inputHandler;
	private bool buttonPressed;
	private bool needLanguageLoading;
	private bool loadInProgress;

	private void Awake()
	{
		Application.targetFrameRate = 60;
		inputHandler = ReInput.players.GetPlayer(0);
		
		if (Profile.preliminaryLanguage != "")
		{
			needLanguageLoading = false;
			preselectedLanguage = Profile.preliminaryLanguage;
			Debug.Log("Preliminary language selected: "+Profile.preliminaryLanguage);
		}
		else
		{
			preselectedLanguage = Profile.PreloadLanguage();
		}
		
		// When an experimental translation file exists, it replaces the chosen language and is
		// loaded as en.
		if (preselectedLanguage != "")
		{
			//Loading test language
			if (File.Exists(Profile.EXPERIMENTAL_TRANSLATION_PATH))
			{
				Debug.Log("Setting experimental file");
				TranslationHandler.getInstance().SetLanguage("en", Profile.EXPERIMENTAL_TRANSLATION_PATH);
			}
			else
			{
				//Setting actual language
				TranslationHandler.getInstance().SetLanguage(preselectedLanguage);
			}
		}
	}

	void Start()
	{
		asyncLoad = SceneManager.LoadSceneAsync("MainMenu");
		asyncLoad.allowSceneActivation = false;
	}

	void Update()
	{
		if (anyButtonPanel.gameObject.activeInHierarchy)
		{
			if (inputHandler.GetAnyButton() || ReInput.controllers.Mouse.GetAnyButton())
			{
				buttonPressed = true;
			}
		}
		
		// A window under 10 pixels on a side is reset to 1280x720 windowed.
		if (Screen.width < 10 || Screen.height < 10)
		{
			Screen.SetResolution(1280, 720, false);
		}

		//When asynchronous asset loading is done...
		if (asyncLoad != null)
		{
			
			//Fills progress bar
			progressBarFront.fillAmount = asyncLoad.progress / FILL_AMOUNT_DONE;
			
			if (sceneLoaded())
			{
				//Removes loading text and adds Press Any Button
				if (loadingPanel.activeInHierarchy)
				{
					loadingPanel.SetActive(false);
					anyButtonPanel.gameObject.SetActive(true);
				}
				
				if (anyButtonPanel.gameObject.activeInHierarchy)
				{
					// A press counts once the controller engine knows the active controller type.
					if (SingletonTemplate<ControllerEngine>.instance.activeControllerType[0] != ControllerEngine.CONTROL_TYPE.UNDETERMINED && buttonPressed)
					{
						anyButtonPanel.gameObject.SetActive(false);	
						
						// A player who pressed with no language known gets en.
						if (!languageSelected())
						{
							Profile.preliminaryLanguage = "en";
							TranslationHandler.getInstance().SetLanguage("en");
						}
					}
				}
				else if (languageSelected() && !loadInProgress)
				{
					// Runs in a later frame, once the panel is hidden. loadInProgress keeps the
					// fade from starting again every frame.
					loadInProgress = true;
					SingletonTemplate<Fader>.instance.SetColor(Color.black);
					SingletonTemplate<Fader>.instance.FadeNormalCallback(mainCanvas.transform as RectTransform, 0, 1, 1, true, () => 
						asyncLoad.allowSceneActivation = true);
				}
			}
		}

	}

	private bool sceneLoaded()
	{
		return asyncLoad.progress >= FILL_AMOUNT_DONE;
	}


	private bool languageSelected()
	{
		return preselectedLanguage != "" || Profile.preliminaryLanguage != "";
	}


	void OnDestroy()
	{
	}
}
