/*
 * Carries a widget value; SettingsMenu reads floatValue from sliders, intValue from selectors and
 * boolValue from toggles.
 */
namespace polymorphic
{
    public struct UIElementValue
    {
        public float floatValue;
        public bool boolValue;
        public string stringValue;
        public int intValue;
    }
}
