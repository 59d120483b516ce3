/*
 * Runs a call-and-response singing minigame. SingMe sets up the session, and StartSongStep builds
 * a random note sequence for each step. While the status is SINGING, Update plays one note every
 * 0.8 seconds as a voice clip plus a coloured flying note, then switches to WAITING_PLAYER_INPUT
 * and enables the CarrotMinigameMenu buttons. RegisterInput records each press and checks it
 * against the sequence; after the last press of a step it starts the next, longer step. After the
 * final step it pays rewards, plays applause and fireworks, and calls onComplete when the bow
 * animation ends. Receive, registered for "ship_info" in Awake, plays the carrot's appearance.
 */
using UnityEngine;
using DG.Tweening;

public class SingingCarrot : MonoBehaviour, ObserverEngine.ObserverListener, CarrotMinigameMenu.ButtonPressRegisterer {

	/// <summary>
	/// AddRewards picks a row by the faction's relationshipLevel, so only levels 0 to 3 have a row,
	/// then picks a random key within that row.
	/// </summary>
	public static string[][] POSSIBLE_REWARDS = new string[][] {
		new string[] { "res_apple", "res_stone", "res_wood"},
		new string[] { "res_sand", "res_stone", "res_wood"},
		new string[] { "res_spices", "res_stone", "res_wood"},
		new string[] { "res_iron", "res_stone", "res_wood"}
	};

	public enum STATUS {
		WAITING,
		SINGING,
		WAITING_PLAYER_INPUT,
		DONE
	};

	readonly static int MAX_SEQUENCE_LENGTH = 6;
	readonly static float NOTE_INTERVAL = 0.8f;
	readonly static float PLAYER_NOTE_INTERVAL = 1f;

	public BuildingInteractionIcon icon;

	public BasicAnimation appearAnimation;
	public BasicAnimation firstApperAnimation;
	public GameObject notePrefab;

	public Color[] colorCodes;

	/// <summary>
	/// Steps run from 0 to maxSongSteps-1.
	/// </summary>
	int maxSongSteps;

	int currentSongStep;

	/// <summary>
	/// Counts the steps finished without a wrong press; AddRewards pays per matched step.
	/// </summary>
	int matchedSongs;

	const int REWARD_PER_SONG = 5;

	public AudioClip appearSound;
	public AudioClip hatSound;

	public AudioClip[] carrotVoice;
	public AudioClip[] carrotVoiceAh;
	public AudioClip[] playerResponses;

	[HideInInspector] public int[] generatedSequence;
	public int[] answerSequence;

	public BasicAnimation miniCarrotsAppear;
	public BasicAnimation miniCarrotsLoop;
	public BasicAnimation miniCarrotsClap;
	public BasicAnimation singingAnim;
	public BasicAnimation eyeAnim;
	public BasicAnimation mistakeEyeAnim;
	public BasicAnimation bowAnim;
	public BasicAnimation idleAnim;
	public BasicAnimation afterBowIdleAnim;
	public BasicAnimation idleEyeAnim;

	public GameObject rewardPrefab;

	/// <summary>
	/// Countdown in seconds to the next sung note.
	/// </summary>
	float lastNoteTime;

	/// <summary>
	/// A shared index: while SINGING it is the next note to sing, and while WAITING_PLAYER_INPUT it
	/// is the next answer slot. It is reset to 0 at each switch.
	/// </summary>
	int lastNoteIndex;

	/// <summary>
	/// Reset at the start of every step, so a wrong press costs only that step.
	/// </summary>
	bool madeMistake;

	public delegate void OnComplete();
	OnComplete onComplete;

	[HideInInspector] public SingingCarrot.STATUS currentStatus;

	public void RegisterInput(int id) {
		if (currentStatus == STATUS.WAITING_PLAYER_INPUT) {
			// The id from the menu button also indexes colorCodes and playerResponses, so those
			// arrays must cover every note value.
			answerSequence[lastNoteIndex] = id;

			if (answerSequence[lastNoteIndex] != generatedSequence[lastNoteIndex]) {
				StartBlunderAnim();
				// A wrong press does not end the step; the remaining presses are still taken.
				madeMistake = true;
			}

			GameObject flyingNote = IxnenexPoolManager.Create(notePrefab, LocalMapScene.instance.dockingShip.transform.position + new Vector3(40f, 40f), Quaternion.identity);
			flyingNote.GetComponent<FlyingNote>().Init(colorCodes[id], id);

			int audioChannel = MusicHandler.currentHandler.PlayAudio(playerResponses[id], 1f, 1f, 1f, false, false, true, false, 0.1f);

			// hush the voice after a second
			var sequence = DOTween.Sequence();
			// The player's note clip is cut after 1 second with a 0.1 s fade.
			sequence.AppendInterval(PLAYER_NOTE_INTERVAL);
			sequence.AppendCallback( () => { MusicHandler.currentHandler.StopChannel(audioChannel, 0.1f); } );


			lastNoteIndex ++;

			if (lastNoteIndex == generatedSequence.Length) {
				CarrotMinigameMenu.carrotMenu.DisableInput();

				if (!this.madeMistake) {
					matchedSongs += 1;
				}

				// On the last step the session ends instead of starting another step.
				if (currentSongStep == maxSongSteps-1) {
					// Brings back, over 0.25 seconds, the music that SingMe faded out.
					MusicHandler.FadeIn(MusicHandler.currentHandler.musicSource,
							0f, MusicHandler.currentHandler.activeInterface.getMusicVolume(), 0.25f, true);

					icon.gameObject.SetActive(true);
					icon.FadeIn();
					AddRewards();
					currentStatus = STATUS.DONE;
					eyeAnim.gameObject.SetActive(false);
					singingAnim.enabled = false;
					bowAnim.enabled = true;

					int applauseChannel = MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.audienceClapsApplause, 1f, 1f, 1f, true, false, false, false, 0.1f);

					{
						var sequence_ = DOTween.Sequence();
						sequence_.AppendInterval(2f);
						sequence_.AppendCallback( () => { MusicHandler.currentHandler.StopChannel(applauseChannel, 1.5f); } );
					}

					UnityEngine.Events.UnityEvent doneCallback = new UnityEngine.Events.UnityEvent();
					doneCallback.AddListener(delegate () {
						// onComplete runs only when the bow animation reports that it is done, not
						// right away.
						onComplete();
					});	

					var firework_sequence = DOTween.Sequence();
					// Nine fireworks go off 0.2 s apart. Because int Random.Range excludes its
					// maximum, each is offset 15 to 89 units sideways, with its sign from
					// Util.RandomSign, and 35 to 74 units up.
					for (int i = 0; i < 9; i ++) {
						firework_sequence.AppendInterval(0.2f);
						firework_sequence.AppendCallback( delegate() {
							MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.fireworkSound, 0.9f, 1f, 0.75f, true, false, false, false, 0.1f);
							EffectDirector.activeDirector.CreateFirework(transform.position + new Vector3(Util.RandomSign()*Random.Range(15, 90), Random.Range(35,75)));
						} );
					}

					bowAnim.onAnimationDone = doneCallback;

					CarrotMinigameMenu.carrotMenu.Hide();

					miniCarrotsLoop.enabled = false;
					miniCarrotsClap.enabled = true;

					// The mini carrots clap for 3.5 seconds and then go back to looping.
					DOTween.Sequence().AppendInterval(3.5f).OnComplete(delegate() {
						miniCarrotsClap.enabled = false;
						miniCarrotsLoop.enabled = true;
					});

				} else {
					// Each step adds one note: a starting length of 4 with 3 steps gives 4, 5,
					// then 6 notes.
					StartSongStep(currentSongStep+1);
				}
			}
		}
	}

	void Awake() {
		// The message content is never read, so any "ship_info" message triggers the appearance.
		SingletonTemplate<ObserverEngine>.instance.AddListener("ship_info", this);
	}

	// Use this for initialization
	void Start () {
		icon.gameObject.SetActive(false);
	}

	int minSequenceLength = 4;

	void Update() {
		if (currentStatus == STATUS.SINGING) {
			ProcessSinging();
		}
	}

	void ProcessSinging() {
		lastNoteTime -= Time.deltaTime;

		if (lastNoteTime < 0) {
			// wait for task
			if (lastNoteIndex >= generatedSequence.Length) {
				// After the last sung note, control passes to the player, and lastNoteIndex
				// becomes the answer position.
				currentStatus = STATUS.WAITING_PLAYER_INPUT;
				CarrotMinigameMenu.carrotMenu.EnableInput();
				lastNoteIndex = 0;
				// The status is already WAITING_PLAYER_INPUT here, so this swaps back to the idle
				// eye animation.
				StartSingingEyeAnim();
			} else {
				if (lastNoteIndex == 0) {
					// At the first note the status is SINGING, so this turns the singing eyes on.
					StartSingingEyeAnim();
				}

				int channel;
				// Random.Range(0, 2) gives 0 or 1, so each note uses carrotVoice or carrotVoiceAh
				// with even odds; both arrays are indexed by the note value.
				if (Random.Range(0, 2) < 1) {
					channel = MusicHandler.currentHandler.PlayAudio(carrotVoice[generatedSequence[lastNoteIndex]], 1f, 1f, 1f, false, false, true, true, 0.35f);
				} else {
					channel = MusicHandler.currentHandler.PlayAudio(carrotVoiceAh[generatedSequence[lastNoteIndex]], 1f, 1f, 1f, false, false, true, true, 0.35f);
				}

				{
					var sequence_ = DOTween.Sequence();
					// The stop fires 0.82 s later, just after the next note is due, so each sung
					// note lasts about one interval.
					sequence_.AppendInterval(NOTE_INTERVAL + 0.02f);;
					sequence_.AppendCallback(
						delegate() {
							// cancel the singing, in case the new one started already
							MusicHandler.currentHandler.StopChannel(channel, 0.1f);
						}
					);
				}

				// The note spawns 50 units left of the carrot and is coloured by its note value.
				GameObject flyingNote = IxnenexPoolManager.Create(notePrefab, transform.position - new Vector3(50f, 0), Quaternion.identity);
				flyingNote.GetComponent<FlyingNote>().Init(colorCodes[generatedSequence[lastNoteIndex]], generatedSequence[lastNoteIndex]);

				lastNoteTime = NOTE_INTERVAL;
				lastNoteIndex ++;
			}
		}
	}

	public void Receive(ObserverEngine.ObserverMessage message) {
		// carrot appears
		if (Profile.getInstance().activeSession.hasFlag("12")) {
		{
			// With the flag set, appearAnimation starts at 0.5 s, the appear sound plays at 1.5 s
			// and the hat sound at 3.3 s. Otherwise firstApperAnimation starts at 0.5 s, and the
			// appear sound plays with the icon fade-in at 1.5 s.
			var sequence_ = DOTween.Sequence();
			sequence_.AppendInterval(0.5f);
			sequence_.AppendCallback(
				delegate() {
					appearAnimation.enabled = true;
				}
			);
			sequence_.AppendInterval(1f);
			sequence_.AppendCallback(
				delegate() {
					MusicHandler.currentHandler.PlayAudio(appearSound, 1f, 1f, 0.33f, true, false, false, true, 0.33f);
				}
			);
			sequence_.AppendInterval(1.8f);
			sequence_.OnComplete(
					delegate() {
						MusicHandler.currentHandler.PlayAudio(hatSound, 1f, 1f, 0.5f, true, false, false, false, 0.1f);
					} );
			} } else {
			{
				var sequence_ = DOTween.Sequence();
				sequence_.AppendInterval(0.5f);
				sequence_.AppendCallback(
					delegate() {
						firstApperAnimation.enabled = true;
					}
				);
				sequence_.AppendInterval(1f);
				sequence_.AppendCallback(
					delegate() {
						MusicHandler.currentHandler.PlayAudio(appearSound, 1f, 1f, 0.33f, true, false, false, true, 0.33f);
					}
				);
				sequence_.AppendCallback(
					delegate() {
						icon.gameObject.SetActive(true);
						icon.FadeIn();
					}
				);
			} 
		} 
	}

	public void WakeUp() {
		appearAnimation.enabled = true;
		// Starts appearAnimation from index 11; the hat sound follows 1.2 s later.
		appearAnimation.SetIndex(11);
		{
			var sequence_ = DOTween.Sequence();
			sequence_.AppendInterval(1.2f);
			sequence_.AppendCallback(
				delegate() {
					MusicHandler.currentHandler.PlayAudio(hatSound, 1f, 1f, 0.75f, true, false, false, false, 0.1f);
				} );
		}
	}

	public void SingMe(OnComplete _onComplete, int startingSequenceLength, int _maxSongSteps) {
		matchedSongs = 0;
		miniCarrotsAppear.enabled = true;
		singingAnim.enabled = true;

		// Replaces the default of 4; step n sings this many notes plus n.
		this.minSequenceLength = startingSequenceLength;

		onComplete = _onComplete;

		icon.gameObject.SetActive(false);
		// The music stays faded until RegisterInput fades it back in after the final step.
		MusicHandler.currentHandler.FadeOutMusic(0.15f);

		maxSongSteps = _maxSongSteps;

		CarrotMinigameMenu.carrotMenu.Show(colorCodes, this);

		idleAnim.enabled = false;
		singingAnim.enabled = true;
		idleEyeAnim.gameObject.SetActive(true);
		idleEyeAnim.enabled = true;
			
		StartSongStep(0);
	}

	public void LoopMiniCarrots() {
		miniCarrotsLoop.enabled = true;
	}

	void StartSongStep(int stepNum) {
		madeMistake = false;

		currentSongStep = stepNum;

		generatedSequence = new int[minSequenceLength + currentSongStep];
		answerSequence = new int[generatedSequence.Length];

		if (stepNum == 0) {
			// The first step starts after 0.8 s. Later steps wait 1.8 s, which leaves a pause
			// after the player's last press.
			lastNoteTime = NOTE_INTERVAL;
		} else {
			lastNoteTime = 1.8f;
		}

		for (int i = 0; i < generatedSequence.Length; i ++) {
			if (stepNum == maxSongSteps && i == generatedSequence.Length-1) {
				generatedSequence[i] = 0;
			} else {
				// Note values range from 0 to carrotVoice.Length-1.
				generatedSequence[i] = Random.Range(0, carrotVoice.Length);
			}
		}

		// Setting SINGING hands control to ProcessSinging on the next Update.
		currentStatus = STATUS.SINGING;
		lastNoteIndex = 0;
	}

	public void CancelInput() {
	}

	public void CarrotAppeared() {
		idleAnim.enabled = true;
		icon.gameObject.SetActive(true);
		icon.FadeIn();
	}

	public void StartSingingEyeAnim() {
		if (currentStatus == STATUS.SINGING) {
			eyeAnim.gameObject.SetActive(true);
			eyeAnim.enabled = true;
			idleEyeAnim.enabled = false;
		} else if (currentStatus == STATUS.WAITING_PLAYER_INPUT) {
			eyeAnim.enabled = false;
			idleEyeAnim.enabled = true;
		}
	}

	public void StartBlunderAnim() {
		idleEyeAnim.enabled = false;
		eyeAnim.enabled = false;
		mistakeEyeAnim.enabled = true;
	}

	public void AddRewards() {
		string factionKey = "ixnenex_carrot";
		GameSession gameSession = Profile.getInstance().activeSession;
		// The reputation gain is matchedSongs times 5; for example, 2 clean steps give 10.
		FactionRelationship.Faction.ReputationIncreaseResult rep_result = gameSession.currentMap.factions.availableFactions[factionKey].IncreaseReputation(matchedSongs * REWARD_PER_SONG);
		FactionRelationship.Faction fr = gameSession.currentMap.factions.availableFactions[factionKey];
		// The panel appears only when reputation actually went up.
		if (rep_result.amount > 0)
			FactionPanel.activeFactionPanel.Show(
					string.Format(TranslationHandler.Translate("reputation_rank"),
						fr.factionName,
						TranslationHandler.Translate(rep_result.repLevel.relationshipLevelNameKey)),
					3f, rep_result);

		if (matchedSongs > 0) {
			Sequence apple_sequence = DOTween.Sequence();
			// One reward per matched step, spaced 0.25 s apart.
			for (int i = 0; i < matchedSongs; i ++) {
				apple_sequence.AppendInterval(.25f);
				apple_sequence.AppendCallback( delegate {
					FeedingApple apple = IxnenexPoolManager.Create(rewardPrefab, transform.position, Quaternion.identity).GetComponent<FeedingApple>();
					apple.Init(LocalMapScene.instance.dockingShip.transform.position, 0.9f);
					apple.rewardClip = MusicHolder.instance.gainSound;
					// relationshipLevel is read when each callback runs, after the increase above,
					// so a rank-up already changes the reward row.
					string resourceKey = POSSIBLE_REWARDS[fr.relationshipLevel][(Random.Range(0, POSSIBLE_REWARDS[fr.relationshipLevel].Length))];
					apple.GetComponent<SpriteRenderer>().sprite = ResourceLoader.activeLoader.GetResource(resourceKey).icon;
					// Each callback adds one unit of the chosen resource to the player's main ship
					// container.
					gameSession.getPlayerShip().mainShipContainer.Add(resourceKey, 1, ResourceLoader.GetMaxStackSize(resourceKey));
				});
			}
		}
	}

	public void StartBowIdle() {
		afterBowIdleAnim.enabled = true;
	}

	public void StartIdleAnim() {
	}
}
