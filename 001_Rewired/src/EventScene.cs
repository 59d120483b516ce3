/*
 * Runs an octopus encounter scene. Awake spawns the docking ship that matches the player's ship
 * type, sets up the parallax backgrounds for the zone of the player's tile and makes the octopus
 * appear. Once docking completes, ShipDocked waits 1.5 seconds and starts the octopus dialog,
 * which differs depending on whether the session already has the "OE" flag. The battle then
 * branches into a reward path, where gold is gained and the octopus leaves, or a penalty path,
 * where a tenth of the gold is lost. Both paths end with a black fade that loads NavigationScene.
 * Start separately connects the music to the profile settings and plays the soundtrack.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class EventScene : MonoBehaviour {
    /// <summary>
    /// An entry matching the player's ship type must exist, because Awake calls Init on dockingShip
    /// right after the search loop without a null check.
    /// </summary>
    public EventScene.DockingShipSelector[] possibleDockingShips;
    /// <summary>
    /// Indexed by layer position. In the yellow and light-blue branches only indices listed in
    /// NON_CLOUD_LAYERS are initialised, and the index also picks the tint.
    /// </summary>
    public ParallaxBackground[] backgrounds;
    /// <summary>
    /// Used only on the default path of InitBackgrounds, when no giant or zone branch returned
    /// early.
    /// </summary>
    public ParallaxBackground[] cloudLayers;
    /// <summary>
    /// Parent object whose ParallaxBackground children are initialised, and tinted per zone, by the
    /// giant and coloured-zone branches of InitBackgrounds.
    /// </summary>
    public GameObject giantCloudLayers;
    /// <summary>
    /// Assigned in Awake from the pooled prefab. Later it is the source or the target of the coin
    /// effect, depending on who wins.
    /// </summary>
    [HideInInspector]
    public Docking dockingShip;

    /// <summary>
    /// One dialog is reused for every octopus message, and each Show callback chains the next step
    /// of the encounter.
    /// </summary>
    public IntroDialogMenu tutorialIntroMenu;
    public OctoBattle octoBattle;

    /// <summary>
    /// Applied by index to the children of giantCloudLayers in the red zone branch, so that object
    /// must have no more than six ParallaxBackground children.
    /// </summary>
    static readonly Color[] redZoneColors = {
        new Color32 (223, 160, 147, 255),
        new Color32 (196,122, 128, 176),
        new Color32 (196,122, 128, 255),
        new Color32 (152, 85, 111, 255),
        new Color32 (152, 85, 111, 255),
        new Color32 (152, 85, 111, 255)
    };

    /// <summary>
    /// Same per-child indexing as redZoneColors, used by the yellow zone branch.
    /// </summary>
    static readonly Color[] yellowZoneColors = {
        new Color32 (255, 255, 255, 255),
        new Color32 (251, 239, 193, 176),
        new Color32 (251, 239, 193, 255),
        new Color32 (251, 239, 193, 255),
        new Color32 (255, 229, 145, 255),
        new Color32 (255, 229, 145, 255)
    };

    /// <summary>
    /// Same per-child indexing as redZoneColors, used by the light-blue zone branch.
    /// </summary>
    static readonly Color[] lightblueZoneColors = {
        new Color32 (251, 239, 193, 255),
        new Color32 (229, 227, 191, 176),
        new Color32 (229, 227, 191, 255),
        new Color32 (207, 216, 190, 255),
        new Color32 (207, 216, 190, 255),
        new Color32 (207, 216, 190, 255)
    };

    public SpriteRenderer staticBackground;
    public Sprite giantBackground;
    public Sprite redZoneBackground;
    public Sprite yellowZoneBackground;
    public Sprite lightblueZoneBackground;

    /// <summary>
    /// Indices into backgrounds that the yellow and light-blue branches initialise. Indices 1 and
    /// 2, and any above 6, are skipped there, while the default branch initialises every layer.
    /// </summary>
    static readonly List<int> NON_CLOUD_LAYERS = new List<int> {
        0, 3, 4, 5, 6
    };

    void Awake() {
        LoadingIndicator.Hide();
        Profile.getInstance().activeSession.currentScreen = GameSession.CURRENT_SCREEN.EVENT;
        // The loop does not stop at the first hit, so if several entries share the player's ship
        // type, each one creates a pooled instance and the last one becomes dockingShip.
        for (int i = 0; i < possibleDockingShips.Length; i++) {
            if (possibleDockingShips[i].dockingShipType == Profile.getInstance().activeSession.getPlayerShip().shipType) {
                dockingShip = IxnenexPoolManager.Create(possibleDockingShips[i].dockingShipPrefab, new Vector3(-315, possibleDockingShips[i].dockingShipPrefab.transform.position.y, 5), Quaternion.identity).GetComponent<Docking>();
            }
        }
        // A bare object that only marks the docking endpoint at (-75, 0, -5). It is passed to Init
        // together with ShipDocked as the completion callback.
        GameObject bezierEndpoint = new GameObject();
        bezierEndpoint.transform.position = new Vector3(-75, 0, -5);
        dockingShip.Init(Profile.getInstance().activeSession.getPlayerShip(), bezierEndpoint, 0, ShipDocked, false);

        // The type is fixed to Apples here, so the giant branch of InitBackgrounds is never taken
        // from Awake and the zone of the player's tile decides the look.
        InitBackgrounds(IslandMapStruct.IslandType.Apples);


        // The octopus appears during Awake, while the dialog only starts later through the delayed
        // ShipDocked timer.
        PreliminaryEventPrep();
    }

    private void ShipDocked() {
        // A DOTween sequence that holds only an interval acts as a 1.5 second timer, and
        // StartEvent runs when it completes.
        DOTween.Sequence().AppendInterval(1.5f).OnComplete(StartEvent);

    }

    private void PreliminaryEventPrep() {
        octoBattle.octopus.Appear();
    }

    private void StartEvent() {
        StartOctopus();
    }

    private void StartOctopus() {
        // "OE" is set on the first encounter. With the flag, one intro line leads straight to the
        // battle. Without it, the flag is added and two first-meeting lines are shown in a row.
        if (Profile.getInstance().activeSession.hasFlag("OE")) {

            this.tutorialIntroMenu.Show(
                "octo_normal",
                TranslationHandler.Translate("octopus_header"),
                TranslationHandler.Translate("octopus_intro_next"),
                             TranslationHandler.Translate("bring_it_on"), delegate {
                                 this.StartOctoBattle();
                             });
        } else {
            // The flag is added before any dialog is shown, so it stays set even if the player
            // never finishes the first-meeting lines.
            Profile.getInstance().activeSession.flagList.Add("OE");

            this.tutorialIntroMenu.Show(
                "octo_normal",
                TranslationHandler.Translate("octopus_header"),
                TranslationHandler.Translate("octopus_intro_firstmeet"),
                TranslationHandler.Translate("do_i_know_you"), delegate {
                    // The second dialog opens from the first one's callback, so both lines appear
                    // in order before the battle starts.
                    this.tutorialIntroMenu.Show(
                "octo_normal",
                TranslationHandler.Translate("octopus_header"),
                TranslationHandler.Translate("octopus_intro_firstmeet_2"),
                TranslationHandler.Translate("bring_it_on"), delegate {
                        this.StartOctoBattle();
                    });
                });
        }
    }

    /// <summary>
    /// After a one-second timer, the battle is shown with two callbacks. The first runs the octopus
    /// defeat path with DefeatStart and a reward. The second runs the path where the octopus takes
    /// gold.
    /// </summary>
    private void StartOctoBattle() {
        DOTween.Sequence().AppendInterval(1).OnComplete(delegate {
            octoBattle.Show(delegate {
                octoBattle.octopus.DefeatStart();
                tutorialIntroMenu.Show(
                    "octo_defeated",
                    TranslationHandler.Translate("octopus_header"),
                    TranslationHandler.Translate("octo_lost"),
                    TranslationHandler.Translate("button_i_win"), delegate {
                        // increase gold by quite a bit
                        Profile.getInstance().activeSession.resources.ChangeMoneyBy(500);
                        // Coins fly from the octopus to the ship, the reverse direction of the
                        // losing path.
                        EffectDirector.activeDirector.FlyUpCoins(octoBattle.octopus.gameObject, dockingShip.gameObject, 10, 2f);
                        // swim off
                        this.octoBattle.octopus.FinalizeDefeat(0.75f, delegate {
                            // The UnityEvent is the completion hook handed to the fader, so
                            // NavigationScene loads only when the fader invokes it.
                            UnityEvent unityEvent = new UnityEvent();
                            unityEvent.AddListener(delegate {
                                SceneManager.LoadScene("NavigationScene");
                            });
                            MusicHandler.currentHandler.FadeOutMusic(0.5f);
                            AmbientPlayer.instance.FadeOutSounds();
                            SingletonTemplate<Fader>.instance.SetColor(Color.black);
                            // The fade targets whatever object GameObject.Find returns for the
                            // name "Canvas", so the scene needs such an object with a
                            // RectTransform.
                            SingletonTemplate<Fader>.instance.Fade(GameObject.Find("Canvas").transform as RectTransform, 0, 1, 0.75f, true, unityEvent);
                        });
                    });
            }, delegate {
                // Octopus-wins path: after this dialog the player loses a tenth of current gold,
                // so 1000 gold becomes 900, and coins fly from the ship to the octopus.
                this.tutorialIntroMenu.Show(
                    "octo_normal",
                    TranslationHandler.Translate("octopus_header"),
                    TranslationHandler.Translate("octo_won"),
                    TranslationHandler.Translate("button_oh_no"), delegate {
                        // decrease gold by a lot
                        Profile.getInstance().activeSession.resources.ChangeMoneyBy(-Profile.getInstance().activeSession.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD) / 10);
                        EffectDirector.activeDirector.FlyUpCoins(dockingShip.gameObject, octoBattle.octopus.gameObject, 10, 2f);
                        this.octoBattle.octopus.Dab();
                        // Dab starts immediately and FinalizeDab follows 1.2 seconds later on its
                        // own timer, so it runs while the fade below is already under way.
                        DOTween.Sequence().AppendInterval(1.2f).OnComplete(() => { octoBattle.octopus.FinalizeDab(); });
                        // begin our fade, and wait until the end of it. Once it's done, load the main map

                        UnityEvent unityEvent = new UnityEvent();
                        // Unlike the defeat path, this fade starts without waiting for an octopus
                        // animation callback and leaves the music and ambient sounds untouched.
                        unityEvent.AddListener(delegate
                        {
                            SceneManager.LoadScene("NavigationScene");
                        });

                        SingletonTemplate<Fader>.instance.SetColor(Color.black);
                        SingletonTemplate<Fader>.instance.Fade(GameObject.Find("Canvas").transform as RectTransform, 0, 1, 2.5f, true, unityEvent);
                    });
            });
        });
    }

    // Use this for initialization
    void Start() {
        Profile profile = Profile.getInstance();
        // Start runs after this object's Awake, so the handler is connected to the profile
        // settings only after the scene setup and just before the soundtrack starts.
        MusicHandler.currentHandler.Connect(profile.settings);

        Debug.Log("is music playing?" + MusicHandler.currentHandler.musicSource.isPlaying);
        PlayProperSoundtrack();
    }

    private void PlayProperSoundtrack() {
        // The giant soundtrack plays whatever the zone or island type is.
        MusicHandler.currentHandler.PlayMusic(MusicHolder.instance.giantSoundtrack, 1f, true, 0.5f);
    }

    // Update is called once per frame
    void Update() {
    }

    /// <summary>
    /// The sprite, camera colour and layer setup are picked from the island type first, then from
    /// the zone of the player's tile. Each branch returns, so red, yellow and light-blue are tested
    /// in that order and only the first match applies. With no match, backgrounds and cloudLayers
    /// are set up untinted.
    /// </summary>
    private void InitBackgrounds(IslandMapStruct.IslandType backgroundType) {
        int extraDistance = 5;
        // All layers span from one screen width left of zero to 250 past the screen width. For
        // example, a 1920 px wide screen gives x from -1920 to 2170.
        float beginningX = -Screen.width;
        if (backgroundType == IslandMapStruct.IslandType.Giants || backgroundType == IslandMapStruct.IslandType.GiantHands) {
            this.staticBackground.sprite = giantBackground;
            Camera.main.backgroundColor = new Color32(47, 55, 82, 255);}

        // Viewport x = -1 lies one viewport width left of the view. Only the y is used below, and
        // viewport y = 0 gives the bottom edge of the view in world units.
        Vector2 bottomLeftScreen = Camera.main.ViewportToWorldPoint(new Vector3(-1f, 0));

        // Giant islands take only the untinted giant clouds and skip the zone checks, so neither
        // backgrounds nor cloudLayers are initialised in this case.
        if (backgroundType == IslandMapStruct.IslandType.Giants || backgroundType == IslandMapStruct.IslandType.GiantHands) {
            this.giantCloudLayers.transform.position = new Vector3(this.giantCloudLayers.transform.position.x, bottomLeftScreen.y, this.giantCloudLayers.transform.position.z);
            this.giantCloudLayers.gameObject.SetActive(true);
            this.giantCloudLayers.transform.position = new Vector3(this.giantCloudLayers.transform.position.x, bottomLeftScreen.y, this.giantCloudLayers.transform.position.z);
            ParallaxBackground[] pb = this.giantCloudLayers.GetComponentsInChildren<ParallaxBackground>();
            foreach (ParallaxBackground chonk in pb)
            {
                chonk.Init(new Vector2(beginningX, bottomLeftScreen.y + extraDistance), new Vector2(250 + Screen.width, bottomLeftScreen.y+extraDistance), false, Color.white, 0);
            }
            return;
        }
        // The zone comes from the map tile under the player's ship on the session's current map.
        int zoneId = Profile.getInstance().activeSession.currentMap.GetTileIdByMapCoords(Profile.getInstance().activeSession.getPlayerShip().mapPosition);
        if (GameMap.TileIsRedZone(zoneId))
        {
            this.staticBackground.sprite = redZoneBackground;
            Camera.main.backgroundColor = new Color32(72, 153, 172, 255);
            this.giantCloudLayers.transform.position = new Vector3(this.giantCloudLayers.transform.position.x, bottomLeftScreen.y, this.giantCloudLayers.transform.position.z);
            this.giantCloudLayers.gameObject.SetActive(true);
            this.giantCloudLayers.transform.position = new Vector3(this.giantCloudLayers.transform.position.x, bottomLeftScreen.y, this.giantCloudLayers.transform.position.z);
            ParallaxBackground[] pb = this.giantCloudLayers.GetComponentsInChildren<ParallaxBackground>();
            for(int i = 0; i < pb.Length; i++)
            {
                // The tint flag argument is true here, while the giant branch passes false, and
                // each child i takes redZoneColors[i] as its colour.
                pb[i].Init(new Vector2(beginningX, bottomLeftScreen.y + extraDistance), new Vector2(250 + Screen.width, bottomLeftScreen.y + extraDistance), true, redZoneColors[i], 0);
            }
            return;
        }
        if (GameMap.TileIsYellowZone(zoneId)) {
            this.staticBackground.sprite = yellowZoneBackground;
            Camera.main.backgroundColor = new Color32(223, 160, 147, 255);
            for (int i = 0; i < this.backgrounds.Length; i++) {
                if (NON_CLOUD_LAYERS.Contains(i)) {
                    Color layerColor = Color.white;
                    // Of the indices that pass the filter, 0 stays white, 3 gets the first tint
                    // and 4 to 6 get the second. The test i > 0 && i < 4 only ever matches 3,
                    // because 1 and 2 are filtered out.
                    if (i > 0 && i < 4) {
                        layerColor = new Color32(205, 134, 136, 255);
                    } else if (i > 3) {
                        layerColor = new Color32(216, 149, 142, 255);
                    }
                    // extraDistance / 2 is integer division, so with extraDistance = 5 the end y
                    // is 2, not 2.5.
                    this.backgrounds[i].Init(new Vector2(beginningX, Camera.main.orthographicSize + extraDistance), new Vector2(250 + Screen.width, extraDistance / 2), true, layerColor, 60f);
                }
            }
            this.giantCloudLayers.transform.position = new Vector3(this.giantCloudLayers.transform.position.x, bottomLeftScreen.y, this.giantCloudLayers.transform.position.z);
            this.giantCloudLayers.gameObject.SetActive(true);
            this.giantCloudLayers.transform.position = new Vector3(this.giantCloudLayers.transform.position.x, bottomLeftScreen.y, this.giantCloudLayers.transform.position.z);
            ParallaxBackground[] pb = this.giantCloudLayers.GetComponentsInChildren<ParallaxBackground>();
            for (int i = 0; i < pb.Length; i++) {
                pb[i].Init(new Vector2(beginningX, bottomLeftScreen.y + extraDistance), new Vector2(250 + Screen.width, bottomLeftScreen.y + extraDistance), true, yellowZoneColors[i], 0);
            }
            return;
        }
        // Follows the same steps as the yellow branch, with its own sprite, camera colour and
        // layer tints, and 100 instead of 60 as the last Init argument.
        if (GameMap.TileIsLightblueZone(zoneId)) {
            this.staticBackground.sprite = lightblueZoneBackground;
            Camera.main.backgroundColor = new Color32(128, 158, 162, 255);
            for (int i = 0; i < this.backgrounds.Length; i++) {
                if (NON_CLOUD_LAYERS.Contains(i)) {
                    Color layerColor = Color.white;
                    if (i > 0 && i < 4) {
                        layerColor = new Color32(106, 136, 148, 255);
                    } else if (i > 3) {
                        layerColor = new Color32(118, 148, 155, 255);
                    }
                    this.backgrounds[i].Init(new Vector2(beginningX, Camera.main.orthographicSize + extraDistance), new Vector2(250 + Screen.width, extraDistance / 2), true, layerColor, 100f);
                }
            }
            this.giantCloudLayers.transform.position = new Vector3(this.giantCloudLayers.transform.position.x, bottomLeftScreen.y, this.giantCloudLayers.transform.position.z);
            this.giantCloudLayers.gameObject.SetActive(true);
            this.giantCloudLayers.transform.position = new Vector3(this.giantCloudLayers.transform.position.x, bottomLeftScreen.y, this.giantCloudLayers.transform.position.z);
            ParallaxBackground[] pb = this.giantCloudLayers.GetComponentsInChildren<ParallaxBackground>();
            for (int i = 0; i < pb.Length; i++) {
                pb[i].Init(new Vector2(beginningX, bottomLeftScreen.y + extraDistance), new Vector2(250 + Screen.width, bottomLeftScreen.y + extraDistance), true, lightblueZoneColors[i], 0);
            }
            return;
        }
        // Default for tiles outside the three zones: every background layer is initialised
        // untinted, including indices 1 and 2.
        for (int i = 0; i < this.backgrounds.Length; i++) {
            this.backgrounds[i].Init(new Vector2(beginningX, Camera.main.orthographicSize + extraDistance), new Vector2(250 + Screen.width, extraDistance / 2), false, Color.white, 0);
        }
        for (int i = 0; i < this.cloudLayers.Length; i++) {
            // Each cloud layer is first moved to the bottom edge of the view and then initialised
            // along that same line.
            this.cloudLayers[i].transform.position = new Vector3(this.cloudLayers[i].transform.position.x, bottomLeftScreen.y, this.cloudLayers[i].transform.position.z);
            this.cloudLayers[i].Init(new Vector2(beginningX, bottomLeftScreen.y + extraDistance), new Vector2(250 + Screen.width, bottomLeftScreen.y + extraDistance), false, Color.white, 0);
        }
    }

    /// <summary>
    /// Serializable so that each ship type and prefab pair can be edited in the Inspector as an
    /// entry of possibleDockingShips.
    /// </summary>
    [System.Serializable]
    public struct DockingShipSelector {
        public GameObject dockingShipPrefab;
        public ShipData.SHIP_TYPE dockingShipType;
    }
}
