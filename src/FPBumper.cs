/*
 * Makes a bumper that launches anything touching its collider directly away from its centre.
 * Players touching it are only launched once the bounce timer has run out. Each launch restarts
 * that timer, flashes the sprite, throws sparks and, for players, may drop a crystal. Qualifying
 * enemies are pushed on every Update, and the timer also drives a shrinking wobble of the scale.
 */
using System.Collections.Generic;
using UnityEngine;

public class FPBumper : MonoBehaviour {

	public float strength;
	public int crystals = 1;
	public Vector2 centerOffset;
	public AudioClip sfxBumper;
	private Collider2D colliderSpring;
	private float bounceTimer;
	private Renderer render;
	private List<FPBaseEnemy> useableEnemies;

	// Use this for initialization
	void Start () {
		colliderSpring = GetComponent<Collider2D>();
		render = GetComponent<Renderer>();
	}
	
	// Update is called once per frame
	void Update () {
        // Nothing moves while the stage is paused.
        if(FPStage.state == FPStageState.STATE_PAUSED) return;
		float bounceVal;
		if(bounceTimer <= 0f) {
			bounceVal = 0;
			FPBaseObject obj = null;
			while(FPStage.ForEach(FPPlayer.classID, ref obj))
			{
				FPPlayer p = (FPPlayer)obj;
				if(p.colliderGround == colliderSpring || p.colliderWall == colliderSpring || p.colliderRoof == colliderSpring) {
					// Knocked-out and ball states are kept; every other state becomes InAir.
					if(p.state != p.State_KO && p.state != p.State_KO_Recover && p.state != p.State_Ball && p.state != p.State_Ball_Inert) {
						p.state = new FPObjectState(p.State_InAir);
					}
					p.SetPlayerAnimation("Spring");
					p.jumpReleaseFlag = false;
					p.jumpAbilityFlag = false;
					p.boostCount = 0;
					p.targetGimmick = null;
					// Keeps FPBarTrigger from letting this player grab a bar until barTimer runs
					// out.
					p.barTimer = 10;
					PushObject(obj);
					// Each player launch uses up one crystal until the count reaches zero.
					if(crystals > 0) {
						crystals--;
						ItemCrystal cr = (ItemCrystal)FPStage.CreateStageObject(ItemCrystal.classID, transform.position.x, transform.position.y);
						cr.state = new FPObjectState(cr.State_ReleasedInAir);
					}
				}
			}
		} else {
			bounceTimer -= FPStage.deltaTime;
			// Decaying wobble: at bounceTimer 8, sin(400°) ≈ 0.64 times 8 times 0.035 gives a
			// scale of about 1.18, which shrinks to 1 as the timer ends.
			bounceVal = Mathf.Sin(Mathf.Deg2Rad * bounceTimer * 50) * bounceTimer * 0.035f;
			if(bounceTimer <= 0) {
				render.material = FPResources.material[FPResources.MATERIAL_DEFAULT];
			}
		}

		useableEnemies = new List<FPBaseEnemy>();
		List<FPBaseEnemy> stageEnemies = FPStage.GetActiveEnemies(true, false);
		if(stageEnemies != null) {
			foreach(FPBaseEnemy o in stageEnemies) {
				// Only enemies at positive x with physics enabled and health left can be pushed;
				// they ignore the bounce timer.
				if (o.position.x > 0 && o.enablePhysics && o.health > 0) {
					useableEnemies.Add(o);
				}
			}
		}
		if(useableEnemies != null) {
			for(int i = 0; i < useableEnemies.Count; i++) {
				FPBaseEnemy enemy = useableEnemies[i];
				if(enemy != null) {
					if(enemy.colliderGround == colliderSpring || enemy.colliderWall == colliderSpring || enemy.colliderRoof == colliderSpring) {
						PushObject(enemy);
					}
				}
			}
		}
		transform.localScale = new Vector3(bounceVal+1, bounceVal+1, 1);
	}
	
	void PushObject(FPBaseObject o)
	{
		if(o.onGround) {
			o.angle = 0;
			o.velocity.x = o.groundVel;
			o.onGround = false;
		}
		bounceTimer = 8;
		render.material = FPResources.material[FPResources.MATERIAL_LOWFLASH];
		// Four sparks fly out diagonally at 45, 135, 225 and 315 degrees.
		for(int i = 0; i < 4; i++) {
			Spark spark = (Spark)FPStage.CreateStageObject(Spark.classID, transform.position.x, transform.position.y);
			spark.velocity.x = Mathf.Cos(Mathf.Deg2Rad * (i * 90f + 45f)) * 20f;
			spark.velocity.y = Mathf.Sin(Mathf.Deg2Rad * (i * 90f + 45f)) * 20f;
		}
		FPAudio.PlaySfx(sfxBumper);
		// The angle points from the object to the bumper's offset centre; negating strength sends
		// the object the opposite way, away from the centre.
		float angle = Mathf.Atan2(transform.position.y + centerOffset.y - o.position.y, transform.position.x + centerOffset.x - o.position.x);
		o.velocity.x = Mathf.Cos(angle) * -strength;
		o.velocity.y = Mathf.Sin(angle) * -strength;
	}
}
