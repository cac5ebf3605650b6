using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Weak point whose lost health is passed to parentObject. Once KO it ignores all further damage.
/// </summary>
public class BossWeakpoint : FPBaseEnemy
{
	public static int classID = -1;

	// Remaining time for the damage flash on this weakpoint
	[HideInInspector]
	public float flashTime;

	// Determines whether this weakpoint is flashing
	private bool flashing;

	// Whether or not this weakpoint is full destroyed
	[HideInInspector]
	public bool KO;

	// Initial health that this weakpoint has on Start - handles transfer to parent object
	[HideInInspector]
	public float initialHealth;

	// parentObject to transfer damage to (if applicable, otherwise leave as null)
	public FPBaseEnemy parentObject;

	// List of damage actions invoked when this weakpoint is damaged
	public List<FPObjectState> damageActions = new List<FPObjectState>();

	// SFX made when damaged
	public AudioClip sfxBlock;
	
	// SFX made when destroyed/KO
	public AudioClip sfxKO;
	
	[HideInInspector]
	public Renderer render;

	private void Start()
	{
		// Baseline for measuring lost health. TransferDamageToParentObject lowers it to the
		// current health after each transfer.
		initialHealth = health;
		render = GetComponentInParent<Renderer>();
		
		base.Start();
		
		classID = FPStage.RegisterObjectType(this, GetType());
		objectID = classID;
	}

	public override void ResetStaticVars()
	{
		base.ResetStaticVars();

		classID = -1;
	}

	public override bool CheckCustomDamageInstanceRegisteringConditions(CustomDamageInstance cdi)
	{
		bool valid = true;
		
		// Damage instances are refused while invincibility remains.
		if (invincibility > 0.0f) 
			valid = false;

		return valid;
	}
	
	private void Update()
	{
		if (!FPStage.objectsRegistered)
			return;
		
		// Returning here freezes the invincibility and flash timers while paused.
		if (FPStage.state == FPStageState.STATE_PAUSED) 
			return;

		if (invincibility > 0.0f)
		{
			invincibility -= FPStage.deltaTime;
		}
		
		if (!KO)
		{
			// Hitbox detection
			switch (DamageCheck())
			{
				case DAMAGED:
					flashTime = 2.0f;
					foreach (FPObjectState damageAction in damageActions)
						damageAction.Invoke();
					break;
				case BLOCKED:
					FPAudio.PlaySfx(sfxBlock);
					break;
				case KILLED:
					flashTime = 2.0f;
					FPAudio.PlaySfx(sfxKO);
					KO = true;
					break;
				case FROZEN:
					// This result costs a fixed 10 health and can KO the weakpoint here.
					health -= 10.0f;
					if (health <= 0)
					{
						badgeNeera = true;
						flashTime = 2.0f;
						FPAudio.PlaySfx(sfxKO);
						KO = true;
					}
					FPAudio.PlaySfx(FPAudio.SFX_HIT_DEEP);
					break;
			}

			// Clamped before the transfer so the parent loses at most what this weakpoint had
			// left: initialHealth 10 and health -5 pass 10, not 15.
			if (health < 0.0f) health = 0.0f;
			
			TransferDamageToParentObject();
		}

		// Flash white to indicate that this weakpoint has been damaged!
		if (this != null)
		{
			// Runs only while flashTime is above 0 and below 3. A value of 3 or more neither
			// flashes nor counts down.
			if (flashTime > 0.0f && flashTime < 3.0f && GetComponentInParent<Renderer>() != null)
			{
				flashTime -= FPStage.deltaTime;
				if (!flashing)
				{
					render.material = FPResources.material[FPResources.MATERIAL_LOWFLASH];
					flashing = true;
				}
			}
			else if (flashing && GetComponentInParent<Renderer>() != null)
			{
				render.material = FPResources.material[FPResources.MATERIAL_DEFAULT];
				flashing = false;
			}
		}
	}

	public override int ApplyDamageDirectly(float damage, FPBaseObject damageSource = null, string faction = null, float attackEnemyInvTime = 0.0f, bool ignoreInvincibility = true,
        float invincibilityToDealDamageLimit = 0.0f, Vector2 attackKnockback = default(Vector2), DamageHitSfx fpAudioHitSfx = DamageHitSfx.None, bool createHitSpark = false, 
        bool hasHitSparkDamageSourcePosition = false, Vector2 hitSparkDamageSourcePosition = default(Vector2), float hitSparkFractionFromThisEnemyToSource = 0.0f, float hitSparkRandomRange = 10.0f, 
        bool nullifyFinishBadges = true)
	{
		if (!KO)
		{
			int tempResult = base.ApplyDamageDirectly(damage, damageSource, faction, attackEnemyInvTime, ignoreInvincibility, invincibilityToDealDamageLimit, attackKnockback, fpAudioHitSfx, createHitSpark,
				hasHitSparkDamageSourcePosition, hitSparkDamageSourcePosition, hitSparkFractionFromThisEnemyToSource, hitSparkRandomRange, nullifyFinishBadges);
			switch (tempResult)
			{
				case DAMAGED:
					flashTime = 2.0f;
					break;
				case KILLED:
					flashTime = 2.0f;
					FPAudio.PlaySfx(sfxKO);
					KO = true;
					break;
			}

			if (health < 0.0f)
				health = 0.0f;
			
			// A zero result means nothing landed, so nothing is passed on.
			if (tempResult != NO_DAMAGE)
				TransferDamageToParentObject();
			
			return tempResult;
		}

		return NO_DAMAGE;
	}

	private void TransferDamageToParentObject()
	{
		// Transfer damage to parent object if applicable
		if (parentObject != null && parentObject != this)
		{
			// Only drops are passed up. With initialHealth 30 and health 22, the parent loses 8
			// and the baseline becomes 22, so the next call passes nothing. Healing above the
			// baseline is never passed on.
			if (health < initialHealth)
			{
				// Transfer difference to parent object
				parentObject.health -= initialHealth - health;
				initialHealth = health;
			}

			// Once the parent is out of health, this weakpoint's health is zeroed too, without
			// setting KO.
			if (parentObject.health <= 0.0f)
				health = 0.0f;
		}
	}
}
