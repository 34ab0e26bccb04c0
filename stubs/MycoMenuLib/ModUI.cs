// Stand-in for MycoMenuLib, the library of the game's native option rows: each row is a GameObject
// under its parent, named by its setting key, with a "Label" text and its height in sizeDelta.y.
using System;
using Pigeon.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MycoMenuLib
{
    public enum ModInputType { Standard, Password }

    public class InputFieldOptions
    {
        public bool ReadOnly;
        public ModInputType Type;
    }

    public class ConfigHoverInfo : MonoBehaviour
    {
        public string description;
        public bool customizeAnchor = true;
    }

    /// <summary>A slider: the value stays in range and is rounded to its digits (0 for whole numbers).</summary>
    public class ModSlider : Option
    {
        public float min, max;
        public int digits;

        public override void Change(float newValue) =>
            base.Change((float)Math.Round(Mathf.Clamp(newValue, min, max), digits, MidpointRounding.AwayFromZero));
    }

    /// <summary>A dropdown: the value is the index of the chosen item.</summary>
    public class ModDropdown : Option
    {
        public string[] items;
    }

    public class ModInputField : MonoBehaviour
    {
        public string text;
        public bool readOnly;
        public bool password;
        internal Action<string> onChanged;

        public string shownText => password ? new string('*', text.Length) : text;

        /// <summary>The player's edit; a read-only field refuses it.</summary>
        public bool Edit(string newText)
        {
            if (readOnly) return false;
            text = newText;
            onChanged?.Invoke(newText);
            return true;
        }
    }

    public class ModKeybind : MonoBehaviour
    {
        public string shownText;
        internal Action<KeyCode, KeyCode[]> take;

        /// <summary>The player binds a key, with the modifiers held with it.</summary>
        public void Take(KeyCode key, params KeyCode[] modifiers) => take(key, modifiers);
    }

    public static class ModUI
    {
        private const float RowHeight = 60f;

        private static GameObject Row(RectTransform parent, string key, string label, float height = RowHeight)
        {
            var row = Build.Child(key, parent, height);
            Build.Text("Label", row, label);
            return row.gameObject;
        }

        private static T OptionRow<T>(RectTransform parent, string key, string label, float value, Action<float> onChanged) where T : Option
        {
            var option = Row(parent, key, label).AddComponent<T>();
            option.value = option.defaultValue = value;
            option.applyValue.AddListener(v => onChanged(v));
            return option;
        }

        public static Option AddToggle(RectTransform parent, string key, string label, bool value, Action<bool> onChanged) =>
            OptionRow<Option>(parent, key, label, value ? 1f : 0f, v => onChanged(v >= 0.5f));

        public static ModDropdown AddDropdown(RectTransform parent, string key, string label, string[] items, int index, Action<int> onChanged)
        {
            var dropdown = OptionRow<ModDropdown>(parent, key, label, index, v => onChanged((int)v));
            dropdown.items = items;
            return dropdown;
        }

        public static ModSlider AddFloatSlider(RectTransform parent, string key, string label, float value, float min, float max, int digits, Action<float> onChanged) =>
            Slider(parent, key, label, value, min, max, digits, onChanged);

        public static ModSlider AddIntSlider(RectTransform parent, string key, string label, int value, int min, int max, Action<int> onChanged) =>
            Slider(parent, key, label, value, min, max, 0, v => onChanged((int)v));

        private static ModSlider Slider(RectTransform parent, string key, string label, float value, float min, float max, int digits, Action<float> onChanged)
        {
            var slider = OptionRow<ModSlider>(parent, key, label, value, onChanged);
            slider.min = min;
            slider.max = max;
            slider.digits = digits;
            return slider;
        }

        public static ModInputField AddInput(RectTransform parent, string key, string label, string value, InputFieldOptions options, Action<string> onChanged)
        {
            var input = Row(parent, key, label).AddComponent<ModInputField>();
            input.text = value ?? "";
            input.readOnly = options.ReadOnly;
            input.password = options.Type == ModInputType.Password;
            input.onChanged = onChanged;
            return input;
        }

        public static ModInputField AddTextInput(RectTransform parent, string key, string label, string value, Action<string> onChanged) =>
            AddInput(parent, key, label, value, new InputFieldOptions(), onChanged);

        public static ModKeybind AddKeybind<T>(RectTransform parent, string key, string label, T value,
            Func<KeyCode, KeyCode[], T> build, Func<T, string> format, Action<T> onChanged)
        {
            var keybind = Row(parent, key, label).AddComponent<ModKeybind>();
            keybind.shownText = format(value);
            keybind.take = (mainKey, modifiers) =>
            {
                var bound = build(mainKey, modifiers);
                keybind.shownText = format(bound);
                onChanged(bound);
            };
            return keybind;
        }

        public static GameObject AddCategory(RectTransform parent, string title) => Row(parent, "Category", title, 50f);

        public static GameObject AddDivider(RectTransform parent) => Build.Child("Divider", parent, 10f).gameObject;

        public static ConfigHoverInfo SetDescription(Component control, string description)
        {
            var info = control.GetComponent<ConfigHoverInfo>() ?? control.gameObject.AddComponent<ConfigHoverInfo>();
            info.description = description;
            return info;
        }

        /// <summary>A small button in the row's action slot, with its icon and an outline; a click calls onClick.</summary>
        public static GameObject AddRowAction(Component control, Sprite icon, int slot, Action onClick)
        {
            var button = Build.Child("Action " + slot, control.transform, 40f).gameObject.AddComponent<DefaultButton>();
            ((RectTransform)button.transform).anchoredPosition = new Vector2(-50f * (slot + 1), 0f);
            var image = Build.Child("Icon", button.transform).gameObject.AddComponent<Image>();
            image.sprite = icon;
            button.MainGraphic = image;
            Build.Child("Outline", button.transform).gameObject.AddComponent<BevelRectOutline>();
            button.OnClickUp.AddListener(() => onClick());
            return button.gameObject;
        }
    }
}
