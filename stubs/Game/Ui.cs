// Stand-in for the game's UI widgets (Pigeon.UI): buttons and the graphics they tint.
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Pigeon.UI
{
    public class DefaultButton : MonoBehaviour
    {
        public UnityEvent OnClickUp = new();
        public Graphic MainGraphic;
        public Graphic SecondaryGraphic;
        public Color hoverColor;

        public void SetHoverColor(Color color) => hoverColor = color;
    }

    public class DoubleDefaultButton : MonoBehaviour
    {
        public Graphic MainGraphic;
    }

    public class Rect : Graphic { }

    public class BevelRectOutline : Graphic { }

    /// <summary>Builds plain UI objects for the stand-ins; not the game's.</summary>
    internal static class Build
    {
        internal static RectTransform Child(string name, Transform parent, float height = 0f)
        {
            var t = (RectTransform)new GameObject(name, typeof(RectTransform)).transform;
            t.SetParent(parent, false);
            t.sizeDelta = new Vector2(0f, height);
            return t;
        }

        internal static TextMeshProUGUI Text(string name, Transform parent, string text)
        {
            var label = Child(name, parent).gameObject.AddComponent<TextMeshProUGUI>();
            label.text = text;
            return label;
        }

        /// <summary>A button with a Rect as its MainGraphic and a caption as its SecondaryGraphic.</summary>
        internal static DefaultButton Button(string name, Transform parent, string caption)
        {
            var button = Child(name, parent).gameObject.AddComponent<DefaultButton>();
            button.MainGraphic = button.gameObject.AddComponent<Rect>();
            button.SecondaryGraphic = Text("Text", button.transform, caption);
            return button;
        }
    }
}
