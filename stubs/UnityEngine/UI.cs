// Stand-in for UnityEngine.UI (Unity uGUI), headless: controls keep plain state; their events really invoke listeners.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum TextAnchor { MiddleLeft = 3, MiddleCenter = 4 }

    // Draws a uGUI Graphic; nothing to draw headless.
    public class CanvasRenderer : Component
    {
    }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        private Material m_Material;
        public virtual Color color { get; set; } = Color.white;
        public virtual Material material { get { return m_Material ?? (m_Material = new Material()); } set { m_Material = value; } }
    }

    public class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        private string m_Text = "";
        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }

    public class Image : MaskableGraphic
    {
        private float m_FillAmount = 1f;
        public Sprite sprite { get; set; }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
    }

    public struct ColorBlock
    {
        public Color disabledColor;
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
        // Unity's default colours; the code reads the disabled one.
        public ColorBlock colors { get; set; } = new ColorBlock { disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f) };
        /// <summary>
        /// This finds an Image on the same object. Unity's Selectable.image is its target graphic
        /// cast to Image, which may sit on another object or be a different Image.
        /// </summary>
        public Image image => GetComponent(typeof(Image)) as Image;

        // Selection only moves keyboard focus: nothing headless.
        public void Select()
        {
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        private bool m_IsOn;
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        public bool isOn
        {
            get { return m_IsOn; }
            set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); }
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
    }

    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        private string m_Text = "";
        public int characterLimit { get; set; }
        // The Text that shows the field's value (the scene's child label); it follows every change.
        public Text textComponent { get; set; }
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        // The older name of the same event (Unity 5.0-5.2).
        public OnChangeEvent onValueChange { get { return onValueChanged; } set { onValueChanged = value; } }

        public string text
        {
            get { return m_Text; }
            set
            {
                string v = value ?? "";
                if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
                if (m_Text == v) return;
                m_Text = v;
                if (textComponent != null) textComponent.text = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class ScrollRect : UIBehaviour
    {
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        public TextAnchor childAlignment { get; set; }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }
}

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public float scaleFactor { get; set; } = 1f;
    }

    public class CanvasGroup : Component
    {
        private float m_Alpha = 1f;
        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
        public bool blocksRaycasts { get; set; } = true;
    }
}
