// Stand-in for UnityEngine.UI (Graphic, Text, Image, Selectable, Button, Toggle, Navigation,
// ColorBlock) and for UnityEngine's Canvas and CanvasGroup. Components keep the values set on
// them; Button and Toggle react to submit (EventSystem.Submit / ExecuteEvents).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public sealed class Canvas : Behaviour { }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;
        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
        public bool interactable = true;
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = new Color(1f, 1f, 1f, 1f);
        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
    }

    public class Text : Graphic
    {
        [SerializeField] string m_Text = "";
        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }

    public class Image : Graphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;
        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
    }

    [Serializable]
    public struct Navigation
    {
        public Selectable selectOnUp { get; set; }
        public Selectable selectOnDown { get; set; }
        public Selectable selectOnLeft { get; set; }
        public Selectable selectOnRight { get; set; }
    }

    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor { get; set; }
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] Navigation m_Navigation;
        [SerializeField] ColorBlock m_Colors = new ColorBlock { normalColor = new Color(1f, 1f, 1f, 1f) };
        [SerializeField] bool m_Interactable = true;
        [SerializeField] Graphic m_TargetGraphic;
        [SerializeField] bool m_TargetGraphicSet;

        public Navigation navigation { get { return m_Navigation; } set { m_Navigation = value; } }
        public ColorBlock colors { get { return m_Colors; } set { m_Colors = value; } }
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

        // Unset, this is the object's own Graphic, which the editor assigns when the component is added.
        public Graphic targetGraphic {
            get { return m_TargetGraphicSet ? m_TargetGraphic : GetComponent<Graphic>(); }
            set { m_TargetGraphic = value; m_TargetGraphicSet = true; }
        }
        public Image image {
            get { return targetGraphic as Image; }
            set { targetGraphic = value; }
        }

        // interactable, and no enclosing CanvasGroup forbids interaction.
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (Transform t = transform; t != null; t = t.parent) {
                CanvasGroup g = t.GetComponent<CanvasGroup>();
                // Every enclosing CanvasGroup is checked up to the root; this CanvasGroup has no
                // ignoreParentGroups, which in Unity ends the walk at that group.
                if (g != null && g.enabled && !g.interactable) return false;
            }
            return true;
        }

        public virtual void Select()
        {
            EventSystem es = EventSystem.current;
            if (es != null && es.currentSelectedGameObject != gameObject)
                es.SetSelectedGameObject(gameObject);
        }
    }

    public class Button : Selectable, ISubmitHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        void Press()
        {
            if (!IsActive() || !IsInteractable()) return;
            onClick.Invoke();
        }

        /// <summary>
        /// Only invokes onClick; Unity's Button also plays its pressed colour transition after a
        /// submit.
        /// </summary>
        public virtual void OnSubmit(BaseEventData eventData) { Press(); }
    }

    public class Toggle : Selectable, ISubmitHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField] bool m_IsOn = true;

        // Setting a new value invokes onValueChanged with it.
        public bool isOn {
            get { return m_IsOn; }
            set {
                if (m_IsOn == value) return;
                m_IsOn = value;
                onValueChanged.Invoke(m_IsOn);
            }
        }

        void InternalToggle()
        {
            if (!IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }

        public virtual void OnSubmit(BaseEventData eventData) { InternalToggle(); }
    }
}
