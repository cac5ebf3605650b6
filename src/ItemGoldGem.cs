using UnityEngine;

public class ItemGoldGem : ItemPickup {

	public static int classID = -1;
	[HideInInspector] public int collectableID;

	// Use this for initialization
	void Start () {
		SetUpPickup();
		classID = FPStage.RegisterObjectType(this, this.GetType(), 4);
		objectID = classID;
	}

	/// <summary>
	/// Resets all static variables.
	/// </summary>
	public override void ResetStaticVars(){
		base.ResetStaticVars();
		classID = -1;
	}

	/// <summary>
	/// A gold gem from the pool belongs to no box until the box that throws it says so.
	/// </summary>
	public override void ObjectCreated(){
		base.ObjectCreated();
		collectableID = 0;
	}

	/// <summary>
	/// Marks the stage collectable as taken, so its box only gives crystals from now on, and counts
	/// the gem. collectableID is 1-based; 0 means the gem belongs to no box. The total stops at 99.
	/// </summary>
	protected override void Collect(FPPlayer player){
		if(collectableID > 0){
			int stage = FPStage.currentStage.stageID;
			FPSaveManager.stageCollectables[stage].status = FPSaveManager.ExpandByteArray(FPSaveManager.stageCollectables[stage].status, collectableID + 1);
			FPSaveManager.stageCollectables[stage].status[collectableID - 1] = 1;
		}
		FPSaveManager.totalGoldGems = Mathf.Min(FPSaveManager.totalGoldGems + 1, 99);
	}
}
