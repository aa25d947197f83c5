// Stand-in for Unity's uGUI controls (UnityEngine.UI.Selectable, Button, Toggle, Slider, Dropdown, InputField): they keep
// their values, raise their events when the values change and answer pointer events as uGUI does; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        private Graphic targetGraphicValue;

        public bool interactable { get; set; } = true;

        // As in a control made in the editor, the target graphic is the object's own graphic; on a placeholder object,
        // whose art is missing, a blank image stands in for it.
        public Graphic targetGraphic
        {
            get
            {
                if (targetGraphicValue == null)
                {
                    targetGraphicValue = GetComponent<Graphic>();
                    if (targetGraphicValue == null && gameObject.placeholder)
                    {
                        targetGraphicValue = gameObject.AddComponent<Image>();
                    }
                }
                return targetGraphicValue;
            }
            set { targetGraphicValue = value; }
        }

        public Image image { get { return targetGraphic as Image; } set { targetGraphic = value; } }
        // So is its animator; on a placeholder object a blank one stands in for it.
        public Animator animator { get { return GetComponent<Animator>() ?? (gameObject.placeholder ? gameObject.AddComponent<Animator>() : null); } }

        public virtual bool IsInteractable()
        {
            return interactable && CanvasGroup.Allows(gameObject, false);
        }

        // A press only changes how the control looks, and nothing is drawn here.
        public virtual void OnPointerDown(PointerEventData eventData)
        {
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable())
            {
                onClick.Invoke();
            }
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        private bool isOnValue;

        public ToggleEvent onValueChanged = new ToggleEvent();
        public ToggleGroup group { get; set; }

        // In a group, one toggle is on at a time: turning one on turns the others off; the last one on stays on unless
        // the group allows none.
        public bool isOn
        {
            get { return isOnValue; }
            set
            {
                var others = group == null ? new Toggle[0] : Array.FindAll(FindObjectsOfType<Toggle>(), t => t != this && t.group == group);
                if (!value && group != null && !group.allowSwitchOff && !Array.Exists(others, t => t.isOn)) return;
                if (isOnValue != value)
                {
                    isOnValue = value;
                    onValueChanged.Invoke(value);
                }
                if (value) foreach (var other in others) other.isOn = false;
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable())
            {
                isOn = !isOn;
            }
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff { get; set; }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Slider : Selectable, IDragHandler
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        private float valueValue;
        private float maxValueValue = 1f;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        public float minValue { get; set; }
        public float maxValue { get { return maxValueValue; } set { maxValueValue = value; this.value = valueValue; } }

        public float value
        {
            get { return valueValue; }
            set
            {
                var clamped = Mathf.Clamp(value, minValue, maxValue);
                if (valueValue != clamped)
                {
                    valueValue = clamped;
                    onValueChanged.Invoke(clamped);
                }
            }
        }

        // A press or a drag puts the value where the pointer is along the slider's width.
        public override void OnPointerDown(PointerEventData eventData)
        {
            MoveTo(eventData);
        }

        public void OnDrag(PointerEventData eventData)
        {
            MoveTo(eventData);
        }

        private void MoveTo(PointerEventData eventData)
        {
            var canvas = GetComponentInParent<Canvas>();
            var rectTransform = (RectTransform)transform;
            Vector2 local;
            if (IsActive() && IsInteractable() && RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, eventData.position, canvas != null ? canvas.worldCamera : null, out local))
            {
                value = Mathf.Lerp(minValue, maxValue, Mathf.InverseLerp(rectTransform.rect.xMin, rectTransform.rect.xMax, local.x));
            }
        }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public OptionData(string text)
            {
                this.text = text;
            }

            public string text { get; set; }
        }

        public class DropdownEvent : UnityEvent<int>
        {
        }

        private int valueValue;
        private Text captionTextValue;

        public List<OptionData> options { get; } = new List<OptionData>();
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();
        public Text captionText { get { return captionTextValue; } set { captionTextValue = value; RefreshShownValue(); } }

        public int value
        {
            get { return valueValue; }
            set
            {
                var clamped = options.Count == 0 ? 0 : Math.Clamp(value, 0, options.Count - 1);
                if (valueValue != clamped)
                {
                    valueValue = clamped;
                    RefreshShownValue();
                    onValueChanged.Invoke(clamped);
                }
            }
        }

        public void AddOptions(List<string> options)
        {
            foreach (var option in options)
            {
                this.options.Add(new OptionData(option));
            }
            RefreshShownValue();
        }

        public void ClearOptions()
        {
            options.Clear();
            valueValue = 0;
            RefreshShownValue();
        }

        public void RefreshShownValue()
        {
            if (captionTextValue != null)
            {
                captionTextValue.text = valueValue < options.Count ? options[valueValue].text : "";
            }
        }
    }

    public class InputField : Selectable
    {
        public string text { get; set; } = "";
    }
}
