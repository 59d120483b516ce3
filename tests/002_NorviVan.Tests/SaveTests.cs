/*
 * Exercises the profile file and the shared scene services. Some tests fill in settings and
 * session slots, save them and reread the file through TestScene.LoadProfile. Others write an
 * unreadable, newer or hand-built older file to check what loading keeps and which copies it sets
 * aside. The game-scene tests load a slot through SceneSwitcher, then check the scene and what
 * GameSessionLoader writes back. The last tests cover the music handler across a scene switch and
 * how sounds pick a channel.
 */
using System;
using System.IO;
using System.Linq;
using NorviVan;
using NorviVan.Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The profile file (settings and three session slots) and the game scene's session loader, and the
/// services the scenes share (music, scene switching).
/// </summary>
public class SaveTests
{
    /// <summary>
    /// Gives every part of slot 2 and the settings a non-default value, saves, rereads the file and
    /// compares field by field, so a field dropped on either the write or the read side fails here.
    /// </summary>
    [Fact]
    public void ProfileWritesSettingsAndSlotsAndReadsThemBackInTheSameOrder()
    {
        TestScene.Begin();
        var profile = TestScene.LoadProfile(true);
        var settings = profile.data.settings;
        settings.PrefferedInputMode = Settings.InputMode.MouseOnly;
        settings.ForceSimplifiedFishingMode = true;
        settings.soundVolume = 0.25f;
        // PrepareNewSession(2, true) makes slot 2 the one activeSession returns, which is then
        // filled in directly.
        profile.PrepareNewSession(2, true);
        var s = profile.activeSession;
        s.empty = false;
        s.levelScene = GameLevel.Name;
        s.playerPos = new Vector2(-40, 10);
        s.boatPos = new Vector2(120, -60);
        // Three perch at weight 0.5 each, so the reread CurrentWeight is 3 × 0.5 = 1.5.
        s.boatItems.Add("perch", 3, 0.5f);
        var rod = ScriptableObject.CreateInstance<UpgradeDescription>();
        rod.id = "rod";
        rod.maxValue = 3;
        // The upgrade description is created at run time; only its id and level come back, read by
        // the id "rod".
        s.upgrades.SetUpgrade(rod, 2);
        s.activeControl = GameSession.ActiveControl.Boat;
        s.money = 1234;
        s.buildings = new[] { new BuildingState { dynamic = true, buildingId = "house", position = new Vector3(5, 6, 0) } };
        s.buildings[0].data.SetIntValue("grown", 2);
        s.AddItemCollectedHistory("perch", 3);
        s.questStates.GetOrAddQuestState(new Quest("Greeting")).SetFlag("talk", 1);
        s.removedDebris.Add("rock");
        s.fishTutorialState = GameSession.FishInteractionProgress.FishCaught;
        profile.Save(true);

        var data = TestScene.LoadProfile().data;
        Assert.Equal(Settings.InputMode.MouseOnly, data.settings.PrefferedInputMode);
        // Never set here, yet expected false alongside the mouse-only input mode.
        Assert.False(data.settings.ShowButtonHints);
        Assert.True(data.settings.ForceSimplifiedFishingMode);
        Assert.Equal(0.25f, data.settings.soundVolume);
        Assert.True(data.sessions[0].empty && data.sessions[1].empty);
        var r = data.LastActiveSession();
        Assert.Same(data.sessions[2], r);
        Assert.Equal((GameLevel.Name, new Vector2(-40, 10), new Vector2(120, -60), GameSession.ActiveControl.Boat, 1234L),
            (r.levelScene, r.playerPos, r.boatPos, r.activeControl, r.money));
        Assert.Equal(3, r.boatItems.AmountAvailable("perch"));
        Assert.Equal(1.5f, r.boatItems.CurrentWeight);
        Assert.Equal(2, r.upgrades.CurrentUpgradeLevel("rod"));
        Assert.False(r.upgrades.HasUpgrade(UPGRADE_IDS.FISHING_ENABLED));
        var building = Assert.Single(r.buildings);
        // Compares with the in-memory building state; its data values are checked separately
        // below.
        Assert.True(building.Equals(s.buildings[0]));
        Assert.Equal(2, building.data.GetValue("grown", 0));
        Assert.Equal(3, r.totalItemsCollected["perch"]);
        Assert.Equal(1, r.questStates.GetFlag("Greeting", "talk"));
        Assert.Equal(new[] { "rock" }, r.removedDebris);
        Assert.Equal(GameSession.FishInteractionProgress.FishCaught, r.fishTutorialState);
    }

    /// <summary>
    /// Checks that loading a broken or too new file leaves empty slots and moves the file aside,
    /// and that the emergency backup restores the earlier save.
    /// </summary>
    [Fact]
    public void UnreadableOrNewerSavesAreSetAsideAndTheEmergencyBackupBringsTheGameBack()
    {
        TestScene.Begin();
        var profile = TestScene.LoadProfile(true);
        var path = Profile.GetFileSavePath();
        profile.data.sessions[0].empty = false;
        profile.data.sessions[0].money = 7;
        // A plain Save() writes no file yet, as the next assert shows; only the Save(true) after
        // it does.
        profile.Save();
        Assert.False(File.Exists(path));
        profile.Save(true);
        // A quarter of an hour later, saving also rolls the previous file into the emergency backup.
        EngineHost.FrameTime = 60;
        EngineHost.RunFrames(16);
        profile.data.sessions[0].money = 8;
        profile.Save();
        Assert.True(File.Exists(path + ".old") && File.Exists(path + ".bkp"));

        // Two bytes cannot hold a profile: loading yields empty slots, sets restoreBackup and
        // renames the broken file to path + "1.bak".
        File.WriteAllBytes(path, new byte[] { 1, 2 });
        profile = TestScene.LoadProfile();
        Assert.True(profile.data.sessions[0].empty);
        Assert.True(profile.restoreBackup);
        Assert.True(File.Exists(path + "1.bak"));
        // The backup holds money 7 from the first Save(true), not the 8 saved later, because the
        // backup is the previous file rolled over.
        profile.RestoreEmergencyBackup();
        Assert.Equal(7, TestScene.LoadProfile().data.sessions[0].money);

        // Only a version number one above the current one is written. The load rejects it and sets
        // the file aside as "2.bak", numbered after the first.
        using (var writer = new BinaryWriter(File.Create(path)))
            writer.Write(ProfileData.CURRENT_SAVE_FILE_VERSION + 1);
        Assert.True(TestScene.LoadProfile().data.sessions[0].empty);
        Assert.True(File.Exists(path + "2.bak"));
    }

    /// <summary>
    /// Writes a V13-layout file by hand. The writes must match the reader's order exactly, since a
    /// single misplaced field shifts every field after it.
    /// </summary>
    [Fact]
    public void OlderSavesKeepDefaultsForLaterFieldsAndLoseTheOldDebrisSuffix()
    {
        TestScene.Begin();
        TestScene.LoadProfile(true);
        using (var w = new BinaryWriter(File.Create(Profile.GetFileSavePath())))
        {
            w.Write(ProfileData.Version.V13);
            w.Write(true);
            w.Write("en");
            // Settings of versions 10, 8 and 9: mouse-only mode without hints, normal fishing; no volumes yet.
            w.Write(1);
            w.Write(false);
            w.Write(true);
            w.Write(false);
            w.Write(0);
            // Each of the three slots gets the same fields. The leading bool is true only for slot
            // 0, and slot 1 is the one checked below.
            for (var i = 0; i < 3; i++)
            {
                w.Write(i == 0);
                w.Write(GameLevel.Name);
                // Player x and y, then boat x and y, which is why boatPos reads back as (3, 4).
                foreach (var f in new[] { 1f, 2f, 3f, 4f })
                    w.Write(f);
                // Boat items (no stack limit, weight 0, none), no upgrades, an unknown control target.
                foreach (var n in new[] { int.MaxValue, 0, 0, 0, 5 })
                    w.Write(n);
                // Money is written as a long; it reads back as 99.
                w.Write(99L);
                // No buildings, items collected or quests; two removed debris; an unknown tutorial state.
                foreach (var n in new[] { 0, 0, 0, 2 })
                    w.Write(n);
                // Reads back as "rock", without the suffix. The check sorts the list, so the read
                // order does not matter.
                w.Write("rock-0");
                w.Write("tree");
                // The unknown tutorial value 7 reads back as None, as the control value 5 above
                // reads back as Player.
                w.Write(7);
            }
        }
        var data = TestScene.LoadProfile().data;
        Assert.Equal(Settings.InputMode.MouseOnly, data.settings.PrefferedInputMode);
        // V13 held no volumes, so the default 0.75 applies.
        Assert.Equal(0.75f, data.settings.soundVolume);
        Assert.Null(data.LastActiveSession());
        var s = data.sessions[1];
        Assert.Equal(99, s.money);
        Assert.Equal(new Vector2(3, 4), s.boatPos);
        Assert.Equal(new[] { "rock", "tree" }, s.removedDebris.OrderBy(d => d));
        Assert.Equal(GameSession.ActiveControl.Player, s.activeControl);
        Assert.Equal(GameSession.FishInteractionProgress.None, s.fishTutorialState);
    }

    /// <summary>
    /// Fills slot 1 and starts it from the main menu through SceneSwitcher. It checks what the
    /// scene rebuilt, then changes the boat and checks what is written back.
    /// </summary>
    [Fact]
    public void GameSceneRestoresTheSlotAndWritesTheSceneBackToIt()
    {
        TestScene.Launch();
        var data = TestScene.LoadProfile(true).data;
        MenuTests.Used(data, 1, 20);
        var s = data.sessions[1];
        s.playerPos = new Vector2(-40, 10);
        s.boatPos = new Vector2(120, -60);
        s.activeControl = GameSession.ActiveControl.Boat;
        s.boatItems.Add("wood", 2, 1f);
        s.removedDebris.Add("harbour.debris");
        s.buildings = new[] {
            new BuildingState { dynamic = true, buildingId = "hut", position = new Vector3(48, -60, 0) },
            new BuildingState { dynamic = true, buildingId = "castle" },
        };
        SceneManager.LoadScene("MainMenu");
        EngineHost.RunFrame();
        SceneSwitcher.instance.LoadGameScene(1);
        EngineHost.RunFrames(2);

        var controls = SceneControls.current;
        Assert.Equal(SceneControls.ControlTarget.Boat, controls.CurrentControlTarget);
        Assert.False(controls.playerOnTheGround.gameObject.activeSelf);
        Assert.Equal(-40, controls.playerOnTheGround.transform.position.x);
        Assert.Equal(120, controls.boat.transform.position.x, 3);
        Assert.Equal(2, controls.boat.Items.AmountAvailable("wood"));
        // The slot lists harbour.debris as removed, so no object named Debris remains in the
        // loaded scene.
        Assert.Null(GameObject.Find("Debris"));
        // Built ones come back from the building list; unknown ones are left out.
        var hut = UnityEngine.Object.FindObjectsOfType<Building>().Single(b => b.dynamic);
        Assert.Equal(("hut", new Vector3(48, -60, 0)), (hut.description.id, hut.transform.position));

        controls.boat.transform.position = new Vector3(150, -60, 0);
        // The slot's two wood plus this one gives the three expected after saving.
        controls.boat.Items.Add("wood", 1, 1f);
        // Copies the scene state into the session before Save(true) writes it; otherwise the file
        // would keep boat x 120 and two wood.
        UnityEngine.Object.FindObjectOfType<GameSessionLoader>().SaveToActiveSession();
        Profile.getInstance().Save(true);
        s = TestScene.LoadProfile().data.sessions[1];
        Assert.Equal(new Vector2(150, -60), s.boatPos);
        Assert.Equal(3, s.boatItems.AmountAvailable("wood"));
        Assert.Equal(GameSession.ActiveControl.Boat, s.activeControl);
        Assert.Equal("hut", s.buildings.Single(b => b.dynamic).buildingId);
        Assert.Equal(new[] { "harbour.debris" }, s.removedDebris);
    }

    /// <summary>
    /// Checks that one music handler outlives the switch from the main menu to the game scene.
    /// </summary>
    [Fact]
    public void ScenesShareOneMusicPlayerAndSwitchingCleansUpBeforeTheLoad()
    {
        TestScene.Launch();
        TestScene.LoadProfile(true).justLaunched = false;
        SceneManager.LoadScene("MainMenu");
        EngineHost.RunFrames(40);
        var music = MusicHandler.currentHandler;
        Assert.Same(UnityEngine.Object.FindObjectOfType<NorviVan.UI.MainMenu>().menuMusic, music.musicSource.clip);
        Assert.True(music.musicSource.isPlaying);
        // The 0.75 slider on the volume curve.
        Assert.Equal(Mathf.Exp(0.75f * 6.9f) / 1000f, music.musicSource.volume, 4);

        var cleanups = 0;
        // The count is read right after LoadGameScene, before any frame runs, so the cleanup event
        // must fire during that call, once.
        ObserverEngine.instance.AddListener<EarlyCleanupEvent>((o, e) => cleanups++);
        Profile.GetData().PrepareNewSession(0, true);
        SceneSwitcher.instance.LoadGameScene(0);
        Assert.Equal(1, cleanups);
        EngineHost.RunFrames(5);
        Assert.Equal(GameLevel.Name, SceneManager.GetActiveScene().name);
        // Exactly one handler exists after the switch, and it is the same object as in the menu.
        Assert.Same(music, UnityEngine.Object.FindObjectsOfType<MusicHandler>().Single());
        Assert.Same(SceneControls.current.GetComponent<LevelData>(), LevelData.current);
    }

    /// <summary>
    /// Traces how PlayAudio picks a channel index and how the sound setting mutes every channel.
    /// </summary>
    [Fact]
    public void SoundsTakeAnIdleChannelOrTheOneWithTheSameClipAndFollowTheSoundSetting()
    {
        TestScene.Begin();
        GameLevel.Build();
        var settings = Profile.GetData().settings;
        var music = MusicHandler.currentHandler;
        music.Connect(settings);
        AudioClip a = Resources.Load<AudioClip>("a"), b = Resources.Load<AudioClip>("b");
        // a takes idle channel 0 and b channel 1. Replaying a with restart false gives -1 while it
        // plays, the default reuses channel 0, and duplicateSound forces a new idle channel, 2.
        Assert.Equal(0, music.PlayAudio(a));
        Assert.Equal(1, music.PlayAudio(b));
        Assert.Equal(-1, music.PlayAudio(a, restart: false));
        Assert.Equal(0, music.PlayAudio(a));
        Assert.Equal(2, music.PlayAudio(a, duplicateSound: true));
        // The volume lands between 0.9 and 1 times the sound setting.
        Assert.InRange(music.sfxSource[0].volume, 0.9f * settings.getSoundVolume(), settings.getSoundVolume());
        music.PlayAudio(b, duplicateSound: true);
        // Every channel busy: the first one is taken over.
        Assert.Equal(0, music.PlayAudio(Resources.Load<AudioClip>("c")));

        // At zero volume, RefreshMusicSounds mutes every channel and PlayAudio returns -1.
        settings.soundVolume = 0;
        MusicHandler.RefreshMusicSounds();
        Assert.All(music.sfxSource, source => Assert.True(source.mute));
        Assert.Equal(-1, music.PlayAudio(a));
    }
}
