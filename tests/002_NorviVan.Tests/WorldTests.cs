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
    static SceneControls Level()
    {
        TestScene.Begin();
        return GameLevel.Build();
    }

    [Fact]
    public void CameraLeadsTheWalkingPlayerWhileWaterAndCloudsFollowIt()
    {
        var player = Level().playerOnTheGround.transform;
        var camera = Camera.main.transform;
        var water = GameObject.Find("Water");
        var clouds = Object.FindObjectOfType<ParallaxBackground>();
        EngineHost.RunFrame();
        // Cloud tiles 100 wide cover half a view beyond either side of the camera.
        var tiles = clouds.GetComponentsInChildren<FloatingElement>().Select(t => t.transform.localPosition.x).ToList();
        Assert.True(tiles.Min() <= -320 && tiles.Max() + 100 >= 320);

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
        var controls = Level();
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
        var player = Level().playerOnTheGround;
        var borders = Object.FindObjectOfType<WolrdBorders>();
        player.transform.position = new Vector3(-180, 10);
        EngineHost.SetAxis(0, -1);
        EngineHost.RunFrames(60);

        // Borders at -250 and 650, 50 thick: the player stops at x -200.
        Assert.InRange(player.transform.position.x, -200.7f, -200f);
        Assert.True(player.rigidbody.velocity.x >= 0);
        Assert.Equal(-250f, borders.fogBottom[0].transform.position.x);
        Assert.Equal(650f, borders.fogBottom[1].transform.position.x);
        Assert.Equal(new Vector3(1920, 2160, 1), borders.rectangles[1].transform.localScale);
        Assert.Equal(2160f, borders.fogTop[0].size.y);
    }

    [Fact]
    public void SeagullsComeFromOffScreenSettleOnTheWaterAndFleeAFastBoat()
    {
        var boat = Level().boat;
        EngineHost.RunFrames(8);

        var birds = Object.FindObjectsOfType<SeagullAI>().Select(b => b.GetComponent<Seagull>()).ToArray();
        Assert.Equal(3, birds.Length);
        foreach (var bird in birds)
        {
            var x = Camera.main.WorldToViewportPoint(bird.transform.position).x;
            Assert.True(x < 0 || x > 1);
            Assert.Equal(Seagull.State.Flying, bird.DesiredState);
            Assert.True(bird.GetComponent<Animator>().GetBool("Flying"));
        }

        // Their first mood is to land: on the shore where it is below them, else on the water.
        Assert.True(EngineHost.RunUntil(() => birds.All(b => b.DesiredState != Seagull.State.Flying), 600));
        EngineHost.RunFrame();
        Assert.All(birds, b => Assert.Equal(b.DesiredState == Seagull.State.Water, b.GetComponent<Animator>().GetBool("LandInWater")));

        var bird0 = birds.Single(b => b.DesiredState == Seagull.State.Water);
        boat.transform.position = bird0.transform.position + new Vector3(-40, 0);
        boat.GetComponent<Rigidbody2D>().velocity = new Vector2(100, 0);
        Assert.True(EngineHost.RunUntil(() => bird0.DesiredState == Seagull.State.Flying, 60));
        Assert.InRange(bird0.targetH, 50f, 80f);
        Assert.True(bird0.directionRight);
    }

    [Fact]
    public void PlayerSteersASeagullUpFromTheShoreAndBackDown()
    {
        Level();
        var bird = GameObject.Find("Sam").GetComponent<Seagull>();
        // Sam follows the player's steering only while he holds the input focus.
        EngineHost.SetAxis((int)SamAction.MovementY, 1);
        EngineHost.RunFrames(2);
        Assert.Equal(Seagull.State.Ground, bird.DesiredState);
        SceneControls.current.GetComponent<InputFocusManager>().Push(bird.GetComponent<SeagullPlayerInput>());
        EngineHost.RunFrames(2);
        Assert.Equal(Seagull.State.Flying, bird.DesiredState);

        EngineHost.SetAxis((int)SamAction.MovementY, 0);
        EngineHost.SetAxis((int)SamAction.Movement, 1);
        EngineHost.RunFrames(60);
        Assert.True(bird.directionRight);
        Assert.True(bird.transform.position.x > -180);

        EngineHost.Press((int)SamAction.UionJump);
        EngineHost.RunFrame();
        Assert.True(bird.Landing);
        Assert.True(EngineHost.RunUntil(() => bird.DesiredState == Seagull.State.Ground, 300));
    }
}
