/*
 * Wraps one menu control (arrow selector, button, slider, textbox or toggle) so that a MenuBase
 * parent can drive it. Hovering or the parent selects it, which shows the highlight, plays a clip
 * and raises OnSelected. Trigger and TriggerValueChange apply input, play clips and report the
 * result through OnValueChanged as a UIElementValue. Initialize must run first, because the
 * pointer handlers and binding setup use the stored parent. Elements named for a control binding
 * hook their PlayerAction into a BindingButton.
 */
using InControl;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using System.Linq;

namespace polymorphic
{
    public class UIElement : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        private enum ElementTargetType
        {
            None,
            ArrowSelect,
            Button,
            Slider,
            Textbox,
            Toggle
        }

        [SerializeField]
        private ElementTargetType targetType;

        [SerializeField]
        private Slider slider;

        [SerializeField]
        private InputField inputField;

        [SerializeField]
        private Toggle toggle;

        [SerializeField]
        private Button button;

        [SerializeField]
        private Button leftButton;

        [SerializeField]
        private Button rightButton;

        [SerializeField]
        private GameObject highlightIcon;

        [SerializeField]
        public TextMeshProUGUI valueText;

        [SerializeField]
        private Image valueImage;
        [SerializeField]
        private float incrementAmount = 0.05f;

        [SerializeField]
        private int arrowSelectMin = -1;

        [SerializeField]
        private int arrowSelectMax = 1;
        [SerializeField]
        private int valueInt;

        [SerializeField]
        public PlayerAction action;

        private InputDeviceClass[] deviceClasses = new InputDeviceClass[0];

        /// <summary>
        /// This flag gates selection, Trigger and TriggerValueChange; SetCanBeSelected changes it.
        /// </summary>
        private bool canBeSelected = true;
        public bool CanBeSelected => canBeSelected;

        public AudioObject selectedClips;
        public AudioObject triggeredClips;
        public AudioObject incrementClips;
        [HideInInspector] public AudioSource audioSource;

        [SerializeField]
        private UnityEvent OnTriggered;

        [SerializeField]
        private UnityEvent OnSelected;
        public UnityEvent<UIElementValue> OnValueChanged;

        private MenuBase parentMenu;
        private bool isSelected;

        public void Initialize(MenuBase parent)
        {
            parentMenu = parent;
            SetSelected(false);

            // deviceClasses starts empty, so binding setup runs here only once it holds at least
            // one class.
            if (deviceClasses.Length > 0)
            {
                InitializeButton(parent);
            }

            // Fetching the AudioSource after SetSelected(false) works, because deselecting plays
            // no clip.
            audioSource = GetComponent<AudioSource>();
        }

        public void InitializeButton(MenuBase parent)
        {
            parentMenu = parent;
            highlightIcon.SetActive(false);
            string elementPrefix = "ControlBind-";
            string elementName = gameObject.name;
            // The text after the prefix names the input action; an element called ControlBind-Jump
            // looks up the action named Jump.
            if (elementName.Contains(elementPrefix))
            {
                action = GameManager.Main.Settings.Input.Actions.FirstOrDefault(action =>
                    action.Name == elementName.Substring(elementPrefix.Length));

                if (action != null)
                {
                    var b = GetComponent<BindingButton>();
                    // This needs a BindingButton component and a parent that is a SettingsMenu;
                    // the cast throws for any other menu type.
                    b.Setup(action, parent.CanvasGroup, valueText, (SettingsMenu)parent, b.buttonBinding, deviceClasses);
                }
            }
        }

        public void OnPointerEnter(PointerEventData data)
        {
            // parentMenu.Controller must be a MenuController, or this cast throws.
            var menu = (MenuController)parentMenu.Controller;
            // Hover is ignored while a gamepad is in use or the menu is fading, so the mouse can't
            // take selection from the gamepad.
            if (parentMenu.Controller.IsUsingGamepad || menu.IsFading) return;
            parentMenu.SetElementSelected(this);
        }

        public void OnPointerExit(PointerEventData data)
        {
            // Leaving passes index -1 to the parent's index overload of SetElementSelected.
            parentMenu.SetElementSelected(-1);
        }

        public void SetCanBeSelected(bool b)
        {
            canBeSelected = b;
            // The highlight is only hidden on disabling; re-enabling leaves it off until the next
            // SetSelected(true).
            if (!canBeSelected)
                highlightIcon.SetActive(b);
        }

        public void SetSelected(bool b, bool initial = false)
        {
            // Disabled elements ignore every selection change, including deselection.
            if (!canBeSelected) return;
            isSelected = b;
            highlightIcon.SetActive(b);
            if (isSelected)
            {
                // initial=true skips the selection clip but still raises OnSelected.
                if (!initial)
                {
                    if (selectedClips)
                    {
                        selectedClips.Play(audioSource);
                    }
                }

                OnSelected?.Invoke();
            }
        }

        public void Trigger()
        {
            if (!canBeSelected) return;
            if (triggeredClips)
            {
                triggeredClips.Play(audioSource);
            }

            if (TryGetComponent(out BindingButton bb))
            {
                // Elements with a BindingButton also get SetListenOptions called before
                // OnTriggered fires.
                bb.SetListenOptions();
            }

            OnTriggered?.Invoke();
            Debug.Log("Triggered");
        }

        public void TriggerValueChange(int target)
        {
            Debug.Log("TriggerValueChange: " + target);
            if (!canBeSelected) return;
            // Buttons and textboxes stop here. None has no case below, so it still raises
            // OnTriggered and sends an all-default value.
            if (targetType == ElementTargetType.Button || targetType == ElementTargetType.Textbox)
            {
                Log.Info(this, $"UIElement {targetType} does not react to value changes", Log.Source.UI, Log.Color.White);
                return;
            }
            switch (targetType)
            {
                case ElementTargetType.ArrowSelect:
                    // Positive targets play clip A, and zero or negative targets play clip B; the
                    // Toggle and Slider cases follow the same rule.
                    if (target > 0)
                    {
                        if (incrementClips)
                        {
                            incrementClips.Play(audioSource, false, ClipType.A);
                        }
                    }
                    else
                    {
                        if (incrementClips)
                        {
                            incrementClips.Play(audioSource, false, ClipType.B);
                        }
                    }

                    // For ArrowSelect, target is the new value, not a step: with the default range
                    // -1..1, a target of 3 stores 1 and a target of -5 stores -1.
                    valueInt = Mathf.Clamp(target, arrowSelectMin, arrowSelectMax);
                    break;
                // Toggle only plays a clip and never changes toggle.isOn here, so SendUpdatedValue
                // reports whatever state was set elsewhere, for example by SetValueToggle.
                case ElementTargetType.Toggle:
                    if (target > 0)
                    {
                        if (audioSource && incrementClips)
                        {
                            incrementClips.Play(audioSource, false, ClipType.A);
                        }
                    }
                    else
                    {
                        if (audioSource && incrementClips)
                        {
                            incrementClips.Play(audioSource, false, ClipType.B);
                        }
                    }
                    break;
                case ElementTargetType.Slider:
                    if (target > 0)
                    {
                        if (incrementClips)
                        {
                            incrementClips.Play(audioSource, false, ClipType.A);
                        }
                    }
                    else
                    {
                        if (incrementClips)
                        {
                            incrementClips.Play(audioSource, false, ClipType.B);
                        }
                    }

                    // For Slider, target is a step count: a target of -1 with incrementAmount 0.05
                    // lowers the value by 0.05. Unity's Slider clamps the result to its min and
                    // max.
                    slider.value += target * incrementAmount;
                    break;
            }

            OnTriggered?.Invoke();
            SendUpdatedValue();
        }

        public void SendUpdatedValue()
        {
            UIElementValue v = new();
            // Only the field for this element's type is filled; the rest keep their defaults.
            switch (targetType)
            {
                case ElementTargetType.Slider:
                    v.floatValue = slider.value;
                    break;
                case ElementTargetType.Toggle:
                    v.boolValue = toggle.isOn;
                    break;
                case ElementTargetType.Textbox:
                    v.stringValue = inputField.text;
                    break;
                case ElementTargetType.ArrowSelect:
                    v.intValue = valueInt;
                    break;
            }
            OnValueChanged?.Invoke(v);
        }

        public void SetValueText(string text)
        {
            valueText.text = text;
        }

        public void SetValueImage(Sprite sprite)
        {
            valueImage.sprite = sprite;
        }

        public void SetValueToggle(bool boolean)
        {
            toggle.isOn = boolean;
        }

        public void SetValueSlider(float target)
        {
            slider.value = target;
        }

    }
}
