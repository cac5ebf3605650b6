/*
 * Defines the game's named input bindings and the two movement axes built from them, and registers
 * default bindings with InputControl when the class is first used. The static constructor
 * registers each action with a keyboard key, a joystick input and a third input. It then builds
 * the vertical and horizontal axes from the direction bindings. Next it overlays any bindings
 * saved in the "controls" ini file, and last, on console modes, it registers the direction and
 * pause layouts again. save and load walk InputControl's key list and store each mapping's three
 * inputs under keys built from the mapping's name.
 */
using UnityEngine;

public static class Controls
{
	public struct Axes
	{
		public Axis vertical;
		public Axis horizontal;
	}

	public struct Buttons
	{
		public KeyMapping up;
		public KeyMapping down;
		public KeyMapping left;
		public KeyMapping right;
		public KeyMapping jump;           // Jump button
		public KeyMapping attack;         // Attack button
		public KeyMapping special;        // Special button
		public KeyMapping guard;          // Guard button
		public KeyMapping pause;
	}

	/// <summary>
	/// Holds the mappings returned by setKey; LoadConsoleControls can reassign some of these fields
	/// after startup.
	/// </summary>
	public static Buttons buttons;        // Button instance
	public static Axes axes;              // Axes instance

	/// <summary>
	/// Runs once, before the first use of any Controls member. The axes are built after the buttons
	/// they read, and load comes after every setKey call because it only updates mappings already
	/// in InputControl's list. The console layout is applied after the saved values are read.
	/// </summary>
	static Controls()
	{

//								NAME							KEYBOARD INPUT											JOYSTICK INPUT																						MOUSECONTROLS
		buttons.up 			= 	InputControl.setKey( "Up", 				KeyCode.UpArrow, 										new JoystickInput( 	JoystickAxis.Axis2Negative, 	Joystick.AllJoysticks, KeyModifier.NoModifier ),	KeyCode.W);
		buttons.down 		= 	InputControl.setKey( "Down",			KeyCode.DownArrow, 										new JoystickInput( 	JoystickAxis.Axis2Positive, 	Joystick.AllJoysticks, KeyModifier.NoModifier ), 	KeyCode.S);
		buttons.left 		= 	InputControl.setKey( "Left",			KeyCode.LeftArrow, 										new JoystickInput( 	JoystickAxis.Axis1Negative, 	Joystick.AllJoysticks, KeyModifier.NoModifier ), 	KeyCode.A);
		buttons.right 		= 	InputControl.setKey( "Right", 			KeyCode.RightArrow, 									new JoystickInput( 	JoystickAxis.Axis1Positive, 	Joystick.AllJoysticks, KeyModifier.NoModifier ), 	KeyCode.D);
		buttons.jump 		= 	InputControl.setKey( "Jump", 			KeyCode.Z,												new JoystickInput( 	JoystickButton.Button2, 	Joystick.AllJoysticks, KeyModifier.NoModifier ),	new MouseInput( MouseButton.Right, KeyModifier.NoModifier ) );
		buttons.attack 		= 	InputControl.setKey( "Attack", 			KeyCode.X, 												new JoystickInput( 	JoystickButton.Button1, 	Joystick.AllJoysticks, KeyModifier.NoModifier ),	new MouseInput( MouseButton.Left, KeyModifier.NoModifier ) );
		buttons.special 	= 	InputControl.setKey( "Special", 		KeyCode.C, 												new JoystickInput( 	JoystickButton.Button3, 	Joystick.AllJoysticks, KeyModifier.NoModifier ),	new MouseInput( MouseButton.Middle, KeyModifier.NoModifier ) );
		// Guard and Pause get KeyCode.None as their third input, so they have no mouse or extra
		// key by default.
		buttons.guard 		= 	InputControl.setKey( "Guard", 			KeyCode.Space,								 			new JoystickInput( 	JoystickButton.Button4, 	Joystick.AllJoysticks, KeyModifier.NoModifier ),	KeyCode.None );
		buttons.pause		=	InputControl.setKey( "Pause", 			KeyCode.Return, 										new JoystickInput( 	JoystickButton.Button10, 	Joystick.AllJoysticks, KeyModifier.NoModifier ),	KeyCode.None );

		// Set up input axes
		axes.vertical = InputControl.setAxis( "Vertical", buttons.down, buttons.up );
		axes.horizontal = InputControl.setAxis( "Horizontal", buttons.left, buttons.right );

		// Only saved entries that are not empty replace the defaults set above.
		load();
		LoadConsoleControls();
	}

	/// <summary>
	/// The body is empty, but calling any static member makes the runtime run the static
	/// constructor first, so calling this is enough to set up all bindings.
	/// </summary>
	public static void init()
	{
	}
	/// <summary>
	/// Writes three entries for each registered mapping, using the text of each input. For example,
	/// a mapping named "Jump" produces "Controls.Jump.primary", "Controls.Jump.secondary" and
	/// "Controls.Jump.third". The text must be something customInputFromString can read back.
	/// </summary>
	public static void save()
	{
		System.Collections.ObjectModel.ReadOnlyCollection<KeyMapping> keyMappings = InputControl.getKeysList();

		IniFile controlsSettings = new IniFile( "controls" );
		
		foreach ( KeyMapping key in keyMappings )
		{
			controlsSettings.Set( "Controls." + key.name + ".primary", key.primaryInput.ToString() );
			controlsSettings.Set( "Controls." + key.name + ".secondary", key.secondaryInput.ToString() );
			controlsSettings.Set( "Controls." + key.name + ".third", key.thirdInput.ToString() );
        }

        controlsSettings.Save("controls");
	}
	/// <summary>
	/// Reads the same keys that save writes. An entry equal to string.Empty leaves that slot at its
	/// current value, so a missing entry keeps the default.
	/// </summary>
	public static void load()
	{
		System.Collections.ObjectModel.ReadOnlyCollection<KeyMapping> keyMappings = InputControl.getKeysList();

        IniFile controlsSettings = new IniFile("controls");
		controlsSettings.Load("controls");

		foreach ( KeyMapping key in keyMappings )
		{
			string readInput = "";

			readInput = controlsSettings.Get("Controls." + key.name + ".primary");
			if ( readInput != string.Empty ) key.primaryInput = customInputFromString( readInput );
			readInput = controlsSettings.Get("Controls." + key.name + ".secondary");
			if ( readInput != string.Empty ) key.secondaryInput = customInputFromString( readInput );
			readInput = controlsSettings.Get("Controls." + key.name + ".third");
			if ( readInput != string.Empty ) key.thirdInput = customInputFromString( readInput );
        }
	}

	/// <summary>
	/// For the Microsoft, Nintendo and Sony modes, joystick inputs become primary, axes 7 and 8
	/// become secondary, and the arrow keys become third. Pause uses Button10 first and Return
	/// third. Any other mode leaves the bindings unchanged.
	/// </summary>
	public static void LoadConsoleControls()
	{
		switch ( FPSaveManager.consoleMode )
		{
		case FPConsoleMode.MICROSOFT:
		case FPConsoleMode.NINTENDO:
		case FPConsoleMode.SONY:
			buttons.up 			= 	InputControl.setKey( "Up", 				new JoystickInput( 	JoystickAxis.Axis2Negative, Joystick.AllJoysticks, KeyModifier.NoModifier ), 	new JoystickInput( 	JoystickAxis.Axis8Positive, 	Joystick.AllJoysticks, KeyModifier.NoModifier ),	KeyCode.UpArrow);
			buttons.down 		= 	InputControl.setKey( "Down",			new JoystickInput( 	JoystickAxis.Axis2Positive, Joystick.AllJoysticks, KeyModifier.NoModifier ), 	new JoystickInput( 	JoystickAxis.Axis8Negative, 	Joystick.AllJoysticks, KeyModifier.NoModifier ), 	KeyCode.DownArrow);
			buttons.left 		= 	InputControl.setKey( "Left",			new JoystickInput( 	JoystickAxis.Axis1Negative, Joystick.AllJoysticks, KeyModifier.NoModifier ), 	new JoystickInput( 	JoystickAxis.Axis7Negative, 	Joystick.AllJoysticks, KeyModifier.NoModifier ), 	KeyCode.LeftArrow);
			buttons.right 		= 	InputControl.setKey( "Right", 			new JoystickInput( 	JoystickAxis.Axis1Positive, Joystick.AllJoysticks, KeyModifier.NoModifier ), 	new JoystickInput( 	JoystickAxis.Axis7Positive, 	Joystick.AllJoysticks, KeyModifier.NoModifier ), 	KeyCode.RightArrow);
			buttons.pause		=	InputControl.setKey( "Pause", 			new JoystickInput( 	JoystickButton.Button10, 	Joystick.AllJoysticks, KeyModifier.NoModifier ), 	KeyCode.None, KeyCode.Return );
			break;
		}
	}

	/// <summary>
	/// Tries the joystick, mouse and keyboard formats in that order and returns the first parser's
	/// non-null result, or null if none of them accepts the text.
	/// </summary>
	private static CustomInput customInputFromString( string value )
	{
		CustomInput result = JoystickInput.FromString(value);
		if ( result != null ) return result;
		result = MouseInput.FromString(value);
		if ( result != null ) return result;
		result = KeyboardInput.FromString(value);
		if ( result != null ) return result;
		return null;
	}
}
