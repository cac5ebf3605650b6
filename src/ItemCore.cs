using UnityEngine;

public class ItemCore : ItemPickup {

	public static int classID = -1;

	// Use this for initialization
	void Start () {
		SetUpPickup();
		classID = FPStage.RegisterObjectType(this, this.GetType(), 8);
		objectID = classID;
	}

	/// <summary>
	/// Resets all static variables.
	/// </summary>
	public override void ResetStaticVars(){
		base.ResetStaticVars();
		classID = -1;
	}

	protected override void Collect(FPPlayer player){
		// The stage's cores are added to the save's total by the results screen.
		player.cores += 1;
	}
}
