/// <summary>
/// Enum InputDevice
/// </summary>
public enum InputDevice
{
	Any,
	KeyboardAndMouse,
	Joystick
}

/// <summary>
/// Enum KeyModifier
/// </summary>
public enum KeyModifier
{
	/// <summary>
	/// Combinations are sums of Ctrl 1, Alt 2 and Shift 4, e.g. CtrlAltShift = 1 + 2 + 4 = 7.
	/// </summary>
	NoModifier = 0,
	Ctrl = 1,
	Alt = 2,
	Shift = 4,
	CtrlAlt = 3,
	CtrlShift = 5,
	AltShift = 6,
	CtrlAltShift = 7
}

/// <summary>
/// Enum MouseAxis
/// </summary>
public enum MouseAxis
{
	MouseLeft,
	MouseRight,
	MouseUp,
	MouseDown,
	WheelUp,
	WheelDown,
	None
}

/// <summary>
/// Enum MouseButton
/// </summary>
public enum MouseButton
{
	Left,
	Right,
	Middle,
	Additional1,
	Additional2,
	Additional3,
	Additional4,
	None
}
