using System;
using NorviVan;
using NorviVan.Host;
using NorviVan.UI;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Controller detection with the HUD's button prompts, and tooltips on the HUD's buttons.
/// </summary>
public class HintTests
{
    const string XboxOne = "19002688-7406-4f4a-8340-8d25335406c8";

    static MainUI Hud()
    {
        TestScene.Begin();
        // The build button shows once building is bought.
        TestScene.Upgrade(UPGRADE_IDS.BUILDING_ENABLED);
        GameLevel.Build();
        EngineHost.RunFrames(2);
        return UnityEngine.Object.FindObjectOfType<MainUI>();
    }

    static ButtonPressTooltipDisplay Prompt(Component button) => button.GetComponentInChildren<ButtonPressTooltipDisplay>();

    static void UsePad(Guid id)
    {
        var pad = EngineHost.ConnectJoystick(id);
        EngineHost.BindAction("Inventory", pad, 6, "Button 6");
        EngineHost.BindAction("Build", pad, 6, "Button 6");
        EngineHost.InputDevice = ControllerType.Joystick;
        EngineHost.Press("UISubmit");
        EngineHost.RunFrames(2);
    }

    [Fact]
    public void PromptShowsTheKeyOrThePadButtonOfTheControllerLastUsed()
    {
        var display = Prompt(Hud().inventoryButton);
        var image = display.GetComponent<Image>();
        var engine = SingletonTemplate<ControllerEngine>.instance;
        Assert.Equal(ControllerEngine.CONTROL_TYPE.MOUSE_AND_KEYBOARD, engine.activeControllerType[0]);
        Assert.Equal("I", display.textHint.text);
        Assert.True(display.textHint.enabled && image.enabled);

        // A press on a new Xbox One pad takes it over; its button has the Xbox 360 pad's picture.
        UsePad(new Guid(XboxOne));
        Assert.Equal(ControllerEngine.CONTROL_TYPE.GAMEPAD, engine.activeControllerType[0]);
        Assert.False(Cursor.visible);
        Assert.StartsWith("xbox_a", display.currentSprite.name);
        Assert.Same(display.currentSprite, image.sprite);
        Assert.False(display.textHint.enabled);

        // Back on the keyboard; moving the mouse keeps the keyboard's prompt.
        EngineHost.InputDevice = ControllerType.Keyboard;
        EngineHost.Press("UISubmit");
        EngineHost.RunFrame();
        EngineHost.MoveMouse(new Vector2(300, 200));
        EngineHost.RunFrame();
        Assert.Equal(ControllerEngine.CONTROL_TYPE.MOUSE_AND_KEYBOARD, engine.activeControllerType[0]);
        Assert.True(Cursor.visible);
        Assert.Equal("I", display.textHint.text);

        // Hints switched off in the options hide it.
        Profile.GetData().settings.ShowButtonHints = false;
        EngineHost.RunFrame();
        Assert.Equal(0f, display.canvasGroup.alpha);
        Assert.False(image.enabled || display.textHint.enabled);
        Assert.Null(EngineHost.LastException);
    }

    [Fact]
    public void PromptShowsNothingForUnknownPadsAndHidesForDisabledOrUnselectedOwners()
    {
        var hud = Hud();
        var disabled = Prompt(hud.inventoryButton);
        var unselected = Prompt(hud.buildingButton);
        unselected.GetComponent<ButtonPressTooltip>().hideUnselected = true;
        unselected.GetComponent<ButtonPressTooltip>().selectionTarget = hud.buildingButton.gameObject;
        UsePad(Guid.NewGuid());
        Assert.False(disabled.GetComponent<Image>().enabled);
        Assert.Null(disabled.currentSprite);

        Assert.Equal(1f, disabled.canvasGroup.alpha);
        hud.inventoryButton.interactable = false;
        EngineHost.RunFrame();
        Assert.Equal(0f, disabled.canvasGroup.alpha);

        // The prompt shows when its target is the selection.
        Assert.Equal(0f, unselected.canvasGroup.alpha);
        EventSystem.current.SetSelectedGameObject(hud.buildingButton.gameObject);
        EngineHost.RunFrame();
        Assert.Equal(1f, unselected.canvasGroup.alpha);
    }

    [Fact]
    public void TooltipAppearsBesideTheHoveredOrSelectedElementAndGoesOnExit()
    {
        var hud = Hud();
        var inventory = hud.inventoryButton.gameObject;
        var engine = TooltipEngine.current;
        var pointer = new PointerEventData(EventSystem.current);
        // An 800×600 screen, the canvas unscaled: the canvas covers it.
        Screen.SetResolution(800, 600, true);
        engine.GetComponent<Canvas>().scaleFactor = 1;
        engine.transform.position = new Vector3(400, 300);
        ((RectTransform)inventory.transform).sizeDelta = new Vector2(50, 20);
        inventory.transform.position = new Vector3(100, 100);

        ExecuteEvents.Execute(inventory, pointer, ExecuteEvents.pointerEnterHandler);
        var hint = engine.activeHint;
        Assert.True(hint.activeSelf);
        Assert.Same(engine.transform, hint.transform.parent);
        Assert.Equal("Inventory", hint.GetComponent<BasicHintDisplay>().header.text);
        Assert.Equal("What the boat carries", hint.GetComponent<BasicHintDisplay>().text.text);
        // Right of the element and below it, 2 px apart.
        Assert.Equal(new Vector3(227, 48), hint.transform.position);

        ExecuteEvents.Execute(inventory, pointer, ExecuteEvents.pointerExitHandler);
        Assert.False(hint.activeSelf);
        Assert.Null(engine.activeHint);

        // Selecting it with a pad shows the same pooled tooltip; the build button's custom hint replaces it.
        EventSystem.current.SetSelectedGameObject(inventory);
        Assert.Same(hint, engine.activeHint);
        Assert.True(hint.activeSelf);
        ExecuteEvents.Execute(hud.buildingButton.gameObject, pointer, ExecuteEvents.pointerEnterHandler);
        var shown = engine.activeHint;
        Assert.False(hint.activeSelf);
        Assert.NotSame(hint, shown);
        EventSystem.current.SetSelectedGameObject(null);
        Assert.True(shown.activeSelf);

        // No room right or below at the canvas's corner: left of the element and above it.
        inventory.transform.position = new Vector3(750, 40);
        EventSystem.current.SetSelectedGameObject(inventory);
        Assert.Equal(new Vector3(623, 92), engine.activeHint.transform.position);
    }
}
