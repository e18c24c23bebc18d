// Stand-in for Unity's UI (UnityEngine.UI): Graphic, Image, Text, Selectable, Button, InputField, Shadow,
// Outline. Nothing is drawn or laid out; they hold their state. A Text's preferredWidth is estimated.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
        public Material material { get; set; }

        // Sprites here have no pixels, so there is no native size to apply.
        public virtual void SetNativeSize()
        {
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public enum Type
        {
            Simple,
            Sliced,
        }

        public Sprite sprite { get; set; }
        public Type type { get; set; }
        public float fillAmount { get; set; } = 1f;
    }

    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";
        public int fontSize { get; set; } = 14;

        // Half a font size per character.
        public float preferredWidth { get { return (text ?? "").Length * fontSize * 0.5f; } }
    }

    public class Selectable : MonoBehaviour
    {
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
    }

    public class InputField : Selectable
    {
        public string text { get; set; } = "";
    }

    public class Shadow : MonoBehaviour
    {
    }

    public class Outline : Shadow
    {
    }
}
