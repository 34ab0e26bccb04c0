/*
 * Builds a modal prompt by cloning the settings screen's ConfirmScreen, then reuses it either for
 * a three-way Save/Discard/Cancel choice or for a single confirm-or-cancel choice. Create clones
 * and rewires the template once and leaves it inactive. Show or ShowConfirmation later stores the
 * callbacks, restyles the buttons and opens it. Every button click, and the menu Cancel/Close
 * input, goes through Choose, which hides the popup and clears the callbacks before running the
 * chosen one. The static IsOpen flag is shared by all instances and follows whichever popup opened
 * or closed last.
 */
using MonoDetour;
using Pigeon.UI;
using System;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MycoModConfig;

public sealed class ModsConfirmPopup : MonoBehaviour
{
    private DefaultButton? _saveButton;
    private DefaultButton? _discardButton;
    private DefaultButton? _cancelButton;
    private TextMeshProUGUI? _text;
    /// <summary>
    /// Unscaled time before which Update ignores Cancel and Close, set 0.15 s past each Open.
    /// </summary>
    private float _ignoreInputUntil;
    /// <summary>
    /// Callbacks for the current prompt; Hide nulls all three, and ShowConfirmation leaves the
    /// discard and cancel ones null so Cancel only closes.
    /// </summary>
    private Action? _onSave;
    private Action? _onDiscard;
    private Action? _onCancel;

    public static bool IsOpen { get; private set; }

    private void Update()
    {
        // Unscaled time keeps the guard independent of Time.timeScale; opened at t=10.00, a Cancel
        // press counts again from t=10.15.
        if (!IsOpen || Time.unscaledTime < _ignoreInputUntil) return;
        // Either menu Cancel or Close goes through the cancel callback, which is null after
        // ShowConfirmation, so the popup then just hides.
        if (PlayerInput.Controls.Menu.Cancel.WasPressedThisFrame() ||
            PlayerInput.Controls.Menu.Close.WasPressedThisFrame())
            Choose(_onCancel);
    }

    /// <summary>
    /// Returns null when settingsRoot has no ConfirmScreen child; otherwise the clone is built
    /// under settingsRoot and left inactive until a Show call opens it.
    /// </summary>
    public static ModsConfirmPopup? Create(RectTransform settingsRoot)
    {
        var original = settingsRoot.Find("ConfirmScreen");
        if (original == null) return null;
        GameObject clone = Instantiate(original.gameObject, settingsRoot, false);
        clone.name = "ModsConfirmScreen";
        var popup = clone.AddComponent<ModsConfirmPopup>();
        popup.Build();
        clone.SetActive(false);
        return popup;
    }

    private void Build()
    {
        // SettingsScreen is inside BaseScreen's rounded padded rect, not the final
        // screen. A full-stretch child therefore leaves the BaseScreen corners exposed.
        RectTransform popupRect = (RectTransform)transform;
        // Zero-to-one anchors with zero offsets stretch the popup over its parent, and
        // SetAsLastSibling draws it above the settings content.
        popupRect.anchorMin = Vector2.zero;
        popupRect.anchorMax = Vector2.one;
        popupRect.pivot = new Vector2(0.5f, 0.5f);
        popupRect.anchoredPosition = Vector2.zero;
        popupRect.offsetMin = Vector2.zero;
        popupRect.offsetMax = Vector2.zero;
        transform.SetAsLastSibling();

        Image? image = GetComponent<Image>();
        if (image is not null)
        {
            // A near-opaque dark fill that also takes raycasts, so clicks do not reach the
            // settings controls behind it.
            image.color = new Color(0.03f, 0.03f, 0.03f, 0.92f);
            image.raycastTarget = true;
        }

        _text = transform.Find("Text")?.GetComponent<TextMeshProUGUI>();
        if (_text != null)
        {
            // The original text belongs to a StartGame-sized confirmation. Give the
            // three-choice modal its own measured text box so wrapping cannot draw over
            // the Save/Discard/Cancel row.
            RectTransform rt = _text.rectTransform;
            rt.anchorMin = new Vector2(0.5f, 0.5f);
            rt.anchorMax = new Vector2(0.5f, 0.5f);
            rt.pivot = new Vector2(0.5f, 0.5f);
            rt.sizeDelta = new Vector2(900f, 200f);
            rt.anchoredPosition = new Vector2(0f, 100f);
            _text.alignment = TextAlignmentOptions.Center;
        }

        Transform? timer = transform.Find("Timer");
        // The template's Timer is hidden because nothing here drives it.
        if (timer is not null) timer.gameObject.SetActive(false);

        // Y and N become Save at x -260 and Discard at x 0 in a row at y -100, and the Cancel
        // clone goes to x 260; centres 260 apart with 240-wide buttons leave a 20 gap.
        _saveButton = ConfigureButton(transform.Find("Y"), "SAVE", -260f, ModAccents.Save);
        _discardButton = ConfigureButton(transform.Find("N"), "DISCARD", 0f, ModAccents.Danger);
        if (_discardButton != null)
        {
            // Duplicating the styled Discard button is cleaner than asking private
            // Pigeon UI Init() code to create a cancel variant we cannot compile against.
            DefaultButton clone = Instantiate(_discardButton, transform, false);
            clone.gameObject.name = "CANCEL";
            _cancelButton = ConfigureButton(clone.transform, "CANCEL", 260f, Color.white);
        }

        // Listeners are attached last, after every button has been cleared, and read the callback
        // field at click time, so later Show calls change what each button does without rewiring.
        if (_saveButton != null) _saveButton.OnClickUp.AddListener(() => Choose(_onSave));
        if (_discardButton != null) _discardButton.OnClickUp.AddListener(() => Choose(_onDiscard));
        if (_cancelButton != null) _cancelButton.OnClickUp.AddListener(() => Choose(_onCancel));
    }

    private static DefaultButton? ConfigureButton(Transform buttonTransform, string label, float x, Color accent)
    {
        // Null when the child or its DefaultButton is missing; callers keep the null and skip that
        // button everywhere afterwards.
        if (buttonTransform == null) return null;
        DefaultButton? button = buttonTransform.GetComponent<DefaultButton>();
        if (button == null) return null;
        button.OnClickUp.RemoveAllListeners();
        ClearPersistentCalls(button.OnClickUp);

        RectTransform rt = (RectTransform)button.transform;
        rt.anchorMin = new Vector2(0.5f, 0.5f);
        rt.anchorMax = new Vector2(0.5f, 0.5f);
        rt.pivot = new Vector2(0.5f, 0.5f);
        rt.sizeDelta = new Vector2(240f, 64f);
        rt.anchoredPosition = new Vector2(x, -100f);

        if (button.SecondaryGraphic is TextMeshProUGUI text)
        {
            text.text = label;
            text.alignment = TextAlignmentOptions.Center;
            text.fontSize = 21f;
            text.raycastTarget = false;
        }

        ModAccents.Apply(button.gameObject, accent);
        return button;
    }

    // PlayerOptions prefabs can keep persistent listeners in addition to runtime ones,
    // even after RemoveAllListeners runs. Their wrappers reference destroyed menu state,
    // so strip both lists before connecting the temporary choices below.
    private static void ClearPersistentCalls(UnityEngine.Events.UnityEventBase evt)
    {
        // Reads UnityEventBase's private m_PersistentCalls and then its m_Calls; if either field
        // is absent or the result is not an IList, nothing is cleared.
        object? calls = typeof(UnityEngine.Events.UnityEventBase)
            .GetField("m_PersistentCalls", BindingFlags.Instance | BindingFlags.NonPublic)?
            .GetValue(evt);
        object? rawCalls = calls?.GetType()
            .GetField("m_Calls", BindingFlags.Instance | BindingFlags.NonPublic)?
            .GetValue(calls);
        if (rawCalls is System.Collections.IList list)
            list.Clear();
    }

    public void Show(string message, Action onSave, Action onDiscard, Action onCancel)
    {
        _onSave = onSave;
        _onDiscard = onDiscard;
        _onCancel = onCancel;
        // Every label and accent is reset, because ShowConfirmation may have left Save relabelled
        // in the danger colour and Discard hidden.
        SetButtonLabel(_saveButton, "SAVE");
        SetButtonLabel(_discardButton, "DISCARD");
        SetButtonLabel(_cancelButton, "CANCEL");
        SetAccent(_saveButton, ModAccents.Save);
        SetAccent(_discardButton, ModAccents.Danger);
        SetAccent(_cancelButton, Color.white);
        if (_saveButton != null) _saveButton.gameObject.SetActive(true);
        if (_discardButton != null) _discardButton.gameObject.SetActive(true);
        if (_cancelButton != null) _cancelButton.gameObject.SetActive(true);
        Open(message);
    }

    /// <summary>
    /// Single-choice variant: Save carries confirmLabel and the danger accent, and Discard is
    /// hidden.
    /// </summary>
    public void ShowConfirmation(string message, string confirmLabel, Action onConfirm)
    {
        _onSave = onConfirm;
        _onDiscard = null;
        _onCancel = null;
        SetButtonLabel(_saveButton, confirmLabel);
        SetButtonLabel(_cancelButton, "CANCEL");
        SetAccent(_saveButton, ModAccents.Danger);
        SetAccent(_cancelButton, Color.white);
        if (_saveButton != null) _saveButton.gameObject.SetActive(true);
        if (_discardButton != null) _discardButton.gameObject.SetActive(false);
        if (_cancelButton != null) _cancelButton.gameObject.SetActive(true);
        Open(message);
    }

    private void Open(string message)
    {
        if (_text != null) _text.text = message;
        gameObject.SetActive(true);
        IsOpen = true;
        // Starts the 0.15 s input guard that Update checks, and moves the popup in front of any
        // siblings added since Build.
        _ignoreInputUntil = Time.unscaledTime + 0.15f;
        transform.SetAsLastSibling();
    }

    private static void SetButtonLabel(DefaultButton? button, string label)
    {
        if (button?.SecondaryGraphic is TextMeshProUGUI text) text.text = label;
    }

    private static void SetAccent(DefaultButton? button, Color color)
    {
        if (button != null) ModAccents.Apply(button.gameObject, color);
    }

    private void Choose(Action? action)
    {
        // Hide runs first while the action is still held in the parameter, so a callback that
        // opens the popup again is not undone by the hide.
        Hide();
        action?.Invoke();
    }

    private void Hide()
    {
        // IsOpen is static, so this clears it for every instance.
        IsOpen = false;
        _onSave = null;
        _onDiscard = null;
        _onCancel = null;
        gameObject.SetActive(false);
    }
}
