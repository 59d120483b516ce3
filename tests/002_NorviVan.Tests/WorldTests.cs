using System.Linq;
using NorviVan;
using NorviVan.Host;
using UnityEngine;
using Xunit;

/// <summary>
/// Presentation of the world: camera follow, parallax, water, world borders, seagulls. The camera
/// (orthographic size 90 on a 1920×1080 screen) shows 320 units across.
/// </summary>
public class WorldTests
{
    static GameObject Inactive(string name, Vector3 position)
    {
        var go = TestScene.Inactive(name);
        go.transform.position = position;
        return go;
    }

    [Fact]
    public void CameraLeadsTheWalkingPlayerWhileWaterAndCloudsFollowIt()
    {
        TestScene.Begin();
        var player = GameLevel.Build().playerOnTheGround.transform;
        var camera = Camera.main.transform;
        var water = Inactive("Water", new Vector3(0, -70));
        water.AddComponent<WatterFillerUpdate>();
        var cloud = EngineHost.NewPrefab("Cloud", typeof(SpriteRenderer), typeof(FloatingElement));
        cloud.GetComponent<SpriteRenderer>().sprite = Harbour.Sprite(100, 20);
        var clouds = Inactive("Clouds", new Vector3(0, 50)).AddComponent<ParallaxBackground>();
        clouds.targetCamera = Camera.main;
        clouds.backgroundPrefabs = new[] { cloud };
        clouds.relativeToCamera = new Vector3(0.25f, 0, 0);
        clouds.bottomLeft = new Vector2(-150, 0);
        clouds.topRight = new Vector2(150, 0);
        clouds.autoExpand = true;
        water.SetActive(true);
        clouds.gameObject.SetActive(true);
        EngineHost.RunFrame();
        // Cloud tiles 100 wide cover half a view beyond either side of the camera.
        var tiles = clouds.GetComponentsInChildren<FloatingElement>().Select(t => t.transform.localPosition.x).ToList();
        Assert.Equal(-400f, tiles.Min());
        Assert.Equal(300f, tiles.Max());

        EngineHost.SetAxis(0, 1);
        EngineHost.RunFrames(120);
        var walked = camera.position.x;
        Assert.InRange(walked - player.position.x, 60f, 120f);
        Assert.Equal(walked, water.transform.position.x);
        Assert.Equal(new Vector3(walked / 4, 50), clouds.transform.localPosition);
        // The first tiles no longer reach half a view past the camera, so more were added.
        Assert.True(clouds.transform.position.x + tiles.Max() + 100 < walked + 320);
        Assert.True(clouds.GetComponentsInChildren<FloatingElement>().Max(t => t.transform.position.x) + 100 >= walked + 320);

        // Once the player stops the camera holds still for a moment, then comes back to it.
        EngineHost.SetAxis(0, 0);
        EngineHost.RunFrames(2);
        walked = camera.position.x;
        EngineHost.RunFrames(20);
        Assert.Equal(walked, camera.position.x);
        EngineHost.RunFrames(100);
        Assert.InRange(camera.position.x, player.position.x, walked - 20);
    }

    [Fact]
    public void BoatCameraConfigKeepsTheViewAheadOfTheBoatWithinItsHardWindow()
    {
        TestScene.Begin();
        var controls = GameLevel.Build();
        var config = ScriptableObject.CreateInstance<CameraConfigScr>();
        // A hard window half the view wide: the boat stays within 80 units of the view's centre.
        config.value = new CameraConfig { followMode = CameraControl.FollowMode.XWindow, cameraSpeedPerSecond = 180, lookAheadK = 1,
            hardWindow = new Rect(0, 0, 0.5f, 1), softWindow = new Rect(0, 0, 0.2f, 1), speedEstimatorK = 0.1f, targetMaxSpeed = 100 };
        controls.boat.GetComponent<BoatPlayerInput>().cameraConfig = config;
        EngineHost.RunFrames(2);
        controls.CurrentControlTarget = SceneControls.ControlTarget.Boat;
        var boat = controls.boat.transform;
        var camera = Camera.main.transform;
        EngineHost.SetAxis(0, 1);
        EngineHost.RunFrames(120);
        Assert.Equal(80f, camera.position.x - boat.position.x, 3);
        EngineHost.SetAxis(0, -1);
        EngineHost.RunFrames(180);
        Assert.Equal(-80f, camera.position.x - boat.position.x, 3);
    }

    [Fact]
    public void WorldBordersStopThePlayerAndPlaceTheirFog()
    {
        TestScene.Begin();
        var player = GameLevel.Build().playerOnTheGround;
        var borders = Inactive("Borders", Vector3.zero).AddComponent<WolrdBorders>();
        SpriteRenderer[] Pair(string name) => new[] { TestScene.Add<SpriteRenderer>(name, null), TestScene.Add<SpriteRenderer>(name, null) };
        borders.rectangles = Pair("Dark");
        borders.fogBottom = Pair("FogBottom");
        borders.fogTop = Pair("FogTop");
        borders.gameObject.SetActive(true);
        EngineHost.SetAxis(0, 1);
        EngineHost.RunFrames(120);

        // Borders at ±100, 50 thick: the player stops at x 50.
        Assert.InRange(player.transform.position.x, 50f, 50.7f);
        Assert.True(player.rigidbody.velocity.x <= 0);
        Assert.Equal(-100f, borders.fogBottom[0].transform.position.x);
        Assert.Equal(100f, borders.fogBottom[1].transform.position.x);
        Assert.Equal(new Vector3(1920, 2160, 1), borders.rectangles[1].transform.localScale);
        Assert.Equal(2160f, borders.fogTop[0].size.y);
    }

    [Fact]
    public void SeagullsComeFromOffScreenSettleOnTheWaterAndFleeAFastBoat()
    {
        TestScene.Begin();
        Random.InitState(7);
        var camera = Inactive("Camera", new Vector3(0, 0, -10));
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>().orthographicSize = 90;
        camera.SetActive(true);
        var prefab = EngineHost.NewPrefab("Seagull", typeof(Animator), typeof(BoxCollider2D), typeof(Seagull), typeof(SeagullAI));
        prefab.GetComponent<BoxCollider2D>().isTrigger = true;
        var spawner = TestScene.Add<SeagullSpawner>("Spawner", null);
        spawner.seagullPrefab = prefab;
        EngineHost.RunFrames(8);

        var birds = Object.FindObjectsOfType<Seagull>();
        Assert.Equal(3, birds.Length);
        foreach (var bird in birds)
        {
            var x = Camera.main.WorldToViewportPoint(bird.transform.position).x;
            Assert.True(x < 0 || x > 1);
            Assert.Equal(Seagull.State.Flying, bird.DesiredState);
            Assert.True(bird.GetComponent<Animator>().GetBool("Flying"));
            // The end of the take-off animation, as its clip's event would call.
            bird.SendMessage("TakeoffDone");
        }

        // Their first mood is to land; with no ground below they settle on the water.
        Assert.True(EngineHost.RunUntil(() => birds.All(b => b.DesiredState == Seagull.State.Water), 600));
        EngineHost.RunFrame();
        Assert.True(birds.All(b => b.GetComponent<Animator>().GetBool("LandInWater")));

        var bird0 = birds[0];
        var boat = Inactive("Boat", bird0.transform.position + new Vector3(-40, 0));
        boat.AddComponent<Rigidbody2D>().gravityScale = 0;
        boat.AddComponent<BoxCollider2D>().size = new Vector2(40, 10);
        boat.GetComponent<Rigidbody2D>().velocity = new Vector2(100, 0);
        boat.SetActive(true);
        Assert.True(EngineHost.RunUntil(() => bird0.DesiredState == Seagull.State.Flying, 60));
        Assert.InRange(bird0.targetH, 50f, 80f);
        Assert.True(bird0.directionRight);
    }

    [Fact]
    public void PlayerSteersASeagullUpFromTheGroundAndBackDown()
    {
        TestScene.Begin();
        var bird = TestScene.Add<Seagull>("Sam", null, typeof(Animator));
        bird.gameObject.AddComponent<SeagullPlayerInput>();
        EngineHost.SetAxis((int)SamAction.MovementY, 1);
        EngineHost.RunFrames(2);
        Assert.Equal(Seagull.State.Flying, bird.DesiredState);

        bird.TakeoffDone();
        EngineHost.SetAxis((int)SamAction.MovementY, 0);
        EngineHost.SetAxis((int)SamAction.Movement, 1);
        EngineHost.RunFrames(30);
        Assert.True(bird.directionRight);
        Assert.True(bird.transform.position.x > 10);

        EngineHost.Press((int)SamAction.UionJump);
        EngineHost.RunFrame();
        Assert.True(bird.Landing);
        Assert.True(EngineHost.RunUntil(() => bird.DesiredState == Seagull.State.Water, 300));
    }
}
