using System;
using UnityEngine;

public class ProjectileEmitter : MonoBehaviour
{
	public Vector2 offset;						// position from 0,0
	[Header("Projectile Settings")]
	public float distanceToFire = 640f;			// maximum distance player is seen from
	public RuntimeAnimatorController projectileAnimator;
	public FPExplodeType explodeType;
	public int damageElementType = -1;          // do we use an element type against the players?
    public string faction;						// affiliation to other factions
	public Vector2 startSpeed;
	public Vector2 speedRange;
	public float delay = 60f;					// cooldown after shooting
	public int shotsPerFire = 1;				// clusters/barrages of shots per single firing event
	public float shotSpacing;					// time in-between shots inside a barrage of shots
    public AudioClip sfxExplode;

	private int shotsLeft;						// cluster/barrage tracker variable
	private float genericTimer;					// cooldown timer
	private bool active = true;					// stops shooting

	// Use this for initialization
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
    {
		// do things while stage is active
		if (FPStage.state != FPStageState.STATE_PAUSED && this.active == true)
		{
			// increment timer
			this.genericTimer += FPStage.deltaTime;

			// if we're in a cluster/barrage of shots, we should prioritize that
			if (this.shotsLeft > 0)
			{
				// Shots in a barrage are spaced by shotSpacing; the first one comes shotSpacing
				// after the barrage starts, and a spacing of zero fires one shot per frame.
				if (this.genericTimer >= this.shotSpacing)
				{
					// reset generic timer
					this.genericTimer = 0f;
					
					// create projectile
					this.Shoot();
					
					// count shots
                	this.shotsLeft -= 1;
				}
			}

			// shooting cooldown is over, resume shooting if player is in-range
			else if (this.genericTimer >= this.delay && FPStage.FindNearestPlayer(this.gameObject, this.distanceToFire) != null)
			{
				// reset generic timer
				this.genericTimer = 0f;
				
				// start barrage
                this.shotsLeft = this.shotsPerFire;
			}
		}
	}
	
	private void Shoot()
	{
		// create effect
		FPStage.CreateStageObject(WhiteBurst.classID, this.transform.position.x + this.offset.x, this.transform.position.y + this.offset.y);
		
		// create object
		ProjectileBasic projectile = (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID, this.transform.position.x + this.offset.x, this.transform.position.y + this.offset.y);
		projectile.animatorController = this.projectileAnimator;
		projectile.animator = projectile.GetComponent<Animator>();
		// The controller is set on the Animator directly because the pooled projectile may still
		// hold another emitter's controller.
		projectile.animator.runtimeAnimatorController = projectile.animatorController;
		projectile.direction = FPDirection.FACING_RIGHT;
		projectile.explodeType = this.explodeType;
		projectile.sfxExplode = this.sfxExplode;
		projectile.parentObject = null;
		projectile.faction = this.faction;
		projectile.damageElementType = this.damageElementType;

		// create velocity attributes
		projectile.velocity.x = this.startSpeed.x + UnityEngine.Random.Range(-this.speedRange.x, this.speedRange.x);
		projectile.velocity.y = this.startSpeed.y + UnityEngine.Random.Range(-this.speedRange.y, this.speedRange.y);
	}

	public void Stop()
	{
		// There is no way back; once stopped the emitter never shoots again, even halfway through
		// a barrage.
		this.active = false;
	}
}
