// Job 4: saving the profile and loading it back, its .old copy and emergency backups.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test saves through Profile.Save and reads the result back with TestScene.Reload, which
/// clears the singleton so that getInstance loads from the file at SAVE_FILE_PATH.
/// </summary>
public class SaveTests
{
    // A tile's or island's class and plain fields, as text.
    static string Fields(object o)
    {
        var text = o.GetType().Name;
        // Walks from the runtime type up to object, with DeclaredOnly at each level so an
        // inherited field is listed once. Only primitives, enums and strings are printed, so lists
        // and references are left out; a tile with an int field x set to 3 gives its type name
        // followed by " x=3".
        for (var t = o.GetType(); t != typeof(object); t = t.BaseType)
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (f.FieldType.IsPrimitive || f.FieldType.IsEnum || f.FieldType == typeof(string))
                    text += " " + f.Name + "=" + f.GetValue(o);
        return text;
    }

    /// <summary>
    /// Builds one text per session: the win condition's fields ("-" when there is none), the
    /// session settings, the gold, then one line per island followed by its tiles joined with ";".
    /// Comparing these strings before and after a reload checks the fields one by one without
    /// needing Equals overrides.
    /// </summary>
    static string Snapshot(GameSession s)
    {
        var goal = s.currentMap.gamemodeSettings.wincondition;
        return (goal == null ? "-" : Fields(goal)) + Fields(s.sessionSettings) + s.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD)
            + string.Join("\n", s.currentMap.islands.Select(i => Fields(i) + string.Join(";", i.tiles.Select(Fields))));
    }

    [Fact]
    public void ProfileKeepsThreeSlotsSettingsAndEveryTileClass()
    {
        TestScene.Begin();
        Program.Common();
        var profile = Profile.getInstance();
        profile.PrepareNewSession(0, true, new GameSession.SessionSettings(ShipData.SHIP_TYPE.STARTER));
        profile.activeSession.AssignMap(MapGenerator.Generate(10, 10, new GameMap.MapSettings { wincondition = new MultipleConditions(4) }));
        // Every tile class the loader knows: the campaign map holds the landmarks, the capital gets every building players build.
        var classes = typeof(IslandTileStruct).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(IslandTileStruct))
            && (t.GetField("buildingType", BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly) != null || t == typeof(StatueTileStruct)) && t != typeof(LakeIslandStruct)).ToList();
        var capital = profile.activeSession.currentMap.capitalIsland;
        // StatueTileStruct has no buildingType to create it from, so the check after the reload
        // only finds it if the generated map holds one.
        foreach (var type in classes.Where(t => t != typeof(StatueTileStruct)))
        {
            var tile = BuildingProcessorFactory.CreateTileStruct((string)type.GetField("buildingType").GetValue(null), 0, capital.islandId);
            // When the factory returns a plain IslandTileStruct, that tile is not added, so the
            // class list check after the reload fails if no tile of that class exists.
            if (tile.GetType() != typeof(IslandTileStruct))
                capital.AddTile(tile);
        }
        // PrepareNewSession also makes slot 1 the active session, so the next AssignMap gives the
        // map to this second slot.
        profile.PrepareNewSession(1, true, new GameSession.SessionSettings(ShipData.SHIP_TYPE.TINY, 500, false, 2, true));
        profile.activeSession.AssignMap(MapGenerator.Generate(8, 8, new GameMap.MapSettings { wincondition = new SupplyInnsCondition(6, true) }));
        profile.settings.soundVolume = 0.25f;
        profile.startedFirstGame = true;
        // Taken before saving, so the reloaded profile is compared against the state held in
        // memory.
        var before = profile.sessions.Select(Snapshot).ToList();
        // On the first save no earlier file exists, so no .old copy can appear; the second save
        // keeps the previous file as .old.
        profile.Save(true);
        Assert.False(File.Exists(Profile.SAVE_FILE_PATH + ".old"));
        profile.Save(true);
        Assert.True(File.Exists(Profile.SAVE_FILE_PATH + ".old"));

        var loaded = TestScene.Reload();
        Assert.Equal(before, loaded.sessions.Select(Snapshot));
        // Distinct and OrderBy by name make the comparison ignore tile order and repeated classes.
        Assert.Equal(classes.OrderBy(t => t.Name), loaded.sessions[0].currentMap.islands.SelectMany(i => i.tiles).Select(t => t.GetType())
            .Where(t => t != typeof(IslandTileStruct)).Distinct().OrderBy(t => t.Name));
        Assert.Equal(0.25f, loaded.settings.soundVolume);
        Assert.True(loaded.startedFirstGame);
        Assert.False(loaded.restoreBackup);
    }

    [Fact]
    public void BrokenSaveIsKeptAsideAndTheMainMenuRestoresTheEmergencyBackup()
    {
        TestScene.Begin();
        Program.Common();
        var profile = Profile.getInstance();
        profile.startedFirstGame = true;
        profile.Save(true);
        // A quarter of an hour later the next save first keeps the last one as the emergency backup.
        EngineHost.FrameTime = 901f;
        EngineHost.RunFrame();
        EngineHost.FrameTime = 1f / 60f;
        profile.Save(true);
        string path = Profile.SAVE_FILE_PATH;
        Assert.True(File.Exists(path + ".bkp"));
        // Five bytes overwrite the save, so the next load cannot read it.
        File.WriteAllBytes(path, new byte[] { 17, 0, 0, 0, 0 });

        // The failed load sets restoreBackup, keeps the broken file byte for byte as "1.bak" and
        // starts a fresh profile.
        Assert.True(TestScene.Reload().restoreBackup);
        Assert.Equal(new byte[] { 17, 0, 0, 0, 0 }, File.ReadAllBytes(path + "1.bak"));
        Assert.False(Profile.getInstance().startedFirstGame);
        // false skips Begin, so the broken save and its backup stay in place.
        TestScene.MainMenu(false);
        Assert.Same(ModalMenu.currentMenu.menu, MenuManager.currentManager.getCurrentMenu());
        Assert.Equal("crash_happened_backup_found", ModalMenu.currentMenu.message.text);
        // Submit accepts the restore, which copies the .bkp bytes over the save and reloads it.
        TestScene.Input("Submit");
        TestScene.Until(() => MainMenuScene.instance.mainMenu.interactable);

        Assert.False(Profile.getInstance().restoreBackup);
        Assert.True(Profile.getInstance().startedFirstGame);
        Assert.Equal(File.ReadAllBytes(path + ".bkp"), File.ReadAllBytes(path));
        Assert.Null(EngineHost.LastException);

        // Declining the restore leaves the save as it is.
        File.WriteAllBytes(path, new byte[] { 17, 0, 0, 0, 0 });
        Assert.True(TestScene.Reload().restoreBackup);
        TestScene.MainMenu(false);
        TestScene.Until(() => ModalMenu.currentMenu.menu.interactable);
        // "-Vertical" moves the modal's selection to the other choice before Submit.
        TestScene.Input("-Vertical", "Submit");
        TestScene.Until(() => MainMenuScene.instance.mainMenu.interactable);
        Assert.False(Profile.getInstance().startedFirstGame);
        Assert.Equal(new byte[] { 17, 0, 0, 0, 0 }, File.ReadAllBytes(path));
    }

    [Fact]
    public void UnforcedSavesComeAtMostEveryFiveMinutes()
    {
        TestScene.Begin();
        Program.Common();
        var profile = Profile.getInstance();
        profile.Save(true);
        var first = File.ReadAllBytes(Profile.SAVE_FILE_PATH);
        profile.settings.musicVolume = 0.1f;
        // An unforced save right after a forced one leaves the file unchanged, even though the
        // music volume changed.
        profile.Save();
        Assert.Equal(first, File.ReadAllBytes(Profile.SAVE_FILE_PATH));
        // 301 s is past five minutes (300 s), so the next unforced save writes the file.
        EngineHost.FrameTime = 301f;
        EngineHost.RunFrame();
        profile.Save();
        Assert.Equal(0.1f, TestScene.Reload().settings.musicVolume);
    }
}
