using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Xunit.Abstractions;

public class Scratch4
{
    readonly ITestOutputHelper output;
    public Scratch4(ITestOutputHelper o) { output = o; }

    static MainMenuScene Menu()
    {
        TestScene.Begin();
        EngineHost.RegisterScene("MapScene", null);
        SceneManager.LoadScene("MainMenuScene");
        Assert.True(EngineHost.RunUntil(() => MainMenuScene.instance != null && MainMenuScene.instance.mainMenu.interactable, 300));
        return MainMenuScene.instance;
    }

    [Fact]
    public void FirstGame()
    {
        var scene = Menu();
        output.WriteLine("before " + Profile.getInstance().startedFirstGame + Profile.SAVE_FILE_PATH + System.IO.File.Exists(Profile.SAVE_FILE_PATH));
        scene.mainMenu.GetButtonObject(0, 0).GetComponent<Button>().onClick.Invoke();
        bool ok = EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "MapScene", 600);
        output.WriteLine("" + EngineHost.LastException + SceneManager.GetActiveScene().name + Profile.getInstance().startedFirstGame + Profile.getInstance().activeSession);
        Assert.True(ok);
        var s = Profile.getInstance().activeSession;
        output.WriteLine(s.currentMap.gamemodeSettings.wincondition.GetType() + " " + s.currentMap.islands.Count);
    }
}
public class Scratch5
{
    readonly ITestOutputHelper output;
    public Scratch5(ITestOutputHelper o) { output = o; }

    static string Shape(GameSession s)
    {
        return string.Join(";", s.currentMap.islands.Select(i => i.islandType + ":" + string.Join(",", i.tiles.Select(t => t.GetType().Name + "/" + t.buildingType))));
    }

    [Fact]
    public void SaveLoad()
    {
        TestScene.Begin();
        Program.Common();
        EngineHost.RunFrame();
        var p = Profile.getInstance();
        var conds = new Wincondition[] { new MultipleConditions(4), new SupplyInnsCondition(4, true), new FeedTheMonsterCondition(800, true) };
        var shapes = new string[3];
        for (int i = 0; i < 3; i++)
        {
            var ms = new GameMap.MapSettings(); ms.wincondition = conds[i];
            p.PrepareNewSession(i, true, new GameSession.SessionSettings(ShipData.SHIP_TYPE.STARTER, 150));
            p.activeSession.AssignMap(MapGenerator.Generate(i == 0 ? 10 : 8, i == 0 ? 10 : 8, ms));
            p.activeSession.gameStarted = true;
            shapes[i] = Shape(p.activeSession);
        }
        p.Save(true);
        output.WriteLine("exc " + EngineHost.LastException);
        typeof(Profile).GetField("profileInstance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        var q = Profile.getInstance();
        output.WriteLine("restore " + q.restoreBackup);
        for (int i = 0; i < 3; i++)
        {
            string sh = Shape(q.sessions[i]);
            output.WriteLine(i + " same=" + (sh == shapes[i]));
            if (sh != shapes[i]) { output.WriteLine(shapes[i]); output.WriteLine(sh); }
        }
    }
}
public class Scratch6
{
    readonly ITestOutputHelper output;
    public Scratch6(ITestOutputHelper o) { output = o; }

    [Fact]
    public void Bytes()
    {
        TestScene.Begin();
        Program.Common();
        EngineHost.RunFrame();
        var p = Profile.getInstance();
        var ms = new GameMap.MapSettings(); ms.wincondition = new MultipleConditions(4);
        p.PrepareNewSession(0, true, new GameSession.SessionSettings(ShipData.SHIP_TYPE.STARTER, 150));
        p.activeSession.AssignMap(MapGenerator.Generate(10, 10, ms));
        var capital = p.activeSession.currentMap.capitalIsland;
        foreach (var id in new[] { "ixnenex_storage", "ixnenex_windmill", "ixnenex_wheat_farm", "ixnenex_tea_gatherer", "ixnenex_spice_gatherer", "ixnenex_lumbermill", "ixnenex_lumberjack", "ixnenex_gem_quarry", "ixnenex_stone_quarry", "ixnenex_iron_quarry", "ixnenex_oven", "ixnenex_forge", "ixnenex_apple_garden", "ixnenex_fueldepot", "ixnenex_sand_digging", "ixnenex_bank", "ixnenex_tool_workshop", "ixnenex_alchemist", "ixnenex_caravan_office", "ixnenex_carrot", "ixnenex_inn", "ixnenex_ora_workshop", "ixnenex_watertower" })
            capital.AddTile(BuildingProcessorFactory.CreateTileStruct(id, 0, capital.islandId));
        var types = p.activeSession.currentMap.islands.SelectMany(i => i.tiles).Select(t => t.GetType().Name).Distinct().OrderBy(x => x).ToList();
        output.WriteLine(string.Join(",", types));
        p.Save(true);
        var a = System.IO.File.ReadAllBytes(Profile.SAVE_FILE_PATH);
        System.IO.File.WriteAllBytes("/tmp/s4a.bin", a);
        typeof(Profile).GetField("profileInstance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        var q = Profile.getInstance();
        var types2 = q.sessions[0].currentMap.islands.SelectMany(i => i.tiles).Select(t => t.GetType().Name).Distinct().OrderBy(x => x).ToList();
        output.WriteLine(string.Join(",", types2));
        EngineHost.FrameTime = 400; EngineHost.RunFrame(); EngineHost.FrameTime = 1f/60;
        q.Save(true);
        var b = System.IO.File.ReadAllBytes(Profile.SAVE_FILE_PATH);
        System.IO.File.WriteAllBytes("/tmp/s4b.bin", b);
        typeof(Profile).GetField("profileInstance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        EngineHost.FrameTime = 400; EngineHost.RunFrame(); EngineHost.FrameTime = 1f/60;
        Profile.getInstance().Save(true);
        System.IO.File.Copy(Profile.SAVE_FILE_PATH, "/tmp/s4c.bin", true);
        output.WriteLine("len " + a.Length + " " + b.Length + " eq " + a.SequenceEqual(b) + " exc " + EngineHost.LastException);
        output.WriteLine(string.Join(" ", System.IO.Directory.GetFiles(TestScene.DataPath).Select(System.IO.Path.GetFileName)));
        if (!a.SequenceEqual(b)) { int i = 0; while (i < a.Length && a[i] == b[i]) i++; output.WriteLine("diff at " + i); }
    }
}
public class Scratch7
{
    readonly ITestOutputHelper output;
    public Scratch7(ITestOutputHelper o) { output = o; }

    static string Fields(object o)
    {
        var sb = new System.Text.StringBuilder(o.GetType().Name);
        for (var t = o.GetType(); t != typeof(object); t = t.BaseType)
            foreach (var f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                if (f.FieldType.IsPrimitive || f.FieldType == typeof(string) || f.FieldType.IsEnum)
                    sb.Append(" " + f.Name + "=" + f.GetValue(o));
        return sb.ToString();
    }

    [Fact]
    public void Deep()
    {
        TestScene.Begin();
        Program.Common();
        EngineHost.RunFrame();
        var p = Profile.getInstance();
        var ms = new GameMap.MapSettings(); ms.wincondition = new MultipleConditions(4);
        p.PrepareNewSession(0, true, new GameSession.SessionSettings(ShipData.SHIP_TYPE.STARTER, 150));
        p.activeSession.AssignMap(MapGenerator.Generate(10, 10, ms));
        var capital = p.activeSession.currentMap.capitalIsland;
        foreach (var id in new[] { "ixnenex_storage", "ixnenex_windmill", "ixnenex_wheat_farm", "ixnenex_tea_gatherer", "ixnenex_spice_gatherer", "ixnenex_lumbermill", "ixnenex_lumberjack", "ixnenex_gem_quarry", "ixnenex_stone_quarry", "ixnenex_iron_quarry", "ixnenex_oven", "ixnenex_forge", "ixnenex_apple_garden", "ixnenex_fueldepot", "ixnenex_sand_digging", "ixnenex_bank", "ixnenex_tool_workshop", "ixnenex_alchemist", "ixnenex_caravan_office", "ixnenex_carrot", "ixnenex_inn", "ixnenex_ora_workshop", "ixnenex_watertower" })
            capital.AddTile(BuildingProcessorFactory.CreateTileStruct(id, 0, capital.islandId));
        var before = p.activeSession.currentMap.islands.SelectMany(i => new[] { Fields(i) }.Concat(i.tiles.Select(Fields))).ToList();
        p.Save(true);
        typeof(Profile).GetField("profileInstance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        var after = Profile.getInstance().sessions[0].currentMap.islands.SelectMany(i => new[] { Fields(i) }.Concat(i.tiles.Select(Fields))).ToList();
        output.WriteLine(before.Count + " " + after.Count);
        for (int i = 0; i < before.Count; i++) if (before[i] != after[i]) { output.WriteLine("B " + before[i]); output.WriteLine("A " + after[i]); }
    }
}
public class Scratch8
{
    readonly ITestOutputHelper output;
    public Scratch8(ITestOutputHelper o) { output = o; }

    [Fact]
    public void Gen()
    {
        TestScene.Begin();
        Program.Common();
        EngineHost.RunFrame();
        for (int rep = 0; rep < 5; rep++)
        foreach (var size in new[] { 6, 8, 10, 12, 16 })
        for (int m = 0; m < 6; m++)
        {
            var ms = new GameMap.MapSettings();
            ms.wincondition = m == 0 ? new MultipleConditions(4) : m == 1 ? new BuildLighthouseWincondition(5, true) : m == 2 ? (Wincondition)new SupplyInnsCondition(8, true) : m == 3 ? new FeedTheMonsterCondition(800, true) : m == 4 ? new GatherGoldWincondition(100, true) : new Wincondition(Wincondition.ConditionType.NONE, 0, true);
            try {
                var map = MapGenerator.Generate(size, size, ms);
                var types = map.islands.SelectMany(i => i.tiles).GroupBy(t => t.buildingType).ToDictionary(g => g.Key, g => g.Count());
                if (rep == 0) output.WriteLine(size + " m" + m + " islands " + map.islands.Count + " inns " + (types.ContainsKey("ixnenex_inn") ? types["ixnenex_inn"] : 0) + " target " + ms.wincondition.targetProgress + " lh " + types.ContainsKey("ixnenex_lighthouse") + " fish " + types.ContainsKey("ixnenex_hugefish") + " wreck " + types.ContainsKey("ixnenex_shipwreck") + " wise " + types.ContainsKey("ixnenex_wisemen"));
            } catch (System.Exception e) { output.WriteLine(size + " m" + m + " " + e.GetType().Name + " " + e.Message + e.StackTrace.Split('\n')[0]); }
        }
    }
}
