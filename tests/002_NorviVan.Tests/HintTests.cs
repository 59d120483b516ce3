using System;
using NorviVan;
using NorviVan.UI;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.U2D;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Controller detection with its button prompts, and tooltips on UI elements.
/// </summary>
public class HintTests
{
    const string XboxOne = "19002688-7406-4f4a-8340-8d25335406c8";

    static ButtonPressTooltip Prompt(string action, Action<ButtonPressTooltip> setup = null)
    {
        var go = TestScene.Inactive("Prompt");
        go.AddComponent<RectTransform>();
        go.AddComponent<Image>();
        var display = go.AddComponent<ButtonPressTooltipDisplay>();
        display.canvasGroup = go.AddComponent<CanvasGroup>();
        display.textHint = TestScene.Add<TextMeshProUGUI>("Key", go.transform, typeof(RectTransform));
        var prompt = go.AddComponent<ButtonPressTooltip>();
        prompt.actionName = action;
        prompt.spriteAtlas = new SpriteAtlas();
        setup?.Invoke(prompt);
        go.SetActive(true);
        return prompt;
    }

    static ControllerEngine Controllers()
    {
        TestScene.Begin();
        new GameObject("EventSystem", typeof(EventSystem));
        EngineHost.BindAction("Interact", ReInput.controllers.Keyboard, 101, "E");
        return SingletonTemplate<ControllerEngine>.instance;
    }

    [Fact]
    public void PromptShowsTheKeyOrThePadButtonOfTheControllerLastUsed()
    {
        var engine = Controllers();
        var prompt = Prompt("Interact");
        var display = prompt.GetComponent<ButtonPressTooltipDisplay>();
        var image = prompt.GetComponent<Image>();
        EngineHost.RunFrames(2);
        Assert.Equal(ControllerEngine.CONTROL_TYPE.MOUSE_AND_KEYBOARD, engine.activeControllerType[0]);
        Assert.Equal("E", display.textHint.text);
        Assert.True(display.textHint.enabled && image.enabled);

        // A press on a new Xbox One pad takes it over; its button has the Xbox 360 pad's picture.
        var pad = EngineHost.ConnectJoystick(new Guid(XboxOne));
        EngineHost.BindAction("Interact", pad, 6, "Button 6");
        EngineHost.InputDevice = ControllerType.Joystick;
        EngineHost.Press("UISubmit");
        EngineHost.RunFrames(2);
        Assert.Equal(ControllerEngine.CONTROL_TYPE.GAMEPAD, engine.activeControllerType[0]);
        Assert.Contains(pad, ReInput.players.GetPlayer(0).controllers.Joysticks);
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
        Assert.Equal("E", display.textHint.text);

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
        Controllers();
        var pad = EngineHost.ConnectJoystick(Guid.NewGuid());
        EngineHost.BindAction("Interact", pad, 6, "Button 6");
        var unknown = Prompt("Interact");
        var button = TestScene.Add<Button>("Button", null);
        var disabled = Prompt("Interact", p => p.hideWhenDisabled = button);
        var unselected = Prompt("Interact", p => { p.hideUnselected = true; p.selectionTarget = button.gameObject; });
        EngineHost.InputDevice = ControllerType.Joystick;
        EngineHost.Press("UISubmit");
        EngineHost.RunFrames(2);
        Assert.False(unknown.GetComponent<Image>().enabled);
        Assert.Null(unknown.GetComponent<ButtonPressTooltipDisplay>().currentSprite);

        Assert.Equal(1f, disabled.GetComponent<CanvasGroup>().alpha);
        button.interactable = false;
        EngineHost.RunFrame();
        Assert.Equal(0f, disabled.GetComponent<CanvasGroup>().alpha);

        // The prompt shows when its own object is the selection.
        Assert.Equal(0f, unselected.GetComponent<CanvasGroup>().alpha);
        EventSystem.current.SetSelectedGameObject(unselected.gameObject);
        EngineHost.RunFrame();
        Assert.Equal(1f, unselected.GetComponent<CanvasGroup>().alpha);
    }

    /// <summary>
    /// An 800×600 screen canvas and a 200×80 pooled tooltip.
    /// </summary>
    static TooltipEngine Tooltips()
    {
        TestScene.Begin();
        new GameObject("EventSystem", typeof(EventSystem));
        var canvas = TestScene.Inactive("Canvas");
        canvas.AddComponent<RectTransform>().sizeDelta = new Vector2(800, 600);
        canvas.transform.position = new Vector3(400, 300);
        var engine = canvas.AddComponent<TooltipEngine>();
        var prefab = EngineHost.NewPrefab("Tooltip", typeof(RectTransform), typeof(BasicHintDisplay));
        ((RectTransform)prefab.transform).sizeDelta = new Vector2(200, 80);
        var display = prefab.GetComponent<BasicHintDisplay>();
        display.header = TestScene.Add<TextMeshProUGUI>("Header", prefab.transform, typeof(RectTransform));
        display.text = TestScene.Add<TextMeshProUGUI>("Text", prefab.transform, typeof(RectTransform));
        engine.tooltipHintPrefab = prefab;
        canvas.SetActive(true);
        return engine;
    }

    static T Element<T>(TooltipEngine engine, Vector3 position) where T : UIHintBase
    {
        var element = TestScene.Add<T>("Element", engine.transform, typeof(RectTransform));
        ((RectTransform)element.transform).sizeDelta = new Vector2(50, 20);
        element.transform.position = position;
        return element;
    }

    [Fact]
    public void TooltipAppearsBesideTheHoveredOrSelectedElementAndGoesOnExit()
    {
        var engine = Tooltips();
        var net = Element<UITextHint>(engine, new Vector3(100, 100));
        net.tooltipName = "Net";
        net.tooltipDesc = "Catches fish";
        var pointer = new PointerEventData(EventSystem.current);

        ExecuteEvents.Execute(net.gameObject, pointer, ExecuteEvents.pointerEnterHandler);
        var hint = engine.activeHint;
        Assert.True(hint.activeSelf);
        Assert.Same(engine.transform, hint.transform.parent);
        Assert.Equal("Net", hint.GetComponent<BasicHintDisplay>().header.text);
        Assert.Equal("Catches fish", hint.GetComponent<BasicHintDisplay>().text.text);
        // Right of the element and below it, 2 px apart.
        Assert.Equal(new Vector3(227, 48), hint.transform.position);

        ExecuteEvents.Execute(net.gameObject, pointer, ExecuteEvents.pointerExitHandler);
        Assert.False(hint.activeSelf);
        Assert.Null(engine.activeHint);

        // Selecting it with a pad shows the same pooled tooltip; a custom hint replaces it.
        EventSystem.current.SetSelectedGameObject(net.gameObject);
        Assert.Same(hint, engine.activeHint);
        Assert.True(hint.activeSelf);
        var custom = Element<UIHint>(engine, new Vector3(300, 300));
        custom.prefab = EngineHost.NewPrefab("Custom", typeof(RectTransform));
        var shown = custom.ShowHint();
        Assert.False(hint.activeSelf);
        Assert.Same(shown, engine.activeHint);
        EventSystem.current.SetSelectedGameObject(null);
        Assert.True(shown.activeSelf);
    }

    [Fact]
    public void TooltipTurnsToTheOtherSideAtTheCanvasEdges()
    {
        var engine = Tooltips();
        var corner = Element<UITextHint>(engine, new Vector3(750, 40));
        var hint = corner.ShowHint();
        // No room right or below: left of the element and above it.
        Assert.Equal(new Vector3(623, 92), hint.transform.position);
    }
}
