// Stand-in for Unity's UI, TextMesh Pro and Input System packages (UnityEngine.UI, TMPro,
// UnityEngine.InputSystem): the fields the plug-in sets, kept but never drawn, and input a host sets.

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class VerticalLayoutGroup : MonoBehaviour
    {
        public RectOffset padding = new(0, 0, 0, 0);
        public float spacing;
        public TextAnchor childAlignment;
        public bool childControlWidth, childControlHeight, childForceExpandWidth, childForceExpandHeight;
    }
}

namespace TMPro
{
    public enum TextAlignmentOptions { Left, Center, Right }

    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text = "";
        public TextAlignmentOptions alignment;
        public float fontSize = 36f;

        // Nothing draws here, so there is no mesh to rebuild.
        public void ForceMeshUpdate() { }
    }
}

namespace UnityEngine.InputSystem
{
    public class InputAction
    {
        private object _value;
        private int _pressedFrame = -1;

        public T ReadValue<T>() where T : struct => _value is T value ? value : default;
        public bool WasPressedThisFrame() => _pressedFrame == Time.frameCount;

        /// <summary>For the host: the value the control holds from now on.</summary>
        public void SetValue(object value) => _value = value;

        /// <summary>For the host: a press that the next frame sees.</summary>
        public void Press() => _pressedFrame = Time.frameCount;
    }
}
