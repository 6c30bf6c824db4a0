/*
 * Builds a lookup from input alias to icon data for on-screen binding prompts. Designers fill
 * three tables, keyed by gamepad, keyboard and mouse enums, with a label and a sprite name for
 * each entry. Each OnValidate rebuilds iconData from those tables, keyed by the enum member's
 * name. GetIconData then looks up an alias and, for controller devices, swaps in the Xbox or
 * PlayStation sprite asset that matches the device style.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using InControl;

namespace polymorphic
{
    [CreateAssetMenu(fileName = "BindingIconLookup", menuName = "poly/Database/Binding Icons")]
    public class BindingIcons : SerializedScriptableObject
    {
        [SerializeField]
        private TMP_SpriteAsset keyboardIcons;

        [SerializeField]
        private TMP_SpriteAsset mouseIcons;

        [SerializeField]
        private TMP_SpriteAsset xboxIcons;

        [SerializeField]
        private TMP_SpriteAsset psIcons;

        [SerializeField]
        private Dictionary<InputControlType, BindingLabels> gamepadEntries = new();

        [SerializeField]
        private Dictionary<Key, BindingLabels> keyboardEntries = new();

        [SerializeField]
        private Dictionary<Mouse, BindingLabels> mouseEntries = new();

        /// <summary>
        /// Rebuilt from the three tables on every OnValidate, so edits made here directly do not
        /// last; callers pass these keys as the alias to GetIconData.
        /// </summary>
        [SerializeField]
        private Dictionary<string, BindingIconData> iconData = new();

        [SerializeField]
        private bool editData;

        private void OnValidate()
        {
            UpdateEntries();
        }

        [Serializable]
        private struct BindingLabels
        {
            public string label;
            public string spriteID;
        }

        private void UpdateEntries()
        {
            // Clearing first drops aliases that were removed from the source tables.
            iconData.Clear();
            foreach (var kvp in gamepadEntries)
            {
                // An alias already present is skipped, so when two enums share a member name the
                // gamepad entry wins over keyboard, and keyboard wins over mouse.
                if (!iconData.ContainsKey(kvp.Key.ToString()))
                {
                    // The sprite asset is left null here; GetIconData fills it in per lookup from
                    // the controller style.
                    iconData.Add(kvp.Key.ToString(),
                        new BindingIconData(null, kvp.Key.ToString(), kvp.Value.label, kvp.Value.spriteID));
                }
            }

            foreach (var kvp in keyboardEntries)
            {
                if (!iconData.ContainsKey(kvp.Key.ToString()))
                {
                    iconData.Add(kvp.Key.ToString(),
                        new BindingIconData(keyboardIcons, kvp.Key.ToString(), kvp.Value.label, kvp.Value.spriteID));
                }
            }

            foreach (var kvp in mouseEntries)
            {
                if (!iconData.ContainsKey(kvp.Key.ToString()))
                {
                    iconData.Add(kvp.Key.ToString(),
                        new BindingIconData(mouseIcons, kvp.Key.ToString(), kvp.Value.label, kvp.Value.spriteID));
                }
            }
        }

        public BindingIconData GetIconData(string alias, InputDeviceClass[] deviceClasses,
            InputDeviceStyle style = InputDeviceStyle.Unknown)
        {
            var d = new BindingIconData();
            Log.Info(this, $"Fetching icon for {alias}: {deviceClasses} - {style}", Log.Source.UI, Log.Color.White);

            // A missing alias returns a default struct with every field null.
            if (!iconData.ContainsKey(alias))
            {
                Log.Info(this, "No icon with key " + alias + " found", Log.Source.UI, Log.Color.White);
                return d;
            }

            // d is a copy of the stored struct, so replacing its sprites below leaves iconData
            // unchanged.
            d = iconData[alias];
            // Only the controller class swaps sprites; keyboard and mouse data keep the asset set
            // in UpdateEntries.
            if (deviceClasses.Contains(InputDeviceClass.Controller))
            {
                d.sprites = ControllerSprites(style);
            }

            return d;
        }

        /// <summary>
        /// Xbox 360, One and Series X map to xboxIcons, and the five PlayStation styles map to
        /// psIcons. Any other style gives null, including Unknown, which is GetIconData's default,
        /// so a controller lookup without a style returns no sprite asset.
        /// </summary>
        private TMP_SpriteAsset ControllerSprites(InputDeviceStyle style)
        {
            TMP_SpriteAsset t;
            switch (style)
            {
                case InputDeviceStyle.Xbox360:
                    t = xboxIcons;
                    break;
                case InputDeviceStyle.XboxOne:
                    t = xboxIcons;
                    break;
                case InputDeviceStyle.XboxSeriesX:
                    t = xboxIcons;
                    break;
                case InputDeviceStyle.PlayStation3:
                    t = psIcons;
                    break;
                case InputDeviceStyle.PlayStation4:
                    t = psIcons;
                    break;
                case InputDeviceStyle.PlayStation5:
                    t = psIcons;
                    break;
                case InputDeviceStyle.PlayStationMove:
                    t = psIcons;
                    break;
                case InputDeviceStyle.PlayStationVita:
                    t = psIcons;
                    break;
                default:
                    t = default;
                    break;
            }

            return t;
        }
    }
}
