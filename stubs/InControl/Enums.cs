// Stand-in for InControl's enums, with the members that src/ and the host name.
namespace InControl
{
    public enum Key
    {
        None,
        LeftShift, LeftAlt, LeftCommand, LeftControl, RightShift, RightAlt, RightCommand, RightControl,
        Escape, F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        Key0, Key1, Key2, Key3, Key4, Key5, Key6, Key7, Key8, Key9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Backquote, Minus, Equals, Backspace, Tab, LeftBracket, RightBracket, Backslash, Semicolon, Quote,
        Return, Comma, Period, Slash, Space, Insert, Delete, Home, End, PageUp, PageDown,
        LeftArrow, RightArrow, UpArrow, DownArrow,
    }

    public enum Mouse
    {
        /// <summary>
        /// This stub names only two mouse buttons and the four motion directions; InControl's Mouse
        /// enum also has the middle button, the scroll wheel and further buttons.
        /// </summary>
        None, LeftButton, RightButton, NegativeX, PositiveX, NegativeY, PositiveY,
    }

    public enum InputControlType
    {
        None,
        LeftStickUp, LeftStickDown, LeftStickLeft, LeftStickRight,
        RightStickUp, RightStickDown, RightStickLeft, RightStickRight,
        DPadUp, DPadDown, DPadLeft, DPadRight,
        LeftTrigger, RightTrigger, LeftBumper, RightBumper,
        Action1, Action2, Action3, Action4,
        System, Options, Create, Command, LeftCommand, RightCommand,
    }

    public enum InputDeviceClass
    {
        Unknown, Controller, Keyboard, Mouse,
    }

    public enum InputDeviceStyle
    {
        Unknown, Xbox360, XboxOne, XboxSeriesX, PlayStation3, PlayStation4, PlayStation5, PlayStationVita, PlayStationMove,
    }

    public enum BindingSourceType
    {
        None, DeviceBindingSource, KeyBindingSource, MouseBindingSource,
    }

    public enum BindingSourceRejectionType
    {
        None, DuplicateBindingOnAction, DuplicateBindingOnActionSet,
    }
}
