// Stand-in for the input-manager library (InputControl, KeyMapping and the input kinds); only the keyboard is read.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using UnityEngine;

public enum Joystick { AllJoysticks, Joystick1, Joystick2, Joystick3, Joystick4, Joystick5, Joystick6, Joystick7, Joystick8, Joystick9, Joystick10, Joystick11 }

public enum JoystickAxis
{
	Axis1Positive, Axis1Negative, Axis2Positive, Axis2Negative, Axis3Positive, Axis3Negative, Axis4Positive, Axis4Negative,
	Axis5Positive, Axis5Negative, Axis6Positive, Axis6Negative, Axis7Positive, Axis7Negative, Axis8Positive, Axis8Negative
}

public enum JoystickButton { Button1, Button2, Button3, Button4, Button5, Button6, Button7, Button8, Button9, Button10, Button11, Button12 }

public static class InputControl
{
	public static float joystickThreshold = 0.2f;

	private static readonly List<KeyMapping> keys = new List<KeyMapping>();

	// Setting a name again changes that mapping's inputs and returns the same mapping.
	public static KeyMapping setKey(string name, CustomInput primary, CustomInput secondary, CustomInput third)
	{
		KeyMapping key = keys.Find(k => k.name == name);
		if (key == null) keys.Add(key = new KeyMapping(name));
		key.primaryInput = primary;
		key.secondaryInput = secondary;
		key.thirdInput = third;
		return key;
	}

	public static KeyMapping setKey(string name, KeyCode primary, CustomInput secondary, KeyCode third) =>
		setKey(name, new KeyboardInput(primary), secondary, new KeyboardInput(third));

	public static KeyMapping setKey(string name, CustomInput primary, CustomInput secondary, KeyCode third) =>
		setKey(name, primary, secondary, new KeyboardInput(third));

	public static KeyMapping setKey(string name, KeyCode primary, CustomInput secondary, CustomInput third) =>
		setKey(name, new KeyboardInput(primary), secondary, third);

	public static KeyMapping setKey(string name, CustomInput primary, KeyCode secondary, KeyCode third) =>
		setKey(name, primary, new KeyboardInput(secondary), new KeyboardInput(third));

	public static Axis setAxis(string name, KeyMapping negative, KeyMapping positive) => new Axis(name, negative, positive);

	public static ReadOnlyCollection<KeyMapping> getKeysList() => keys.AsReadOnly();

	public static bool GetButton(KeyMapping key, bool exactKeyModifiers = false) => Check(key, exactKeyModifiers, false);

	public static bool GetButtonDown(KeyMapping key, bool exactKeyModifiers = false) => Check(key, exactKeyModifiers, true);

	// -1, 0 or 1: no analogue device here.
	public static float GetAxis(Axis axis) => (GetButton(axis.positive) ? 1f : 0f) - (GetButton(axis.negative) ? 1f : 0f);

	private static bool Check(KeyMapping key, bool exactKeyModifiers, bool down)
	{
		foreach (CustomInput input in new[] { key.primaryInput, key.secondaryInput, key.thirdInput })
		{
			if (input != null && (down ? input.IsPressedDown(exactKeyModifiers) : input.IsPressed(exactKeyModifiers)))
			{
				key.lastInputDevice = input is JoystickInput ? InputDevice.Joystick : InputDevice.KeyboardAndMouse;
				return true;
			}
		}
		return false;
	}
}

public class KeyMapping
{
	public string name;
	public CustomInput primaryInput;
	public CustomInput secondaryInput;
	public CustomInput thirdInput;
	public InputDevice lastInputDevice;

	public KeyMapping(string name) { this.name = name; }
}

public class Axis
{
	public string name;
	public KeyMapping negative;
	public KeyMapping positive;

	public Axis(string name, KeyMapping negative, KeyMapping positive)
	{
		this.name = name;
		this.negative = negative;
		this.positive = positive;
	}
}

// An input prints as its modifiers ("Ctrl+", "Alt+", "Shift+") followed by its own name; FromString reads that back.
public abstract class CustomInput
{
	public KeyModifier modifiers;

	public abstract bool IsPressed(bool exactKeyModifiers = false);

	public abstract bool IsPressedDown(bool exactKeyModifiers = false);

	public override bool Equals(object obj) => obj is CustomInput other && other.ToString() == ToString();

	public override int GetHashCode() => ToString().GetHashCode();

	protected string WithModifiers(string text) =>
		((modifiers & KeyModifier.Ctrl) != 0 ? "Ctrl+" : "") + ((modifiers & KeyModifier.Alt) != 0 ? "Alt+" : "") +
		((modifiers & KeyModifier.Shift) != 0 ? "Shift+" : "") + text;

	protected static KeyModifier ReadModifiers(ref string text)
	{
		KeyModifier m = KeyModifier.NoModifier;
		if (text.StartsWith("Ctrl+")) { m |= KeyModifier.Ctrl; text = text.Substring(5); }
		if (text.StartsWith("Alt+")) { m |= KeyModifier.Alt; text = text.Substring(4); }
		if (text.StartsWith("Shift+")) { m |= KeyModifier.Shift; text = text.Substring(6); }
		return m;
	}

	protected bool ModifiersHeld(bool exact)
	{
		KeyModifier held = (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl) ? KeyModifier.Ctrl : 0) |
			(Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt) ? KeyModifier.Alt : 0) |
			(Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift) ? KeyModifier.Shift : 0);
		return exact ? held == modifiers : (held & modifiers) == modifiers;
	}
}

public class KeyboardInput : CustomInput
{
	public KeyCode key;

	public KeyboardInput(KeyCode key = KeyCode.None, KeyModifier modifiers = KeyModifier.NoModifier)
	{
		this.key = key;
		this.modifiers = modifiers;
	}

	public override bool IsPressed(bool exactKeyModifiers = false) =>
		key != KeyCode.None && Input.GetKey(key) && ModifiersHeld(exactKeyModifiers);

	public override bool IsPressedDown(bool exactKeyModifiers = false) =>
		key != KeyCode.None && Input.GetKeyDown(key) && ModifiersHeld(exactKeyModifiers);

	// The arrows print as "Up", "Down", "Left", "Right"; every other key by its KeyCode name.
	public override string ToString()
	{
		switch (key)
		{
			case KeyCode.UpArrow: return WithModifiers("Up");
			case KeyCode.DownArrow: return WithModifiers("Down");
			case KeyCode.LeftArrow: return WithModifiers("Left");
			case KeyCode.RightArrow: return WithModifiers("Right");
			default: return WithModifiers(key.ToString());
		}
	}

	public static KeyboardInput FromString(string value)
	{
		KeyModifier m = ReadModifiers(ref value);
		switch (value)
		{
			case "Up": return new KeyboardInput(KeyCode.UpArrow, m);
			case "Down": return new KeyboardInput(KeyCode.DownArrow, m);
			case "Left": return new KeyboardInput(KeyCode.LeftArrow, m);
			case "Right": return new KeyboardInput(KeyCode.RightArrow, m);
		}
		if (!Enum.IsDefined(typeof(KeyCode), value)) return null;
		return new KeyboardInput((KeyCode)Enum.Parse(typeof(KeyCode), value), m);
	}
}

// "Joystick Axis 2 (-)", "Joystick Button 10"; a single joystick adds its number: "Joystick 1 Button 3".
public class JoystickInput : CustomInput
{
	private static readonly Regex pattern = new Regex(@"^Joystick (?:(\d+) )?(?:Axis (\d+) \(([+-])\)|Button (\d+))$");

	public bool isAxis;
	public JoystickAxis axis;
	public JoystickButton button;
	public Joystick joystick;

	public JoystickInput(JoystickAxis axis, Joystick joystick = Joystick.AllJoysticks, KeyModifier modifiers = KeyModifier.NoModifier)
	{
		isAxis = true;
		this.axis = axis;
		this.joystick = joystick;
		this.modifiers = modifiers;
	}

	public JoystickInput(JoystickButton button, Joystick joystick = Joystick.AllJoysticks, KeyModifier modifiers = KeyModifier.NoModifier)
	{
		this.button = button;
		this.joystick = joystick;
		this.modifiers = modifiers;
	}

	// No joystick is attached here.
	public override bool IsPressed(bool exactKeyModifiers = false) => false;

	public override bool IsPressedDown(bool exactKeyModifiers = false) => false;

	public override string ToString()
	{
		string pad = joystick == Joystick.AllJoysticks ? "Joystick " : "Joystick " + (int)joystick + " ";
		if (!isAxis) return WithModifiers(pad + "Button " + ((int)button + 1));
		return WithModifiers(pad + "Axis " + ((int)axis / 2 + 1) + ((int)axis % 2 == 0 ? " (+)" : " (-)"));
	}

	public static JoystickInput FromString(string value)
	{
		KeyModifier m = ReadModifiers(ref value);
		Match match = pattern.Match(value);
		if (!match.Success) return null;
		Joystick joystick = Joystick.AllJoysticks;
		if (match.Groups[1].Success && !Enum.TryParse("Joystick" + match.Groups[1].Value, out joystick)) return null;
		if (match.Groups[4].Success)
		{
			if (!Enum.TryParse("Button" + match.Groups[4].Value, out JoystickButton button)) return null;
			return new JoystickInput(button, joystick, m);
		}
		string axisName = "Axis" + match.Groups[2].Value + (match.Groups[3].Value == "+" ? "Positive" : "Negative");
		if (!Enum.TryParse(axisName, out JoystickAxis axis)) return null;
		return new JoystickInput(axis, joystick, m);
	}
}

// "Mouse Button 1" is the left button, 2 the right, 3 the middle, then the additional ones.
public class MouseInput : CustomInput
{
	private static readonly Regex pattern = new Regex(@"^Mouse Button (\d+)$");

	public MouseButton button;

	public MouseInput(MouseButton button, KeyModifier modifiers = KeyModifier.NoModifier)
	{
		this.button = button;
		this.modifiers = modifiers;
	}

	// No mouse is read here.
	public override bool IsPressed(bool exactKeyModifiers = false) => false;

	public override bool IsPressedDown(bool exactKeyModifiers = false) => false;

	public override string ToString() => WithModifiers("Mouse Button " + ((int)button + 1));

	public static MouseInput FromString(string value)
	{
		KeyModifier m = ReadModifiers(ref value);
		Match match = pattern.Match(value);
		if (!match.Success || !int.TryParse(match.Groups[1].Value, out int n) || !Enum.IsDefined(typeof(MouseButton), n - 1)) return null;
		return new MouseInput((MouseButton)(n - 1), m);
	}
}
