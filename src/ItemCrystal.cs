using UnityEngine;

public class ItemCrystal : ItemPickup {

	public static int classID = -1;

	// Use this for initialization
	void Start () {
		SetUpPickup();
		classID = FPStage.RegisterObjectType(this, this.GetType(), 64);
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
		FPSaveManager.AddCrystal(player);
	}
}
