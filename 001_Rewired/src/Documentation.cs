/*
 * Several UI components share this file: a prompt that resolves a ship purchase, a type-based
 * panel lookup, a skill upgrade button, a sheet of note images, a note-input minigame and a
 * victory screen. The purchase prompt either sells the old ship for money or sends one ship to a
 * shipping office, and moves addon slots onto the new player ship. SpellPlaying drives SoundSheet:
 * it calls Init to lay out pooled note images in rows, then ActivateNoteChoice after each input to
 * move the cursor and highlight. When the player has entered the whole sequence, SpellPlaying
 * stops reading input, replays the tune on a timer from Update and then calls back. SoundSheet can
 * also show an encrypted sheet and later reveal it note by note before sliding away.
 */
using Rewired;
using System;
using System.Linq;
using DG.Tweening;
/// <summary>
/// Show must run before SellOldShip, CaravanNewShip or CaravanOldShip, because those read the
/// ships, price, office and callback that Show stores.
/// </summary>
public class ShipPurchasedMenu : SingletonPanel
{
	/// <summary>
	/// Invoked after the player's ship has been swapped, by SellOldShip and CaravanOldShip but not
	/// by CaravanNewShip, which leaves the player ship unchanged.
	/// </summary>
	public delegate void OnShipReplacement();
	public UnityEngine.Transform menuContainer;
	public GamepadMultiRowMenu menu;
	private ShipData oldShip;
	private ShipData newShip;
	private ShipPurchasedMenu.OnShipReplacement onShipReplacement;
	/// <summary>
	/// Amount credited by SellOldShip and shown on the sell label.
	/// </summary>
	private int oldShipPrice;
	private ShippingOfficeTileStruct shippingOffice;
	public TMPro.TextMeshProUGUI sellOldShipLabel;
	public TMPro.TextMeshProUGUI sendOffNewLabel;
	public TMPro.TextMeshProUGUI sendOffOldLabel;

	/// <summary>
	/// Stores the purchase context, fills the three option labels and opens the menu with an
	/// overlay, sliding in from 1500 units below.
	/// </summary>
	public void Show(ShipData _oldShip, ShipData _newShip, int oldShipCost, ShippingOfficeTileStruct _shippingOffice, ShipPurchasedMenu.OnShipReplacement _onShipReplacementCallback)
	{
		gameObject.SetActive(true);
		oldShipPrice = oldShipCost;
		oldShip = _oldShip;
		newShip = _newShip;
		onShipReplacement = _onShipReplacementCallback;
		shippingOffice = _shippingOffice;
		GameSession session = Profile.getInstance().activeSession;
		sellOldShipLabel.text = string.Format(TranslationHandler.Translate("sell_old_ship"), oldShipPrice);
		// Sending the new ship away means keeping the old one, so this label uses the keep-old
		// text; both send-off labels insert the name of the island found through the office's
		// islandId.
		sendOffNewLabel.text = string.Format(TranslationHandler.Translate("keep_old_ship"), session.currentMap.islands[shippingOffice.islandId].name);
		sendOffOldLabel.text = string.Format(TranslationHandler.Translate("keep_new_ship"), session.currentMap.islands[shippingOffice.islandId].name);
		MenuManager.OpenWithOverlay(gameObject, menuContainer.gameObject, menu, new UnityEngine.Vector2(0f, -1500f), null);
	}

	public void SellOldShip()
	{
		GameSession session = Profile.getInstance().activeSession;
		// The old ship's price is credited before the new ship replaces it.
		session.resources.ChangeMoneyBy(oldShipPrice);
		session.SetPlayerShip(newShip, true);
		// Copies addons only up to the shorter slot count. For example, with 4 old slots and 3 new
		// slots, slots 0 to 2 are copied and the fourth addon is not carried over.
		for (int i = 0; i < UnityEngine.Mathf.Min(oldShip.addonSlots.Length, session.getPlayerShip().addonSlots.Length); i++)
		{
			session.getPlayerShip().addonSlots[i] = new ShipData.ShipAddonSlot(oldShip.addonSlots[i].addon, oldShip.addonSlots[i].durability);
		}
		if (onShipReplacement != null)
		{
			onShipReplacement();
		}
		Close();
	}

	/// <summary>
	/// The player keeps the current ship and the purchase is parked at the shipping office, so no
	/// replacement callback is needed.
	/// </summary>
	public void CaravanNewShip()
	{
		shippingOffice.AddShip(newShip);
		Close();
	}

	/// <summary>
	/// Makes the new ship the player's ship, moves the addons across and stores the old ship at the
	/// shipping office.
	/// </summary>
	public void CaravanOldShip()
	{
		GameSession session = Profile.getInstance().activeSession;
		session.SetPlayerShip(newShip, true);
		for (int i = 0; i < UnityEngine.Mathf.Min(oldShip.addonSlots.Length, session.getPlayerShip().addonSlots.Length); i++)
		{
			session.getPlayerShip().addonSlots[i] = new ShipData.ShipAddonSlot(oldShip.addonSlots[i].addon, oldShip.addonSlots[i].durability);
			// Each copied slot is emptied on the old ship, so an addon ends up on one ship only.
			// Slots beyond the shorter length keep their addons on the old ship.
			oldShip.addonSlots[i].addon = ShipData.SHIP_ADDON.NONE;
			oldShip.addonSlots[i].durability = 0f;
		}
		shippingOffice.AddShip(oldShip);
		if (onShipReplacement != null)
		{
			onShipReplacement();
		}
		Close();
	}

	/// <summary>
	/// Plays the confirm sound and slides the menu back out with the same offset Show used, over
	/// 0.33 seconds.
	/// </summary>
	private void Close()
	{
		MusicHolder.instance.PlayButtonConfirm();
		MenuManager.CloseWithOverlay(gameObject, menuContainer.gameObject, menu, new UnityEngine.Vector2(0f, -1500f), null, 0.33f, true, true);
	}
}
/// <summary>
/// Empty base type that lets SingletonPanelManager find panels by their subclass.
/// </summary>
public class SingletonPanel : UnityEngine.MonoBehaviour
{
}
public class SingletonPanelManager : SingletonTemplate<SingletonPanelManager>
{
	public SingletonPanel[] singletonPanelList;

	/// <summary>
	/// Scans the list in order and returns the first panel of type T or a subclass of it, or null
	/// when none matches.
	/// </summary>
	public T GetPanel<T>() where T : SingletonPanel
	{
		for (int i = 0; i < singletonPanelList.Length; i++)
		{
			if (singletonPanelList[i] is T)
			{
				return singletonPanelList[i] as T;
			}
		}
		return null;
	}
}
/// <summary>
/// A button for one captain skill. It shows the skill's level and levels it up when the captain has
/// spare points and Init has allowed leveling.
/// </summary>
public class SkillUpgradeButton : UnityEngine.MonoBehaviour
{
	public string skill_id;
	public UnlockableSkill actualSkill;
	public TMPro.TextMeshProUGUI levelIndicator;
	private bool canLevelUp;

	public void Awake()
	{
		// The skill is looked up by skill_id once, on wake. If the lookup yields null, OnPress and
		// OnSelect do nothing and Refresh shows "N/A".
		actualSkill = Profile.getInstance().activeSession.captain.gameSkills.getSkill(skill_id);
		Refresh();
	}

	/// <summary>
	/// Sets a permission separate from spare points. OnPress refuses with its own toast when this
	/// is false.
	/// </summary>
	public void Init(bool _canLevelUp)
	{
		canLevelUp = _canLevelUp;
		UnityEngine.Debug.Log("Can level up?" + canLevelUp.ToString());
	}

	/// <summary>
	/// Checks run in order: a missing skill is ignored silently, no spare points gives one toast, a
	/// disallowed level-up gives another, and a skill at its limit does nothing.
	/// </summary>
	public void OnPress()
	{
		if (actualSkill != null)
		{
			if (Profile.getInstance().activeSession.captain.HasSparePoints())
			{
				UnityEngine.Debug.Log("Can level up on press?" + canLevelUp.ToString());
				if (canLevelUp)
				{
					if (actualSkill.CanLevelUp())
					{
						MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.successSound, 1f, 1f, 1f, true, false, false, false, 0.1f);
						ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("you_feel_stronger"), false, false);
						actualSkill.LevelUp();
						// The message is built with the key SKILL_LEARNED but sent on the
						// EXP_GAINED channel.
						ObserverEngine.ObserverMessage message = new ObserverEngine.ObserverMessage("SKILL_LEARNED");
						SingletonTemplate<ObserverEngine>.instance.SendGameMessage("EXP_GAINED", message);
						Refresh();
					}
				}
				else
				{
					ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("seek_knowledge_of_giants"), false, false);
				}
			}
			else
			{
				ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("get_more_experience"), false, false);
			}
		}
	}

	public void Refresh()
	{
		if (actualSkill != null)
		{
			// Displays level over max_level, for example "2/5".
			levelIndicator.text = actualSkill.level + "/" + actualSkill.max_level;
			return;
		}
		levelIndicator.text = "N/A";
	}

	public void OnSelect()
	{
		if (actualSkill != null)
		{
			// The hint is placed at the parent's position inside the grandparent rect. Its
			// description text depends on canLevelUp.
			EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.errorHintPrefab, transform.parent.parent as UnityEngine.RectTransform, transform.parent.position, actualSkill.GetTranslatedName(), actualSkill.GetTranslatedDescription(canLevelUp), true, new UnityEngine.Vector2(0f, 0.5f), transform.parent.parent.parent as UnityEngine.RectTransform, new UnityEngine.Vector2(0.5f, 0f), false);
		}
	}
}
/// <summary>
/// Lays out pooled note images on a sheet sprite, highlights the current note and animates the
/// sheet in, out and through an encrypted-to-revealed transition.
/// </summary>
public class SoundSheet : UnityEngine.MonoBehaviour
{
	public UnityEngine.UI.Image sheetImage;
	public UnityEngine.Sprite[] noteOutlines;
	public UnityEngine.Sprite[] noteVariations;
	public UnityEngine.GameObject noteImagePrefab;
	public UnityEngine.Sprite[] encryptionVariations;
	public UnityEngine.GameObject encryptedImagePrefab;
	public TMPro.TextMeshProUGUI header;
	public UnityEngine.Vector2 DEFAULT_NOTE_POSITIONS = new UnityEngine.Vector2(95f, -150f);
	private UnityEngine.Color[] colors;
	private int[] notes;
	/// <summary>
	/// Overwritten by every Init call.
	/// </summary>
	public int NOTES_PER_LINE = 8;
	public const int DEFAULT_NOTES_PER_LINE = 8;
	/// <summary>
	/// Pooled note objects in sequence order, so index i is note i. They are returned to the pool
	/// in Init and in Hide.
	/// </summary>
	private System.Collections.Generic.List<UnityEngine.GameObject> createdNotes = new System.Collections.Generic.List<UnityEngine.GameObject>();
	private bool encrypted;
	private UnityEngine.GameObject activeSelectedNote;
	public UnityEngine.GameObject noteCursor;
	public GamepadMultiRowMenu fakeMenu;

	/// <summary>
	/// An index at or past the note count hides the cursor (for example, after the last note) and
	/// leaves the previous highlight as it is. Otherwise the old note shrinks back to scale 1 and
	/// the new one grows to 1.5 over 0.1 seconds.
	/// </summary>
	public void ActivateNoteChoice(int noteIdx)
	{
		if (noteCursor != null)
		{
			if (noteIdx >= createdNotes.Count)
			{
				noteCursor.gameObject.SetActive(false);
			}
			else
			{
				noteCursor.gameObject.SetActive(true);
				noteCursor.transform.DOMove(createdNotes[noteIdx].transform.position, 0.1f, false);
			}
		}
		if (createdNotes.Count > noteIdx)
		{
			if (activeSelectedNote != null)
			{
				activeSelectedNote.transform.DOScale(1f, 0.1f);
			}
			activeSelectedNote = createdNotes[noteIdx];
			activeSelectedNote.transform.DOScale(1.5f, 0.1f);
		}
	}

	/// <summary>
	/// Convenience overload that slides the sheet to anchored position zero with the overlay shown.
	/// </summary>
	public void Init(UnityEngine.Color[] _colors, int[] _notes, bool _encrypted, UnityEngine.Sprite sheetSprite, UnityEngine.Vector2 startPivot, float extraYGap, int notesPerLine, string _header)
	{
		Init(_colors, _notes, _encrypted, sheetSprite, startPivot, extraYGap, notesPerLine, _header, UnityEngine.Vector2.zero, true);
	}

	public void Init(UnityEngine.Color[] _colors, int[] _notes, bool _encrypted, UnityEngine.Sprite sheetSprite, UnityEngine.Vector2 startPivot, float extraYGap, int notesPerLine, string _header, UnityEngine.Vector2 anchodPos, bool hasOverlay)
	{
		NOTES_PER_LINE = notesPerLine;
		colors = _colors;
		notes = _notes;
		encrypted = _encrypted;
		sheetImage.sprite = sheetSprite;
		// The sheet is drawn at twice the sprite's pixel size, and note sizes below are doubled to
		// match.
		sheetImage.rectTransform.sizeDelta = new UnityEngine.Vector2(sheetSprite.rect.width * 2f, sheetSprite.rect.height * 2f);
		gameObject.SetActive(true);
		gameObject.GetComponent<UnityEngine.UI.Image>().enabled = hasOverlay;
		header.text = _header;
		// The header text is set but starts hidden.
		header.gameObject.SetActive(false);
		// Notes from a previous layout go back to the pool before new ones are built.
		for (int i = 0; i < createdNotes.Count; i++)
		{
			IxnenexPoolManager.Return(createdNotes[i]);
		}
		createdNotes.Clear();
		// Every value in notes indexes noteOutlines, and for plain sheets also noteVariations and
		// colors, so each must be within those arrays.
		for (int i = 0; i < notes.Length; i++)
		{
			UnityEngine.GameObject note = null;
			UnityEngine.RectTransform noteRect;
			if (encrypted)
			{
				note = IxnenexPoolManager.Create(encryptedImagePrefab, UnityEngine.Vector3.zero, UnityEngine.Quaternion.identity);
				note.transform.SetParent(sheetImage.transform);
				// Encrypted notes get a random glyph and white color, so their real value is not
				// shown until Reveal.
				int variation = UnityEngine.Random.Range(0, encryptionVariations.Length);
				note.GetComponent<UnityEngine.UI.Image>().sprite = encryptionVariations[variation];
				note.GetComponent<UnityEngine.UI.Image>().color = UnityEngine.Color.white;
			}
			else
			{
				note = IxnenexPoolManager.Create(noteImagePrefab, UnityEngine.Vector3.zero, UnityEngine.Quaternion.identity);
				note.transform.SetParent(sheetImage.transform);
				note.GetComponent<UnityEngine.UI.Image>().sprite = noteOutlines[notes[i]];
				// Index 1 is the inner image, because GetComponentsInChildren includes the
				// object's own Image at index 0.
				note.GetComponentsInChildren<UnityEngine.UI.Image>()[1].sprite = noteVariations[notes[i]];
				note.GetComponentsInChildren<UnityEngine.UI.Image>()[1].rectTransform.sizeDelta = noteVariations[notes[i]].rect.size * 2f;
				note.GetComponentsInChildren<UnityEngine.UI.Image>()[1].color = colors[notes[i]];
			}
			createdNotes.Add(note);
			noteRect = note.transform as UnityEngine.RectTransform;
			noteRect.localScale = UnityEngine.Vector3.one;
			// The outline size sets the slot size even for encrypted notes, so both kinds lay out
			// identically.
			noteRect.sizeDelta = noteOutlines[notes[i]].rect.size * 2f;
			// Example with 8 notes per line and an outline 20 wide (40 after doubling): the column
			// step is 60, so note 10 sits at column 2 (x = start + 120) and row 1 (y = start - (50
			// + extraYGap)).
			noteRect.anchoredPosition = new UnityEngine.Vector2(startPivot.x + i % NOTES_PER_LINE * (noteRect.sizeDelta.x * 1.5f), startPivot.y - (50f + extraYGap) * (i / NOTES_PER_LINE));
		}
		MusicHandler.currentHandler.PlayRandomizedAudio(MusicHolder.instance.menuSlides, 0.95f, 1.05f, 0.5f);
		// Starts 1500 units below and slides to the target position in 0.25 seconds.
		sheetImage.rectTransform.anchoredPosition = new UnityEngine.Vector2(sheetImage.rectTransform.anchoredPosition.x, -1500f);
		sheetImage.rectTransform.DOAnchorPos(anchodPos, 0.25f, false);
	}

	/// <summary>
	/// Slides the sheet down over 1.5 seconds. Only then does it close the optional placeholder
	/// menu, return the notes to the pool and deactivate itself.
	/// </summary>
	public void Hide()
	{
		MusicHandler.currentHandler.PlayRandomizedAudio(MusicHolder.instance.menuSlides, 0.95f, 1.05f, 0.5f);
		MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.appearDone, 1f, 1f, 1f, true, false, false, false, 0.1f);
		sheetImage.rectTransform.DOAnchorPosY(-1500f, 1.5f, false).OnComplete(() =>
		{
			if (fakeMenu != null)
			{
				MenuManager.AttemptClose(fakeMenu);
			}
			for (int i = 0; i < createdNotes.Count; i++)
			{
				IxnenexPoolManager.Return(createdNotes[i]);
			}
			gameObject.SetActive(false);
		});
	}

	/// <summary>
	/// After a 1.5-second pause, each note fades out, swaps to its revealed sprite and color, fades
	/// in and plays a sound. A success toast and Hide follow. For example, 8 notes take 1.5 + 8 ×
	/// 0.2 = 3.1 seconds before the toast.
	/// </summary>
	public void Reveal()
	{
		MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.lightningThunder, 0.95f, 1.05f, 0.25f, true, false, false, true, 0.1f);
		Sequence sequence = DOTween.Sequence();
		sequence.AppendInterval(1.5f);
		for (int i = 0; i < createdNotes.Count; i++)
		{
			UnityEngine.UI.Image img = createdNotes[i].GetComponent<UnityEngine.UI.Image>();
			// Copied to a local so each closure captures its own note index instead of the shared
			// loop variable.
			int noteIdx = i;
			sequence.Append(img.DOFade(0f, 0.1f))
				.AppendCallback(() =>
				{
					img.sprite = noteVariations[notes[noteIdx]];
					// The color is set with alpha 0 so the following fade-in brings the revealed
					// note up from invisible.
					img.color = new UnityEngine.Color(colors[notes[noteIdx]].r, colors[notes[noteIdx]].g, colors[notes[noteIdx]].b, 0f);
				})
				.Append(img.DOFade(1f, 0.1f))
				.AppendCallback(() =>
				{
					MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.noteRevealed, 1f, 1f, 1f, true, false, false, false, 0.1f);
				});
		}
		sequence.AppendCallback(() =>
		{
			MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.successSound, 1f, 1f, 1f, true, false, false, false, 0.1f);
			ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("scroll_info_updated"), true, false);
		});
		sequence.AppendCallback(Hide);
	}
}
/// <summary>
/// Note-input minigame. The player must press the notes of noteSequence from noteStartIdx to
/// noteEndIdx in order, after which the tune is replayed automatically and onDone fires.
/// </summary>
public class SpellPlaying : UnityEngine.MonoBehaviour, CarrotMinigameMenu.ButtonPressRegisterer
{
	/// <summary>
	/// Receives the number of notes entered divided by five each time that count reaches a multiple
	/// of five.
	/// </summary>
	public delegate void OnSpecialNotePlayed(int idx);
	/// <summary>
	/// RegisterInput acts only in READING_INPUT and Update acts only in PLAYBACK, so SUSPENDED
	/// blocks both.
	/// </summary>
	private enum Status
	{
		READING_INPUT,
		PLAYBACK,
		DONE,
		SUSPENDED
	}
	private Util.VoidCallback onDone;
	private Util.VoidCallback onCancel;
	private SpellPlaying.OnSpecialNotePlayed onGapNotePlayed;
	public UnityEngine.AudioClip[] notes;
	private int[] noteSequence;
	private int idx;
	public UnityEngine.Color[] colorCodes;
	public UnityEngine.GameObject notePrefab;
	public SoundSheet sheet;
	public UnityEngine.AudioClip wrongNote;
	/// <summary>
	/// With noteEndIdx, an inclusive range of sequence indices to play.
	/// </summary>
	private int noteStartIdx;
	private int noteEndIdx;
	private SpellPlaying.Status status;
	private float lastNotePlayed;
	private const float LAST_NOTE_PLAYED_INTERVAL = 0.31f;
	/// <summary>
	/// Countdown in seconds until PlayTune plays the next playback note.
	/// </summary>
	private float lastNote;

	/// <summary>
	/// An override of -1 selects the default bound. For example, a 12-note sequence with -1 and -1
	/// plays indices 0 to 11.
	/// </summary>
	public void StartPlaying(int[] _noteSequence, UnityEngine.Sprite sheetSprite, Util.VoidCallback _onDone, Util.VoidCallback _onCancel, UnityEngine.Vector2 noteStartPos, float noteYGap, int overrideStartNote, int overrideEndNote, int notesPerLine, string _header, SpellPlaying.OnSpecialNotePlayed _onGapNotePlayed = null)
	{
		noteSequence = _noteSequence;
		onDone = _onDone;
		onCancel = _onCancel;
		onGapNotePlayed = _onGapNotePlayed;
		MusicHandler.currentHandler.FadeOutMusic(0.25f);
		AmbientPlayer.instance.FadeOutSounds(false);
		if (overrideStartNote == -1)
		{
			noteStartIdx = 0;
		}
		else
		{
			noteStartIdx = overrideStartNote;
		}
		if (overrideEndNote == -1)
		{
			noteEndIdx = _noteSequence.Length - 1;
		}
		else
		{
			noteEndIdx = overrideEndNote;
		}
		idx = noteStartIdx;
		sheet.Init(colorCodes, noteSequence, false, sheetSprite, noteStartPos, noteYGap, notesPerLine, _header);
		CarrotMinigameMenu.carrotMenu.Show(colorCodes, this);
		CarrotMinigameMenu.carrotMenu.EnableInput();
		status = SpellPlaying.Status.READING_INPUT;
		sheet.ActivateNoteChoice(idx);
	}

	public void RegisterInput(int num)
	{
		if (status == SpellPlaying.Status.READING_INPUT)
		{
			// A flying note is spawned beside the choice menu for every press, right or wrong.
			UnityEngine.GameObject flyingNote = IxnenexPoolManager.Create(notePrefab, UnityEngine.Camera.main.ScreenToWorldPoint(CarrotMinigameMenu.carrotMenu.choiceMenu.transform.position + new UnityEngine.Vector3(263f, 0f)) + new UnityEngine.Vector3(40f, 0f), UnityEngine.Quaternion.identity);
			flyingNote.GetComponent<FlyingNote>().Init(colorCodes[num], num);
			flyingNote.transform.position = new UnityEngine.Vector3(flyingNote.transform.position.x, flyingNote.transform.position.y, 0f);
			// A wrong note sends the player back to noteStartIdx, so the whole run must be
			// repeated.
			if (noteSequence[idx] != num)
			{
				idx = noteStartIdx;
				MusicHandler.currentHandler.PlayAudio(wrongNote, 1f, 1f, 1f, true, false, false, false, 0.1f);
			}
			else
			{
				// The note's channel is stopped 0.62 seconds later, so held notes do not ring on.
				int channel = MusicHandler.currentHandler.PlayAudio(notes[num], 1f, 1f, 1f, false, false, true, true, 0.35f);
				DOTween.Sequence().AppendInterval(0.62f).AppendCallback(() =>
				{
					MusicHandler.currentHandler.StopChannel(channel, 0.1f);
				});
				idx++;
				// Uses the absolute index. For example, idx going from 9 to 10 calls back with 2,
				// even when noteStartIdx is not 0.
				if (idx % 5 == 0 && onGapNotePlayed != null)
				{
					onGapNotePlayed(idx / 5);
				}
				if (idx > noteEndIdx)
				{
					StartPlayback();
				}
			}
			sheet.ActivateNoteChoice(idx);
		}
	}

	/// <summary>
	/// Hides the sheet and rewinds to noteStartIdx. The first note plays 0.93 seconds later through
	/// Update.
	/// </summary>
	public void StartPlayback()
	{
		sheet.gameObject.SetActive(false);
		idx = noteStartIdx;
		lastNote = 0.93f;
		status = SpellPlaying.Status.PLAYBACK;
	}

	private void Update()
	{
		if (status == SpellPlaying.Status.PLAYBACK)
		{
			PlayTune();
		}
	}

	/// <summary>
	/// Each note waits 0.31 seconds by default. The wait doubles when idx % 5 == 4 and doubles
	/// again for the last note. For example, index 4 gives 0.62, and a last note at index 9 gives
	/// 1.24.
	/// </summary>
	private void PlayTune()
	{
		lastNote -= UnityEngine.Time.deltaTime;
		if (lastNote <= 0f)
		{
			int channel = MusicHandler.currentHandler.PlayAudio(notes[noteSequence[idx]], 1f, 1f, 1f, false, false, true, true, 0.35f);
			UnityEngine.GameObject flyingNote = IxnenexPoolManager.Create(notePrefab, UnityEngine.Camera.main.ScreenToWorldPoint(CarrotMinigameMenu.carrotMenu.choiceMenu.transform.position + new UnityEngine.Vector3(263f, 0f)) + new UnityEngine.Vector3(40f, 0f), UnityEngine.Quaternion.identity);
			flyingNote.GetComponent<FlyingNote>().Init(colorCodes[noteSequence[idx]], idx);
			flyingNote.transform.position = new UnityEngine.Vector3(flyingNote.transform.position.x, flyingNote.transform.position.y, 0f);
			lastNote = LAST_NOTE_PLAYED_INTERVAL;
			if (idx % 5 == 4)
			{
				lastNote *= 2f;
			}
			if (idx == noteEndIdx)
			{
				lastNote *= 2f;
			}
			// The channel is stopped after the same delay as the next note, so each note sounds
			// until its successor starts.
			DOTween.Sequence().AppendInterval(lastNote).AppendCallback(() =>
			{
				MusicHandler.currentHandler.StopChannel(channel, 0.1f);
			});
			idx++;
			// On finishing, the input menu hides, the music fades back to the configured volume
			// over 1.5 seconds and onDone runs once, because the status leaves PLAYBACK.
			if (idx > noteEndIdx)
			{
				status = SpellPlaying.Status.DONE;
				UnityEngine.Debug.Log("DONE");
				CarrotMinigameMenu.carrotMenu.Hide();
				MusicHandler.FadeIn(MusicHandler.currentHandler.musicSource, 0f, MusicHandler.currentHandler.activeInterface.getMusicVolume(), 1.5f, true);
				if (onDone != null)
				{
					onDone();
				}
			}
		}
	}

	/// <summary>
	/// Cancellation only works while input is being read. It hides the menu before calling
	/// onCancel.
	/// </summary>
	public void CancelInput()
	{
		if (status == SpellPlaying.Status.READING_INPUT)
		{
			CarrotMinigameMenu.carrotMenu.Hide();
			onCancel();
		}
	}

	public void HoldupPlay()
	{
		status = SpellPlaying.Status.SUSPENDED;
	}

	/// <summary>
	/// Always resumes reading input, whatever state HoldupPlay suspended.
	/// </summary>
	public void ContinuePlay()
	{
		status = SpellPlaying.Status.READING_INPUT;
	}
}
/// <summary>
/// Victory screen that spawns pooled fireworks until the player returns to the main menu.
/// </summary>
public class VictoryMenu : UnityEngine.MonoBehaviour
{
	public UnityEngine.Canvas canvas;
	private bool backingToMenu;
	public UnityEngine.GameObject[] fireworkPrefabs;
	private float lastFirework;
	private const float FIREWORK_INTERVAL = 0.2f;

	/// <summary>
	/// Uses unscaled time so fireworks keep coming even when the time scale is 0. A firework spawns
	/// once the timer passes 0.2 seconds, and the spawning frame does not add time.
	/// </summary>
	private void Update()
	{
		if (!backingToMenu)
		{
			if (lastFirework > FIREWORK_INTERVAL)
			{
				lastFirework = 0f;
				UnityEngine.RectTransform firework = IxnenexPoolManager.Create(fireworkPrefabs[UnityEngine.Random.Range(0, fireworkPrefabs.Length)], UnityEngine.Vector3.zero, UnityEngine.Quaternion.identity).transform as UnityEngine.RectTransform;
				UnityEngine.RectTransform parentRect = gameObject.transform as UnityEngine.RectTransform;
				firework.SetParent(parentRect);
				firework.localScale = UnityEngine.Vector3.one * 2f;
				UnityEngine.Debug.Log("Parent rt name?" + parentRect.gameObject.name);
				UnityEngine.Debug.Log("Parent rt size?" + parentRect.sizeDelta.x);
				// Random.Range with integer bounds returns 0 or 1, so each branch is taken about
				// half the time.
				if (UnityEngine.Random.Range(0, 2) < 1)
				{
					firework.anchoredPosition = new UnityEngine.Vector2(UnityEngine.Random.Range(-parentRect.rect.x / 2f, -parentRect.rect.x / 2f), UnityEngine.Random.Range(-parentRect.rect.y, parentRect.rect.y));
					return;
				}
				firework.anchoredPosition = new UnityEngine.Vector2(UnityEngine.Random.Range(parentRect.rect.x / 2f, parentRect.rect.x), UnityEngine.Random.Range(-parentRect.rect.y, parentRect.rect.y));
				return;
			}
			lastFirework += UnityEngine.Time.unscaledDeltaTime;
		}
	}

	/// <summary>
	/// Stops new fireworks and fades to black over one second. Only after the fade does it mark the
	/// win condition as triggered, save and load the main menu scene.
	/// </summary>
	public void BackToMenu()
	{
		backingToMenu = true;
		SingletonTemplate<Fader>.instance.SetColor(UnityEngine.Color.black);
		UnityEngine.Events.UnityEvent onFaded = new UnityEngine.Events.UnityEvent();
		onFaded.AddListener(() =>
		{
			Profile.getInstance().activeSession.currentMap.gamemodeSettings.wincondition.triggered = true;
			LoadingIndicator.Show(TranslationHandler.Translate("saving"), -1f);
			Profile.getInstance().Save(true);
			UnityEngine.SceneManagement.SceneManager.LoadScene("MainMenuScene");
		});
		MusicHandler.currentHandler.FadeOutMusic(0.5f);
		AmbientPlayer.instance.FadeOutSounds(false);
		SingletonTemplate<Fader>.instance.Fade(canvas.transform as UnityEngine.RectTransform, 0f, 1f, 1f, true, onFaded);
	}
}
