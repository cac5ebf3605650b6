/// <summary>
/// Struct FPMenuInput. Filled each frame by FPStage.UpdateMenuInput; the plain direction flags
/// fire once and then on auto-repeat, the Hold flags stay set while the button is down.
/// </summary>
public struct FPMenuInput
{
	/// <summary>
	/// One repeat counter per direction, indexed left, right, up, down. Menus create the array in
	/// Start, so default(FPMenuInput) has none.
	/// </summary>
	public float[] autoTimer;
	public bool up;
	public bool down;
	public bool left;
	public bool right;
	public bool upHold;
	public bool downHold;
	public bool leftHold;
	public bool rightHold;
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
	public bool pause;
}
