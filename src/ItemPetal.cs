using UnityEngine;

public class ItemPetal : ItemPickup {

	public static int classID = -1;

	// Use this for initialization
	void Start () {
		SetUpPickup();
		classID = FPStage.RegisterObjectType(this, this.GetType(), 16);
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
		// One petal heals one point of health, up to the player's maximum.
		player.health = Mathf.Min(player.health + 1f, player.healthMax);
	}
}
