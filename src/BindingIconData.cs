/*
 * Holds one binding's sprite asset, input alias, display label and sprite name, and builds the
 * TextMeshPro sprite tag that shows it.
 */
using System;
using TMPro;

namespace polymorphic
{
    [Serializable]
    public struct BindingIconData
    {
        public TMP_SpriteAsset sprites;

        public string incontrolAlias;

        public string label;

        public string spriteID;

        public string SpriteTag => $"<sprite name=\"{spriteID}\">";

        public BindingIconData(TMP_SpriteAsset _sprites, string _alias, string _label, string _spriteID)
        {
            sprites = _sprites;
            incontrolAlias = _alias;
            // A null label or sprite ID falls back to the alias.
            label = _label ?? _alias;
            spriteID = _spriteID ?? _alias;
        }
    }
}
