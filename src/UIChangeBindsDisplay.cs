/*
 * Keeps on-screen prompt texts in step with the current input device by copying text and sprite
 * assets from source texts into target texts. Two dictionaries pair each target text with its
 * source: one for mouse and keyboard, one for gamepads. Both sets are refreshed when the component
 * is enabled. After Start, each change of last-used device refreshes the gamepad set with the
 * sprite asset for the controller's style. It refreshes the mouse and keyboard set without a
 * sprite override.
 */
using System.Collections.Generic;
using UnityEngine;
using InControl;
using TMPro;

namespace polymorphic
{
    public class UIChangeBindsDisplay : Sirenix.OdinInspector.SerializedMonoBehaviour
    {
        // The Key Value Pairs The Keys are the Text you are swapping out Values are the Text you are replacing with
        [SerializeField] Dictionary<TextMeshProUGUI, TextMeshProUGUI> mkbThings = new Dictionary<TextMeshProUGUI, TextMeshProUGUI>();
        [SerializeField] Dictionary<TextMeshProUGUI, TextMeshProUGUI> gamePadThings = new Dictionary<TextMeshProUGUI, TextMeshProUGUI>();
        
        [SerializeField] TMP_SpriteAsset xboxSprites;
        [SerializeField] TMP_SpriteAsset psSprites;
        [SerializeField] TMP_SpriteAsset switchSprites;
        
        private void OnEnable()
        {
            UpdateIcons(mkbThings);
            UpdateIcons(gamePadThings);
        }

        private void Start()
        {
            // Subscribed in Start and removed only in OnDestroy, so the handler keeps firing while
            // the component is disabled.
            PlayerInput.MenuBindings().OnLastInputDeviceChanged += UpdateIconsOnDeviceChange;
        }
        
        private void OnDestroy()
        {
            PlayerInput.MenuBindings().OnLastInputDeviceChanged -= UpdateIconsOnDeviceChange;
        }

        private void UpdateIconsOnBindChange()
        {
        }
        
        private void UpdateIconsOnDeviceChange(BindingSourceType device, InputDeviceStyle style)
        {
            if (device == BindingSourceType.DeviceBindingSource)
            {
                // Xbox and PlayStation styles get their own sprites; every other style falls back
                // to the Xbox set.
                TMP_SpriteAsset newSprite = style switch
                {
                    InputDeviceStyle.Xbox360 => xboxSprites,
                    InputDeviceStyle.XboxOne => xboxSprites,
                    InputDeviceStyle.XboxSeriesX => xboxSprites,
                    InputDeviceStyle.PlayStation4 => psSprites,
                    InputDeviceStyle.PlayStation5 => psSprites,
                    _ => xboxSprites
                };
                UpdateIcons(gamePadThings, newSprite);
            }
            else
            {
                UpdateIcons(mkbThings);
            }
        }
        
        private void UpdateIcons(Dictionary<TextMeshProUGUI, TextMeshProUGUI> target, TMP_SpriteAsset sprites = null)
        {
            foreach (var pair in target)
            {
                // With no source text, only the sprite asset is set, so a null sprites argument
                // clears the target's asset.
                if(pair.Value == null)
                {
                    pair.Key.spriteAsset = sprites;
                }
                else 
                {
                    // An explicit sprite asset wins. Otherwise the source's asset is copied if it
                    // has one, and the target keeps its own asset if neither exists. The text is
                    // copied in every case.
                    if (sprites != null)
                        pair.Key.spriteAsset = sprites;
                    else if (pair.Value.spriteAsset != null)
                        pair.Key.spriteAsset = pair.Value.spriteAsset;
                    
                    pair.Key.text = pair.Value.text;
                }
            }
        }

        private void UpdateOnlyControllerIcons(Dictionary<TextMeshProUGUI, TextMeshProUGUI>target, TMP_SpriteAsset sprites = null)
        {
           
        }
    }
}
