// Stand-in for Unity UI (uGUI): UnityEvent, the pointer event data, Graphic, Image, Text, Selectable and Button.
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke()
        {
            foreach (var call in listeners.ToArray()) call();
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour { }

    public class PointerEventData
    {
        public PointerEventData() { }
        public PointerEventData(EventSystem eventSystem) { }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;

        public virtual Color color { get => m_Color; set => m_Color = value; }
    }

    public class Image : Graphic
    {
        [SerializeField] private Sprite m_Sprite;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
    }

    public class Text : Graphic
    {
        [SerializeField] private string m_Text = "";

        public virtual string text { get => m_Text; set => m_Text = value; }
    }

    public struct ColorBlock
    {
        public Color pressedColor { get; set; }

        public static ColorBlock defaultColorBlock => new ColorBlock { pressedColor = new Color(200f / 255f, 200f / 255f, 200f / 255f, 1f) };
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private ColorBlock m_Colors = ColorBlock.defaultColorBlock;
        [SerializeField] private Graphic m_TargetGraphic;

        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public ColorBlock colors { get => m_Colors; set => m_Colors = value; }
        public Image image
        {
            get
            {
                var own = m_TargetGraphic as Image;
                return own != null ? own : GetComponent<Image>();
            }
            set => m_TargetGraphic = value;
        }

        /// <summary>
        /// Empty bodies: in this stub pointer down and up change no state and tint nothing, unlike
        /// Unity's Selectable, where they update the selection state and run its colour transition.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
    }

    public class Button : Selectable
    {
        private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        /// <summary>
        /// The pointer data is ignored, so any button's click fires; Unity's Button fires onClick
        /// only for the left button.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (gameObject.activeInHierarchy && enabled && interactable) m_OnClick.Invoke();
        }

        public class ButtonClickedEvent : UnityEvent { }
    }
}
