// Stand-in for the game's menus (global namespace): options, windows and their system, the menu,
// the start menu's controller poll, the player's input and the settings window.
using System.Collections.Generic;
using Pigeon.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;

/// <summary>A settings row: the value it shows, the one it shows again when enabled, and the player's change.</summary>
public class Option : MonoBehaviour
{
    public float value;
    public float defaultValue;
    public UnityEvent<float> applyValue = new();

    private void OnEnable() => value = defaultValue;

    /// <summary>The player's change; rows that limit their values override it.</summary>
    public virtual void Change(float newValue)
    {
        value = newValue;
        applyValue.Invoke(value);
    }
}

public class OptionsContainer : MonoBehaviour
{
    public RectTransform container;
}

public class Window : MonoBehaviour
{
    public WindowSystem WindowSystem { get; internal set; }
}

public class WindowSystem : MonoBehaviour
{
    private readonly List<Window> _open = new();

    public int Count => _open.Count;

    public void OpenWindow(Window window) => Show(window);

    public void OpenOverlayWindow(Window window) => Show(window);

    public void CloseWindow(Window window)
    {
        if (_open.Remove(window)) window.gameObject.SetActive(false);
    }

    public bool CloseTop()
    {
        if (_open.Count == 0) return false;
        CloseWindow(_open[_open.Count - 1]);
        return true;
    }

    public void CloseAll(bool forceClose)
    {
        while (_open.Count > 0) CloseWindow(_open[_open.Count - 1]);
    }

    private void Show(Window window)
    {
        _open.Remove(window);
        _open.Add(window);
        window.WindowSystem = this;
        window.gameObject.SetActive(true);
    }
}

public class Menu : MonoBehaviour
{
    public static Menu Instance;

    private void Awake() => Instance = this;

    public void Open(bool instantOpen) => gameObject.SetActive(true);

    public void Close()
    {
        GetComponent<WindowSystem>().CloseAll(true);
        gameObject.SetActive(false);
    }
}

public class StartMenu : Window
{
    public const float MoveThreshold = 0.5f;
    public Window settingsWindow;
    public float lastYInput;
    public int selection;

    // The controller poll: a stick moved past the threshold since the last sample moves the selection.
    private void Update()
    {
        var y = PlayerInput.Device == PlayerInput.DeviceType.Controller
            ? PlayerInput.Controls.Menu.Move.ReadValue<Vector2>().y
            : 0f;
        if (y - lastYInput > MoveThreshold) selection--;
        else if (lastYInput - y > MoveThreshold) selection++;
        lastYInput = y;
    }
}

public static class PlayerInput
{
    public enum DeviceType { KeyboardMouse, Controller }

    public static DeviceType Device;
    public static readonly ControlSet Controls = new();

    public sealed class ControlSet
    {
        public readonly MenuActions Menu = new();
    }

    public sealed class MenuActions
    {
        public readonly InputAction Move = new();
        public readonly InputAction Cancel = new();
        public readonly InputAction Close = new();
    }
}

/// <summary>The settings window, with the layout the game's prefab gives it built in code.</summary>
public class PlayerOptions : Window
{
    public static readonly string[] SectionNames = { "Controls", "Gameplay", "Graphics", "Audio" };
    public RectTransform[] sections;
    public DefaultButton[] sectionButtons;
    public float[] sectionPositions;

    private void Awake()
    {
        var screen = Build.Child("SettingsScreen", transform);
        var buttons = Build.Child("SectionButtons", transform);
        sections = new RectTransform[SectionNames.Length];
        sectionButtons = new DefaultButton[SectionNames.Length];
        sectionPositions = new float[SectionNames.Length];
        for (var i = 0; i < SectionNames.Length; i++)
        {
            var section = sections[i] = Build.Child(SectionNames[i], screen);
            var content = Build.Child("Content", section);
            content.sizeDelta = new Vector2(1200f, 0f);
            section.gameObject.AddComponent<OptionsContainer>().container = content;
            for (var row = 0; row <= i % 2; row++)
                Build.Child($"{SectionNames[i]} option {row + 1}", content, 60f).gameObject.AddComponent<Option>();

            var button = sectionButtons[i] = Build.Button(SectionNames[i], buttons.transform, SectionNames[i].ToUpperInvariant());
            ((RectTransform)button.transform).anchoredPosition = new Vector2(0f, 0f - 70f * i);
            button.OnClickUp.AddPersistentCall(this, nameof(SetSection), i);
        }

        var confirm = Build.Child("ConfirmScreen", screen);
        confirm.gameObject.AddComponent<Image>();
        Build.Text("Text", confirm, "Start the game?");
        Build.Child("Timer", confirm);
        foreach (var (name, caption) in new[] { ("Y", "YES"), ("N", "NO") })
            Build.Child("Outline", Build.Button(name, confirm, caption).transform).gameObject.AddComponent<BevelRectOutline>();
        confirm.gameObject.SetActive(false);

        new Sprite { name = "RefreshIcon" };
        new Sprite { name = "wrench" };
    }

    private void Start() => SetSection(0);

    private void Update()
    {
        if (PlayerInput.Controls.Menu.Cancel.WasPressedThisFrame()) TryClose();
    }

    public void SetSection(int index)
    {
        for (var i = 0; i < sections.Length; i++)
            sections[i].gameObject.SetActive(i == index);
    }

    public bool TryClose()
    {
        var system = WindowSystem;
        system.CloseWindow(this);
        if (system.Count == 0 && Menu.Instance != null) Menu.Instance.Close();
        return true;
    }
}
