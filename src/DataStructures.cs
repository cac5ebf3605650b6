using UnityEngine;
using System;
using System.Diagnostics;

/// <summary>
/// Struct FPObjectPool
/// </summary>
[Serializable]
[DebuggerDisplay("FPObjectPool of type {name}; pool size = {poolSize}; has {activeListSize} active objects")]
public struct FPObjectPool
{
	/// <summary>
	/// The DebuggerDisplay label reads name, poolSize and activeListSize, so renaming those fields
	/// breaks the label.
	/// </summary>
	public Type type;
	public string 			name;
	
	public FPBaseObject[] list;
	public FPBaseObject[] activeList;
	public int[] stageListPos;
	public int activeListSize;
	public int poolSize;
	public int tempBufferSize;
	public int tempBufferPos;
	public int totalObjectCount;
}

/// <summary>
/// Struct FPItemSet
/// A set of items that the player has.
/// </summary>

[Serializable]
public struct FPItemSet
{
	/// <summary>
	/// Both are arrays, and a default FPItemSet holds null for each rather than empty arrays.
	/// </summary>
	public FPPowerup[] powerups;	// Active Powerups
	public byte[] activePotions; // Active Potions
}

/// <summary>
/// Struct FOFPlayerInput
/// </summary>
public struct FOFPlayerInput
{
	/// <summary>
	/// Not [Serializable], so Unity does not show or save it. All fields default to false, meaning
	/// no input.
	/// </summary>
	public bool up;
	public bool down;
	public bool left;
	public bool right;
	public bool jumpPress;
	public bool jumpHold;
	public bool confirm;
	public bool pause;
}

/// <summary>
/// Struct FPPlayerInput
/// </summary>
public struct FPPlayerInput
{
	/// <summary>
	/// All false by default, so default(FPPlayerInput) means no buttons down.
	/// </summary>
	public bool up;
	public bool down;
	public bool left;
	public bool right;
	public bool upPress;	// Ladder Input
	public bool downPress;
	public bool leftPress;	// Menus
	public bool rightPress;	// Menus
	public bool jumpPress;
	public bool jumpHold;
	public bool attackPress;
	public bool attackHold;
	public bool specialPress;
	public bool specialHold;
	public bool guardPress;
	public bool guardHold;
	public bool confirm;
	public bool cancel;
}

/// <summary>
/// Struct FPHitBox
/// </summary>
[Serializable]
public struct FPHitBox
{
	public float left;
	public float top;
	public float right;
	public float bottom;
	public bool enabled;
	public bool visible;
}

/// <summary>
/// Struct RotatedHitBox
/// </summary>
[Serializable]
public struct RotatedHitBox
{
	public FPHitBox hb;
	public float angle;
	public Vector2 position;
}

/// <summary>
/// Struct FPSensors
/// </summary>
public struct FPSensor
{
	/// <summary>
	/// Like the input structs, this has no [Serializable] and is runtime-only.
	/// </summary>
	public RaycastHit2D[] result;
	public Vector2 start;
	public Vector2 gripStart;
	public Vector2 end;
	public bool collision;
	public bool debugCollision;
}

/// <summary>
/// Struct FPStageCollectables
/// </summary>
[Serializable]
public struct FPStageCollectables
{
	/// <summary>
	/// length is stored apart from status.Length, and nothing here keeps the two equal.
	/// </summary>
	public int length;
	public byte[] status;
}

/// <summary>
/// Struct FPDialogHistory.
/// </summary>
[Serializable]
public struct FPDialogHistory
{
	public bool[] dialog;
}

/// <summary>
/// Struct TextLanguage
/// </summary>
[Serializable]
public struct TextLanguage
{
	public string[] paragraph;
}

/// <summary>
/// Struct FPResultsMenuSceneChange
/// </summary>
[Serializable]
public struct FPResultsMenuSceneChange
{
	public FPCharacterID character;
	public string scene;
	public int storyFlag;
	public int storyFlagValue;
}
