using System.Collections.Generic;
using System.Linq;
using NorviVan;
using NorviVan.Host;
using NorviVan.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>
/// Walking, sailing, interacting and boarding in the game scene the host builds: ground from x -200
/// to 200, the player at x 0, the dock's reach over x 50..70, the boat at (100, -60).
/// </summary>
public class PlayerTests
{
    const int Interact = (int)InputIds.Buttons.Interact;

    static SceneControls Level(bool mouseOnly = false)
    {
        TestScene.Begin();
        Profile.GetData().settings.ForceMouseOnlyMode = mouseOnly;
        var controls = GameLevel.Build();
        EngineHost.RunFrames(2);
        return controls;
    }

    static Interactor Reach(Component who) => who.GetComponent<Interactor>();

    /// <summary>
    /// Moves who that way until something is in its reach, and stops there.
    /// </summary>
    static void MoveIntoReach(Component who, float direction)
    {
        EngineHost.SetAxis(0, direction);
        Assert.True(EngineHost.RunUntil(() => Reach(who).CurrentInteractable != null, 120));
        EngineHost.SetAxis(0, 0);
    }

    /// <summary>
    /// The host's shore object name (kept off until a quest opens it), moved to x on the shore, usable, of this priority.
    /// </summary>
    static Interactable Shore(string name, float x, int priority)
    {
        var it = GameObject.Find(name).GetComponent<Interactable>();
        it.transform.position = new Vector3(x, 10);
        it.priority = priority;
        it.enabled = true;
        return it;
    }

    [Fact]
    public void PlayerWalksWithStepsAndRespawnsOnSafeGroundAfterFallingIntoTheWater()
    {
        var player = Level().playerOnTheGround;
        EngineHost.SetAxis(0, 1);
        EngineHost.RunFrames(30);
        Assert.InRange(player.transform.position.x, 19f, 21f);
        Assert.True(player.spriteRenderer.flipX);
        Assert.True(player.walkAnim.enabled && !player.idleAnim.enabled);
        var steps = MusicHandler.currentHandler.sfxSource.Single(s => s.clip == MusicHolder.instance.walkSound[0]);
        Assert.True(steps.isPlaying);

        EngineHost.SetAxis(0, -0.5f);
        EngineHost.RunFrames(30);
        Assert.InRange(player.transform.position.x, 9f, 11f);
        Assert.False(player.spriteRenderer.flipX);

        // Stopping goes back to idle and cuts the footsteps.
        EngineHost.SetAxis(0, 0);
        EngineHost.RunFrames(5);
        Assert.True(player.idleAnim.enabled && !player.walkAnim.enabled);
        Assert.False(steps.isPlaying);
        Assert.Equal(0f, player.rigidbody.velocity.x);

        // Falling past the shore into the water: no point of the fall becomes the respawn point.
        var safe = player.transform.position;
        player.transform.position = new Vector3(250, 0);
        player.rigidbody.velocity = new Vector2(0, -100);
        Assert.True(EngineHost.RunUntil(() => player.transform.position.x < 200, 60));
        Assert.Equal(safe + new Vector3(0, 5), player.transform.position);
        Assert.Equal(Vector2.zero, player.rigidbody.velocity);
    }

    [Fact]
    public void BoatThrustsUpToItsTopSpeedFacesItsCourseDriftsToAStopAndBobsWithItsLoad()
    {
        var controls = Level();
        controls.CurrentControlTarget = SceneControls.ControlTarget.Boat;
        var boat = controls.boat;
        var body = boat.GetComponent<Rigidbody2D>();
        EngineHost.RunFrame();
        Assert.Equal(1f, boat.floatingComponent.weight);

        EngineHost.SetAxis(0, 1);
        EngineHost.RunFrames(90);
        // Thrust stops counting past maxSpeed (100), so the speed stays within one step of it.
        Assert.InRange(body.velocity.x, 100f, 104.01f);
        Assert.True(boat.DirectionRight);
        Assert.Equal(-1f, boat.transform.localScale.x);
        Assert.Equal(body.velocity.x, boat.GetComponent<Animator>().GetFloat("BoatSpeed"));

        // Without steering the boat brakes down to its minimum speed and keeps facing right.
        EngineHost.SetAxis(0, 0);
        EngineHost.RunFrames(120);
        Assert.InRange(body.velocity.x, 0f, 10f);
        Assert.True(boat.DirectionRight);

        // Cargo makes it heavier: 1 + 0.5 aboard + 2 of stone.
        boat.Items.Add(new ItemDescription { id = "stone", weight = 2 }, 1);
        EngineHost.RunFrame();
        Assert.Equal(3.5f, boat.floatingComponent.weight);
        Assert.InRange(boat.floatingComponent.transform.localPosition.y, -4f, 0f);
    }

    [Fact]
    public void MenuButtonsAskForTheirWindowsBuildingWaitsForItsUpgradeAndOnlyPausePassesALock()
    {
        var controls = Level();
        // Only the requests are looked at: the scene's handler that opens the windows is taken off.
        ObserverEngine.instance.RemoveListener<SceneControls.WindowRequestEvent>(controls.OnWindowRequest);
        var asked = new List<SceneControls.MenuId>();
        ObserverEngine.instance.AddListener<SceneControls.WindowRequestEvent>((o, e) => asked.Add(e.menu));
        void Push(params InputIds.Buttons[] buttons)
        {
            foreach (var button in buttons)
            {
                EngineHost.Press((int)button);
                EngineHost.RunFrames(2);
            }
        }
        Push(InputIds.Buttons.Inventory, InputIds.Buttons.Building, InputIds.Buttons.Teardown, InputIds.Buttons.QuestsJournal);
        TestScene.Upgrade(UPGRADE_IDS.BUILDING_ENABLED);
        Push(InputIds.Buttons.Building, InputIds.Buttons.Teardown);
        controls.playerOnTheGround.GetComponent<GroundPlayerInput>().LimitInteraction = true;
        Push(InputIds.Buttons.Inventory, InputIds.Buttons.Pause);
        Assert.Equal(new[] { SceneControls.MenuId.InventoryMenu, SceneControls.MenuId.QuestMenu, SceneControls.MenuId.BuildingMenu,
            SceneControls.MenuId.TeardownMenu, SceneControls.MenuId.PauseMenu }, asked.ToArray());
    }

    [Fact]
    public void BoatHoldingAnInteractionStopsDeadAndIgnoresThrustUntilReleased()
    {
        var controls = Level();
        controls.CurrentControlTarget = SceneControls.ControlTarget.Boat;
        var body = controls.boat.GetComponent<Rigidbody2D>();
        // At the harbour's debris.
        controls.boat.transform.position = new Vector3(170, -60);
        EngineHost.SetAxis(0, 1);
        EngineHost.RunFrames(15);
        Assert.True(body.velocity.x > 30);
        EngineHost.Hold(Interact);
        EngineHost.RunFrames(15);
        Assert.True(Reach(controls.boat).holdingInteract);
        Assert.Equal(Vector2.zero, body.velocity);
        EngineHost.Release(Interact);
        EngineHost.RunFrames(15);
        Assert.True(body.velocity.x > 30);
    }

    [Fact]
    public void NearestInteractableInReachShowsItsHintAndTheInteractButtonOrTheHintButtonUsesIt()
    {
        var controls = Level();
        var player = controls.playerOnTheGround;
        var tree = Shore("FlagPole", 60, 2000).GetComponent<TestTree>();
        Shore("Lighthouse", 60, 3000).mask = 0;
        var reach = Reach(player);

        MoveIntoReach(player, 1);
        EngineHost.RunFrames(3);
        // The pole outranks the dock; the lighthouse's mask does not match.
        Assert.Same(tree.GetComponent<Interactable>(), reach.CurrentInteractable);
        Assert.True(reach.hint.gameObject.activeSelf);
        Assert.Equal("interaction.interact", reach.hint.text.text);
        Assert.Same(UIFlyingEffects.instance.screenSpaceInteractionPlacement, reach.hint.transform.parent);

        EngineHost.Press(Interact);
        EngineHost.RunFrames(2);
        Assert.True(tree.Flag);
        Assert.Equal(SceneControls.ControlTarget.GroundPlayer, controls.CurrentControlTarget);
        Assert.False(reach.holdingInteract);

        // The hint's own button holds the interaction while it is pressed.
        var press = new PointerEventData(EventSystem.current);
        ExecuteEvents.Execute(reach.hint.gameObject, press, ExecuteEvents.pointerDownHandler);
        EngineHost.RunFrames(2);
        Assert.False(tree.Flag);
        Assert.True(reach.holdingInteract);
        ExecuteEvents.Execute(reach.hint.gameObject, press, ExecuteEvents.pointerUpHandler);
        EngineHost.RunFrames(2);
        Assert.False(reach.holdingInteract);

        // Leaving the reach hides the hint.
        EngineHost.SetAxis(0, -1);
        Assert.True(EngineHost.RunUntil(() => reach.CurrentInteractable == null, 120));
        EngineHost.RunFrame();
        Assert.False(reach.hint.gameObject.activeSelf);
    }

    [Fact]
    public void HeldInteractionKeepsItsTargetAndAnInteractableSwitchedOffIsDropped()
    {
        var reach = Reach(Level().playerOnTheGround);
        var first = Shore("FlagPole", 30, 500);
        EngineHost.SetAxis(0, 1);
        Assert.True(EngineHost.RunUntil(() => reach.CurrentInteractable == first, 120));
        EngineHost.SetAxis(0, 0);
        EngineHost.Hold(Interact);
        EngineHost.RunFrames(2);
        Assert.True(reach.holdingInteract);

        var better = Shore("Lighthouse", 30, 2000);
        EngineHost.RunFrames(3);
        Assert.Same(first, reach.CurrentInteractable);
        EngineHost.Release(Interact);
        EngineHost.RunFrames(3);
        Assert.Same(better, reach.CurrentInteractable);

        better.enabled = false;
        EngineHost.RunFrame();
        Assert.NotSame(better, reach.CurrentInteractable);
    }

    [Fact]
    public void PlayerBoardsAtTheDockSailsBackAndGoesAshore()
    {
        var controls = Level(true);
        var player = controls.playerOnTheGround;
        var boat = controls.boat;
        var camera = Camera.main.GetComponent<CameraControl>();
        var touch = Object.FindObjectOfType<WalkTouchControl>();
        MoveIntoReach(player, 1);
        EngineHost.Press(Interact);
        EngineHost.RunFrames(2);

        // The boat is near: control passes at once.
        Assert.Equal(SceneControls.ControlTarget.Boat, controls.CurrentControlTarget);
        Assert.False(player.gameObject.activeSelf);
        Assert.False(boat.Empty);
        Assert.True(boat.GetComponent<Animator>().GetBool("InBoat"));
        Assert.Same(boat.gameObject, camera.target);
        Assert.True(boat.GetComponent<BoatPlayerInput>().enabled);
        Assert.False(player.GetComponent<GroundPlayerInput>().enabled);
        // The touch controls split the screen at the boat, with a wider dead zone.
        EngineHost.RunFrame();
        Assert.Equal(Camera.main.WorldToViewportPoint(boat.transform.position).x, touch.leftButton.anchorMax.x);
        Assert.Equal(-30f, touch.leftButton.offsetMax.x);
        Assert.Equal(30f, touch.rightButton.offsetMin.x);

        // Sailing back into the dock's reach and interacting puts the player ashore above the dock.
        MoveIntoReach(boat, -1);
        EngineHost.Press(Interact);
        EngineHost.RunFrames(2);
        Assert.Equal(SceneControls.ControlTarget.GroundPlayer, controls.CurrentControlTarget);
        Assert.True(player.gameObject.activeSelf);
        Assert.Equal(60f, player.transform.position.x);
        Assert.InRange(player.transform.position.y, 29f, 30f);
        Assert.True(boat.Empty);
        Assert.Equal(Vector2.zero, boat.GetComponent<Rigidbody2D>().velocity);
        Assert.Same(player.gameObject, camera.target);
        Assert.False(boat.GetComponent<BoatPlayerInput>().enabled);
        Assert.Equal(10f, touch.rightButton.offsetMin.x);
        Assert.True(EngineHost.LastException == null, EngineHost.LastException?.ToString());
    }

    [Fact]
    public void FarBoatGlidesToThePlayerWhoWaitsForItBeforeBoarding()
    {
        var controls = Level();
        var player = controls.playerOnTheGround;
        var boat = controls.boat;
        boat.transform.position = new Vector3(400, -60);
        player.transform.position = new Vector3(60, 10);
        EngineHost.RunFrames(3);
        EngineHost.Press(Interact);
        EngineHost.RunFrame();

        // It starts 100 units from the player and control stays ashore, with walking locked.
        Assert.InRange(boat.transform.position.x, 150f, 160f);
        Assert.Equal(SceneControls.ControlTarget.GroundPlayer, controls.CurrentControlTarget);
        EngineHost.SetAxis(0, 1);
        EngineHost.RunFrames(20);
        Assert.Equal(60f, player.transform.position.x);
        Assert.InRange(boat.transform.position.x, 60.5f, 159f);

        Assert.True(EngineHost.RunUntil(() => controls.CurrentControlTarget == SceneControls.ControlTarget.Boat, 60));
        Assert.Equal(60f, boat.transform.position.x, 3);
    }
}
