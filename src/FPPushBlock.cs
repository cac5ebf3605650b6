using UnityEngine;

/// <summary>
/// Push block with no extra behaviour; it registers its own class ID.
/// </summary>
public class FPPushBlock : FPPushBlockBase {
	public static int classID = -1;

	// Use this for initialization
	void Start () {
		base.Start();
		classID = FPStage.RegisterObjectType(this, GetType(), 0); objectID = classID;
	}
	
	public override void ResetStaticVars() {
		base.ResetStaticVars();
		classID = -1;
	}
	
	// Update is called once per frame
	void Update () {
		base.Update();
	}
}
