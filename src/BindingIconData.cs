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

        /// <summary>
        /// For example, spriteID "A" gives &lt;sprite name="A"&gt;.
        /// </summary>
        public string SpriteTag => $"<sprite name=\"{spriteID}\">";

        /// <summary>
        /// A null label or sprite ID falls back to the alias.
        /// </summary>
        public BindingIconData(TMP_SpriteAsset s, string a, string l, string _id)
        {
            sprites = s;
            incontrolAlias = a;
            label = l ?? a;
            spriteID = _id ?? a;
        }
    }
}
