/*
 * Gives every enemy one shared damage pipeline. Each call to DamageCheck resets the per-call
 * damage records, then runs an ordered array of check delegates that scan the stage for player
 * attacks, projectiles and hazards, and stops at the first one that damages, blocks or freezes.
 * Queued CustomDamageInstance objects are sorted and tested only when no standard check fires, and
 * the queue is empty whenever DamageCheck returns. Damage flows into health, lastReceivedDamage
 * and the badge flags, and a lethal hit goes through SetDeath, which also shatters any ice block.
 * Two timed effects ride on the same call: firstHitAdvantage grows in the first check and is
 * cashed in by ProcessFirstHitAdvantage on a player hit, while healthDrain, fed by HealthDrain, is
 * bled off in the last check.
 */
using UnityEngine;
using System.Collections.Generic;

public class FPBaseEnemy : FPBaseObject 
{
	[HeaderAttribute("Enemy Settings")]
	public float health = 5.0f;
	public FPObjectState state;
	public string faction;
	/// <summary>
	/// When false, a NeeraFreeze touching the weakpoint or the block box freezes the enemy instead
	/// of damaging it. DestroyIceBlock sets it to true after shattering an ice block, so later
	/// freeze attacks deal damage instead.
	/// </summary>
	public bool cannotBeFrozen;
	/// <summary>
	/// Stops the player and Milla shield checks from adding this hit to the attacker's
	/// damageInflicted total.
	/// </summary>
	public bool noLifesteal = false;
	/// <summary>
	/// Lets health fall to 0 or below without SetDeath, so every check reports DAMAGED instead of
	/// KILLED.
	/// </summary>
	public bool cannotBeKilled = false;
	/// <summary>
	/// Keeps hits on this enemy out of badge damage totals and stops them from starting a health
	/// drain, although the hit itself still lands.
	/// </summary>
	public bool isHarmless = false;
	/// <summary>
	/// Offsets from position of the box where contact deals damage. Its centre, computed in
	/// DamageCheck as hitBoxCenter, anchors hit sparks and health-drain bursts.
	/// </summary>
	public FPHitBox hbWeakpoint;
	/// <summary>
	/// Box where contact is blocked. Most checks test it only after the weakpoint misses, and a
	/// block sets invincibility and spawns a HitBlock effect without lowering health.
	/// </summary>
	public FPHitBox hbBlock;
	/// <summary>
	/// Turns on ProcessFirstHitAdvantage, so the first player hit after a quiet spell deals extra
	/// damage drawn from firstHitAdvantage.
	/// </summary>
	public bool enableFirstHitDamage;
	
	/// <summary>
	/// Scales the damage each check subtracts from health and adds to lastReceivedDamage. The
	/// unmodified total leaves it out, and ApplyDamageDirectly does not use it.
	/// </summary>
	[HideInInspector]
	public float receivedDamageMultiplier = 1.0f;
	/// <summary>
	/// While this is above 0, DamageCheck returns NO_DAMAGE at once and drops the queued custom
	/// damage. Each hit or block overwrites it with the attacker's value, whereas
	/// ApplyDamageDirectly only ever raises it.
	/// </summary>
	[HideInInspector]
	public float invincibility;
	[HideInInspector]
	public bool frozen;
	/// <summary>
	/// Set from the NeeraFreeze's freezeTime when a freeze lands and DamageCheck returns FROZEN.
	/// </summary>
	[HideInInspector]
	public float freezeTimer;
	[HideInInspector]
	public FPChildSprite iceBlock;
	[HideInInspector]
	public FPChildSprite iceBlockBack;
	/// <summary>
	/// Total damage taken during the latest DamageCheck, after receivedDamageMultiplier, with the
	/// Unmodified field below holding the same sum before it. Both are zeroed at the start of each
	/// call, so they read 0 after a call cut short by invincibility.
	/// </summary>
	[HideInInspector]
	public float lastReceivedDamage;
	[HideInInspector]
	public float lastReceivedDamageUnmodified;
	
	/// <summary>
	/// Rotation speed handed to a dying enemy. Most checks sign it by facing, positive when
	/// FACING_RIGHT, with magnitude max(|knockback x * 1.5|, 8); a knockback x of 10 gives 15.
	/// </summary>
	protected float deathSpinSpeed;
	
	/// <summary>
	/// Tuning read by HealthDrainCalculate. Damage at or under 2 counts as 2 * 0.25 = 0.5 of drain,
	/// damage at or over 10 as 10 * 0.5 = 5, and the accumulated drain never exceeds 15.
	/// </summary>
	protected static readonly float SINGLE_LowHealthDrainDamageThreshold = 2f;
	protected static readonly float SINGLE_HighHealthDrainDamageThreshold = 10f;
	protected static readonly float SINGLE_LowHealthDrainDamageModifier = 0.25f;
	protected static readonly float SINGLE_HighHealthDrainDamageModifier = 0.5f;
	protected static readonly float SINGLE_HealthDrainLimit = 15f;
	/// <summary>
	/// Drain still pending. Each tick of DamageCheck_HealthDrain removes up to 0.5 health and 0.5
	/// of this value.
	/// </summary>
	private float healthDrain;
	/// <summary>
	/// Element picked by the most recent HealthDrain call. It selects the burst type shown on each
	/// drain tick.
	/// </summary>
	private int healthDrainType;
	/// <summary>
	/// Adds up FPStage.deltaTime while healthDrain is positive and is zeroed otherwise. Every 12
	/// accumulated units produce one drain tick.
	/// </summary>
	private float healthDrainTimer;
	
	/// <summary>
	/// firstHitAdvantage is capped at this value times 60, and ProcessFirstHitAdvantage never takes
	/// health below this value.
	/// </summary>
	private static readonly float FIRST_HIT_MAX_BONUS = 5f;
	/// <summary>
	/// Grows by deltaTime in DamageCheck_FirstHit and is zeroed by each damaging hit from the
	/// stage-object checks and custom instances. Every full 60 stored is one bonus point on the
	/// next qualifying player hit.
	/// </summary>
	private float firstHitAdvantage;

	// For badges
	[HideInInspector]
	public bool badgePacifist = true;
	/// <summary>
	/// badgeLilac, badgeCarol, badgeMilla and badgeNeera are cleared at the start of every
	/// DamageCheck, and by ApplyDamageDirectly when nullifyFinishBadges is set, then raised by the
	/// check for that character's attack. badgePacifist above starts true, is never reset here, and
	/// is cleared by hits from players, player bosses, Milla cubes and Milla shields.
	/// </summary>
	[HideInInspector]
	public bool badgeLilac = false;
	[HideInInspector]
	public bool badgeCarol = false;
	[HideInInspector]
	public bool badgeMilla = false;
	[HideInInspector]
	public bool badgeNeera = false;

	// Damage method return statuses
	protected const int NO_DAMAGE = 0;
	/// <summary>
	/// DAMAGED and KILLED both mean health was lowered, and KILLED also means SetDeath ran, which
	/// never happens while cannotBeKilled is set. BLOCKED means only the block box was touched, and
	/// FROZEN comes only from the NeeraFreeze check.
	/// </summary>
	protected const int DAMAGED = 1;
	protected const int KILLED = 2;
	protected const int BLOCKED = 3;
	protected const int FROZEN = 4;
	
	// Standard damage checks
	protected delegate int DamageCheckDelegate(ref FPBaseObject objectRef, Vector2 hitBoxCenter, Vector2 blockBoxCenter);
	/// <summary>
	/// Ordered checks built in Start. DamageCheck stops at the first one that returns anything but
	/// NO_DAMAGE, so earlier entries win when several attacks overlap in the same call.
	/// </summary>
	private DamageCheckDelegate[] _damageChecks_Standard;
	
	// Custom damage instances
	public enum DamageHitSfx : int
	{
		/// <summary>
		/// None maps to no sound in GetFPAudioSFXFromDamageHitSfxEnum, and each other value maps to
		/// one FPAudio hit effect.
		/// </summary>
		None,
		Light,
		Medium,
		Heavy,
		Deep,
		Boss
	}
	/// <summary>
	/// A queued, one-shot damage request for DamageCheck. It carries damage, priority, faction,
	/// invincibility, knockback and sound, plus the geometry for the overlap test and the hit-spark
	/// placement. At most one instance is applied per DamageCheck, chosen through
	/// CompareCustomDamageInstances.
	/// </summary>
	[System.Diagnostics.DebuggerDisplay("CustomDamageInstance from {GetDamageSourceNameString()}, of stated faction {GetFactionString()}; priority = {priority}; damage = {damage}; attackEnemyInvTime = {attackEnemyInvTime}")]
	public class CustomDamageInstance
	{
		public float priority = CustomDamageInstance.Priority_Medium;
		public float damage;
		public FPBaseObject damageSource;
		public string faction;
		public float attackEnemyInvTime;
		/// <summary>
		/// The default knockback of (0, 4.5) matches the upward 4.5 the built-in checks add to
		/// their own knockback, because the custom path passes knockback to SetDeath unchanged.
		/// </summary>
		public Vector2 attackKnockback = new Vector2(0f, 4.5f);
		public DamageHitSfx fpAudioHitSfx = DamageHitSfx.Light;
		
		/// <summary>
		/// When useOOBBChecks is false, the hit lands with no overlap test at all. The constructor
		/// turns on both this flag and the source-properties flag only when a damage source is
		/// given.
		/// </summary>
		protected bool useOOBBChecks = true;
		protected bool OOBB_UseDamageSourceProperties = true;
		/// <summary>
		/// These values are read only after EnableOOBBCheckWithCustomProperties, which switches the
		/// overlap test from the source object's transform to this position, angle, scale and
		/// layer.
		/// </summary>
		public Vector2 OOBB_DamageSourcePosition = new Vector2();
		public float OOBB_DamageSourceAngle = 0f;
		public bool OOBB_DamageSourceUseRotation = true;
		public Vector3 OOBB_DamageSourceScale = Vector3.one;
		public int OOBB_DamageSourceCollisionLayer = 256;
		public FPHitBox OOBB_DamageSourceHitbox;
		public bool OOBB_CheckLayers = false;
		public bool OOBB_IgnoreScaleOnDamageDestination = false;
		public bool OOBB_IgnoreScaleOnDamageSource = false;
		
		/// <summary>
		/// The spark goes hitSparkFractionFromThisEnemyToSource of the way from the relevant box
		/// centre toward hitSparkDamageSourcePosition, then jitters by up to hitSparkRandomRange on
		/// each axis. With fraction 1/3, centre x 0 and source x 90, it lands near x 30. Without a
		/// source position, the spark sits at the centre.
		/// </summary>
		protected bool createHitSpark = true;
		public bool hasHitSparkDamageSourcePosition;
		public Vector2 hitSparkDamageSourcePosition = new Vector2();
		public float hitSparkFractionFromThisEnemyToSource = 0.33333333f;
		public float hitSparkRandomRange = 10f;

		/// <summary>
		/// Higher priority is applied first. The four presets are conveniences, and any float is
		/// accepted.
		/// </summary>
		public static readonly float Priority_Low = 25f;
		public static readonly float Priority_Medium = 50f;
		public static readonly float Priority_High = 75f;
		public static readonly float Priority_VeryHigh = 100f;
		
		/// <summary>
		/// Every overload funnels into the full constructor at the end. The ones taking an
		/// FPBaseEnemy copy its faction, or null when the enemy is null, and omitted values fall
		/// back to Priority_Medium, a (0, 4.5) knockback and the Light sound.
		/// </summary>
		public CustomDamageInstance(FPBaseEnemy damageSourceEnemy, float damage, float attackEnemyInvTime)
			: this(damageSourceEnemy, (damageSourceEnemy != null ? damageSourceEnemy.faction : null), damage, attackEnemyInvTime) { }
		public CustomDamageInstance(FPBaseObject damageSource, string faction, float damage, float attackEnemyInvTime)
			: this(damageSource, faction, CustomDamageInstance.Priority_Medium, damage, attackEnemyInvTime, new Vector2(0f, 4.5f), DamageHitSfx.Light) { }
		public CustomDamageInstance(FPBaseEnemy damageSourceEnemy, float priority, float damage, float attackEnemyInvTime)
			: this(damageSourceEnemy, (damageSourceEnemy != null ? damageSourceEnemy.faction : null), priority, damage, attackEnemyInvTime) { }
		public CustomDamageInstance(FPBaseObject damageSource, string faction, float priority, float damage, float attackEnemyInvTime)
			: this(damageSource, faction, priority, damage, attackEnemyInvTime, new Vector2(0f, 4.5f), DamageHitSfx.Light) { }
		public CustomDamageInstance(FPBaseEnemy damageSourceEnemy, float damage, float attackEnemyInvTime, Vector2 attackKnockback, DamageHitSfx fpAudioHitSfx)
			: this(damageSourceEnemy, (damageSourceEnemy != null ? damageSourceEnemy.faction : null), damage, attackEnemyInvTime, attackKnockback, fpAudioHitSfx) { }
		public CustomDamageInstance(FPBaseObject damageSource, string faction, float damage, float attackEnemyInvTime, Vector2 attackKnockback, DamageHitSfx fpAudioHitSfx)
			: this(damageSource, faction, CustomDamageInstance.Priority_Medium, damage, attackEnemyInvTime, attackKnockback, fpAudioHitSfx) { }
		public CustomDamageInstance(FPBaseEnemy damageSourceEnemy, float priority, float damage, float attackEnemyInvTime, Vector2 attackKnockback, DamageHitSfx fpAudioHitSfx)
			: this(damageSourceEnemy, (damageSourceEnemy != null ? damageSourceEnemy.faction : null), priority, damage, attackEnemyInvTime, attackKnockback, fpAudioHitSfx) { }
		/// <summary>
		/// Negative damage and negative invincibility are clamped to 0. With a source, the overlap
		/// test reads the source's own transform and the spark aims at the source. Without one, the
		/// hit is unconditional and the spark centres on the enemy.
		/// </summary>
		public CustomDamageInstance(FPBaseObject damageSource, string faction, float priority, float damage, float attackEnemyInvTime, Vector2 attackKnockback, DamageHitSfx fpAudioHitSfx)
		{
			this.damageSource = damageSource;
			this.faction = faction;
			this.priority = priority;
			this.damage = Mathf.Max(damage, 0f);
			this.attackEnemyInvTime = Mathf.Max(attackEnemyInvTime, 0f);
			this.attackKnockback = attackKnockback;
			this.fpAudioHitSfx = fpAudioHitSfx;
			
			this.useOOBBChecks = (this.damageSource != null);
			this.OOBB_UseDamageSourceProperties = (this.damageSource != null);
			
			if (this.damageSource != null)
			{
				this.hasHitSparkDamageSourcePosition = true;
				// Vector2 is a struct, so this stores the source's position at construction time.
				// A source that moves before DamageCheck runs still sparks at the earlier spot.
				this.hitSparkDamageSourcePosition = this.damageSource.position;
			}
		}
		
		public bool GetCreateHitSpark() { return this.createHitSpark; }
		/// <summary>
		/// Clamps the fraction to 0..1 and takes the absolute jitter range, so a negative range
		/// still gives a symmetric spread. A fraction of 1.5 becomes 1, which puts the spark on the
		/// source. Always returns true.
		/// </summary>
		public bool EnableHitSpark(bool hasHitSparkDamageSourcePosition, Vector2 hitSparkDamageSourcePosition, float hitSparkFractionFromThisEnemyToSource, float hitSparkRandomRange)
		{
			this.createHitSpark = true;
			this.hasHitSparkDamageSourcePosition = hasHitSparkDamageSourcePosition;
			this.hitSparkDamageSourcePosition = hitSparkDamageSourcePosition;
			this.hitSparkFractionFromThisEnemyToSource = Mathf.Clamp01(hitSparkFractionFromThisEnemyToSource);
			this.hitSparkRandomRange = Mathf.Abs(hitSparkRandomRange);
			return true;
		}
		public void DisableHitSpark()
		{
			this.createHitSpark = false;
		}
		
		public bool GetUseOOBBChecks() { return this.useOOBBChecks; }
		public bool GetOOBB_UseDamageSourceProperties() { return this.OOBB_UseDamageSourceProperties; }
		public bool EnableOOBBCheckWithDamageSourceProperties(FPHitBox OOBB_DamageSourceHitbox) { return EnableOOBBCheckWithDamageSourceProperties(OOBB_DamageSourceHitbox, false, false, false); }
		/// <summary>
		/// Returns false and changes nothing when the instance has no damage source, because the
		/// test would have no object to read. Otherwise it enables the test against the source's
		/// transform using the given hitbox.
		/// </summary>
		public bool EnableOOBBCheckWithDamageSourceProperties(FPHitBox OOBB_DamageSourceHitbox, bool OOBB_CheckLayers, bool OOBB_IgnoreScaleOnDamageDestination, bool OOBB_IgnoreScaleOnDamageSource)
		{
			if (this.damageSource == null) { return false; }
			this.OOBB_DamageSourceHitbox = OOBB_DamageSourceHitbox;
			this.OOBB_CheckLayers = OOBB_CheckLayers;
			this.OOBB_IgnoreScaleOnDamageDestination = OOBB_IgnoreScaleOnDamageDestination;
			this.OOBB_IgnoreScaleOnDamageSource = OOBB_IgnoreScaleOnDamageSource;
			this.useOOBBChecks = true;
			this.OOBB_UseDamageSourceProperties = true;
			return true;
		}
		public bool EnableOOBBCheckWithCustomProperties(Vector2 OOBB_DamageSourcePosition, float OOBB_DamageSourceAngle, bool OOBB_DamageSourceUseRotation, Vector3 OOBB_DamageSourceScale, int OOBB_DamageSourceCollisionLayer, FPHitBox OOBB_DamageSourceHitbox)
			{ return EnableOOBBCheckWithCustomProperties(OOBB_DamageSourcePosition, OOBB_DamageSourceAngle, OOBB_DamageSourceUseRotation, OOBB_DamageSourceScale, OOBB_DamageSourceCollisionLayer, OOBB_DamageSourceHitbox, false, false, false); }
		/// <summary>
		/// Always succeeds because it needs no source object. It sets
		/// OOBB_UseDamageSourceProperties to false, so CheckCustomDamageInstances uses these stored
		/// values instead of the source's transform.
		/// </summary>
		public bool EnableOOBBCheckWithCustomProperties(Vector2 OOBB_DamageSourcePosition, float OOBB_DamageSourceAngle, bool OOBB_DamageSourceUseRotation, Vector3 OOBB_DamageSourceScale, int OOBB_DamageSourceCollisionLayer, FPHitBox OOBB_DamageSourceHitbox, bool OOBB_CheckLayers, bool OOBB_IgnoreScaleOnDamageDestination, bool OOBB_IgnoreScaleOnDamageSource)
		{
			this.OOBB_DamageSourcePosition = OOBB_DamageSourcePosition;
			this.OOBB_DamageSourceAngle = OOBB_DamageSourceAngle;
			this.OOBB_DamageSourceUseRotation = OOBB_DamageSourceUseRotation;
			this.OOBB_DamageSourceScale = OOBB_DamageSourceScale;
			this.OOBB_DamageSourceCollisionLayer = OOBB_DamageSourceCollisionLayer;
			this.OOBB_DamageSourceHitbox = OOBB_DamageSourceHitbox;
			this.OOBB_CheckLayers = OOBB_CheckLayers;
			this.OOBB_IgnoreScaleOnDamageDestination = OOBB_IgnoreScaleOnDamageDestination;
			this.OOBB_IgnoreScaleOnDamageSource = OOBB_IgnoreScaleOnDamageSource;
			this.useOOBBChecks = true;
			this.OOBB_UseDamageSourceProperties = false;
			return true;
		}
		/// <summary>
		/// With the test off, CheckCustomDamageInstances treats the instance as touching the
		/// weakpoint, so it always lands and can never be blocked.
		/// </summary>
		public void DisableOOBBCheck()
		{
			this.useOOBBChecks = false;
		}
		
		/// <summary>
		/// Comparison for List.Sort that puts the instance to apply first: nulls last, then higher
		/// priority, then higher damage, then shorter attackEnemyInvTime. For example, (priority
		/// 50, damage 3) and (50, 5) sort the 5 first, and (75, 1) goes ahead of both.
		/// </summary>
		public static int CompareCustomDamageInstances(FPBaseEnemy.CustomDamageInstance cdi1, FPBaseEnemy.CustomDamageInstance cdi2)
		{
			if (ReferenceEquals(cdi1, cdi2)) { return 0; }
			if (cdi1 == null) { return 1; }
			if (cdi2 == null) { return -1; }
			
			if (cdi1.priority > cdi2.priority) { return -1; }
			if (cdi1.priority < cdi2.priority) { return 1; }
			
			if (cdi1.damage > cdi2.damage) { return -1; }
			if (cdi1.damage < cdi2.damage) { return 1; }
			
			if (cdi1.attackEnemyInvTime < cdi2.attackEnemyInvTime) { return -1; }
			if (cdi1.attackEnemyInvTime > cdi2.attackEnemyInvTime) { return 1; }
			
			return 0;
		}
		
		/// <summary>
		/// Used by the DebuggerDisplay attribute; it returns null when there is no source.
		/// </summary>
		protected string GetDamageSourceNameString()
		{
			if (this.damageSource == null) { return null; }
			return this.damageSource.name;
		}
		protected string GetFactionString()
		{
			if (this.faction == null) { return null; }
			return this.faction;
		}
	}
	/// <summary>
	/// Queue of pending custom hits, created in Start with room for 4. RegisterCustomDamageInstance
	/// caps it at 256 entries, and DamageCheck leaves it empty whenever it returns.
	/// </summary>
	private List<CustomDamageInstance> _damageInstancesCustom;

	[HideInInspector]
	public FPBaseObject damageSource;
		
	// Associated Player Boss objects
	public static readonly System.Type[] ARRAY_PlayerBossTypes = new System.Type[] { typeof(PlayerShadow), typeof(PlayerBossLilac), typeof(PlayerBossCarol), typeof(PlayerBossMilla), typeof(PlayerBossNeera) };
	/// <summary>
	/// Player-boss class IDs, filled lazily by GetPlayerBossTypeClassID. The dictionary is static,
	/// so every enemy shares it, and ResetStaticVars empties it.
	/// </summary>
	protected static Dictionary<System.Type, int> _dictPlayerBossTypeClassIDs = new Dictionary<System.Type, int>(ARRAY_PlayerBossTypes.Length);

	/// <summary>
	/// Editor outline of both hitboxes, drawn as rectangles offset from transform.position: the
	/// weakpoint in red and the block box in green. Each box is drawn only when its visible flag is
	/// set, and rotation and scale are not applied.
	/// </summary>
	void OnDrawGizmosSelected( )
	{
		Vector3 lineStart;
		lineStart.z = 0;
		Vector3 lineEnd;
		lineEnd.z = 0;
		
		if(hbWeakpoint.visible)
		{
			Gizmos.color = new Color(0.75f,0f,0f,1f);
			
			lineStart.x = transform.position.x + hbWeakpoint.left;
			lineEnd.x = transform.position.x + hbWeakpoint.right;			
			lineStart.y = transform.position.y + hbWeakpoint.top;
			lineEnd.y = transform.position.y + hbWeakpoint.top;
			
			Gizmos.DrawLine(lineStart, lineEnd);
			
			lineStart.x = transform.position.x + hbWeakpoint.left;
			lineEnd.x = transform.position.x + hbWeakpoint.right;			
			lineStart.y = transform.position.y + hbWeakpoint.bottom;
			lineEnd.y = transform.position.y + hbWeakpoint.bottom;
			
			Gizmos.DrawLine(lineStart, lineEnd);
			
			lineStart.x = transform.position.x + hbWeakpoint.left;
			lineEnd.x = transform.position.x + hbWeakpoint.left;			
			lineStart.y = transform.position.y + hbWeakpoint.top;
			lineEnd.y = transform.position.y + hbWeakpoint.bottom;
			
			Gizmos.DrawLine(lineStart, lineEnd);
			
			lineStart.x = transform.position.x + hbWeakpoint.right;
			lineEnd.x = transform.position.x + hbWeakpoint.right;			
			lineStart.y = transform.position.y + hbWeakpoint.top;
			lineEnd.y = transform.position.y + hbWeakpoint.bottom;
			
			Gizmos.DrawLine(lineStart, lineEnd);
		}
		
		if(hbBlock.visible)
		{
			Gizmos.color = new Color(0f,0.75f,0f,1f);
			
			lineStart.x = transform.position.x + hbBlock.left;
			lineEnd.x = transform.position.x + hbBlock.right;			
			lineStart.y = transform.position.y + hbBlock.top;
			lineEnd.y = transform.position.y + hbBlock.top;
			
			Gizmos.DrawLine(lineStart, lineEnd);
			
			lineStart.x = transform.position.x + hbBlock.left;
			lineEnd.x = transform.position.x + hbBlock.right;			
			lineStart.y = transform.position.y + hbBlock.bottom;
			lineEnd.y = transform.position.y + hbBlock.bottom;
			
			Gizmos.DrawLine(lineStart, lineEnd);
			
			lineStart.x = transform.position.x + hbBlock.left;
			lineEnd.x = transform.position.x + hbBlock.left;			
			lineStart.y = transform.position.y + hbBlock.top;
			lineEnd.y = transform.position.y + hbBlock.bottom;
			
			Gizmos.DrawLine(lineStart, lineEnd);
			
			lineStart.x = transform.position.x + hbBlock.right;
			lineEnd.x = transform.position.x + hbBlock.right;			
			lineStart.y = transform.position.y + hbBlock.top;
			lineEnd.y = transform.position.y + hbBlock.bottom;
			
			Gizmos.DrawLine(lineStart, lineEnd);
		}
	}


	/// <summary>
	/// Builds the check order and the custom queue, and both must exist before DamageCheck or
	/// RegisterCustomDamageInstance runs. With this default array, FirstHit runs first so its timer
	/// ticks on every call not cut short by invincibility. HealthDrain runs last, so a drain tick
	/// can only occur in a call where no other check fired.
	/// </summary>
	protected void Start () 
	{
		base.Start ();

		this._damageChecks_Standard = new DamageCheckDelegate[] { DamageCheck_FirstHit, DamageCheck_NeeraFreeze, DamageCheck_BigExplosion, DamageCheck_JumpDiscWarpImpact, DamageCheck_FPPlayer, DamageCheck_PlayerBosses, DamageCheck_BoostExplosion, DamageCheck_BoostFireball, DamageCheck_CarolJumpDisc, DamageCheck_MillaCube, DamageCheck_MillaShield, DamageCheck_NeeraIceWall, DamageCheck_ProjectileBasic, DamageCheck_ProjectileRocket, DamageCheck_PellerBomb, DamageCheck_ChargeBeam, DamageCheck_BubblorbiterOrb, DamageCheck_AcidBall, DamageCheck_SmallShockwave, DamageCheck_HealthDrain };
		this._damageInstancesCustom = new List<CustomDamageInstance>(4);
	}

	/// <summary>
	/// Drops the cached player-boss class IDs, so the next lookup queries FPStage again.
	/// </summary>
	public override void ResetStaticVars()
	{
		base.ResetStaticVars();
		FPBaseEnemy._dictPlayerBossTypeClassIDs.Clear();
	}
	
	// NOTE - This method should always return true, regardless of whether the enemy is exposed or not. This method is called by certain threats to determine whether they should keep being destroyed or not.
	public virtual bool CanBeTargeted() { return true; }
	
	/// <summary>
	/// Returns -1 without caching while FPStage.objectsRegistered is false, and callers skip that
	/// type. Otherwise it returns the cached ID, or looks the ID up once with
	/// FPStage.FindObjectType and stores whatever comes back.
	/// </summary>
	public static int GetPlayerBossTypeClassID(System.Type playerBossType)
	{
		if (!FPStage.objectsRegistered) { return -1; }
		// Recreates the dictionary if it has been set to null, so the lookup below never runs
		// against a missing cache.
		if (FPBaseEnemy._dictPlayerBossTypeClassIDs == null) { FPBaseEnemy._dictPlayerBossTypeClassIDs = new Dictionary<System.Type, int>(ARRAY_PlayerBossTypes.Length); }
		if (FPBaseEnemy._dictPlayerBossTypeClassIDs.ContainsKey(playerBossType)) { return FPBaseEnemy._dictPlayerBossTypeClassIDs[playerBossType]; }
		int classID = FPStage.FindObjectType(playerBossType);
		FPBaseEnemy._dictPlayerBossTypeClassIDs.Add(playerBossType, classID);
		return classID;
	}
	
	/// <summary>
	/// Subclasses can override this to reorder, drop or add checks. Null entries are skipped, and a
	/// null array skips the standard checks entirely, leaving only the custom instances.
	/// </summary>
	protected virtual DamageCheckDelegate[] GetDamageChecks_Standard() { return this._damageChecks_Standard; }
	
	/// <summary>
	/// Rejects null and anything CheckCustomDamageInstanceRegisteringConditions refuses. The base
	/// version refuses everything, so nothing is queued unless a subclass overrides it. Once 256
	/// are queued, the oldest is removed first: the 257th registration drops the first one added.
	/// </summary>
	public bool RegisterCustomDamageInstance(CustomDamageInstance cdi)
	{
		if (cdi == null) { return false; }
		if (!this.CheckCustomDamageInstanceRegisteringConditions(cdi)) { return false; }
		
		if (this._damageInstancesCustom.Count >= 256) { this._damageInstancesCustom.RemoveAt(0); }
		this._damageInstancesCustom.Add(cdi);
		return true;
	}
	// NOTE: Inherited members should always call base.CheckCustomDamageInstances() before evaluating their own conditions, or simply ignore this override and return false
	public virtual bool CheckCustomDamageInstanceRegisteringConditions(CustomDamageInstance cdi) { return false; }
	/// <summary>
	/// Reached on every exit path of DamageCheck, so queued instances never carry over to a later
	/// call.
	/// </summary>
	public void ClearCustomDamageInstances()
	{
		this._damageInstancesCustom.Clear();
	}
	
	// Method to process damage
	public int DamageCheck()
	{
		// Per-call outputs are reset first, so damageSource, lastReceivedDamage and the four
		// finisher badges describe only this call. badgePacifist is left untouched.
		this.damageSource = null;
		this.lastReceivedDamage = 0f;
		this.lastReceivedDamageUnmodified = 0f;
		this.badgeLilac = false;
		this.badgeCarol = false;
		this.badgeMilla = false;
		this.badgeNeera = false;
		
		int result = NO_DAMAGE;
		// objectRef is passed by reference to each check, which leaves the object it dealt with
		// there. DamageCheck then copies it into damageSource.
		FPBaseObject objectRef = null;
		
		// Box centres in world space: position plus the midpoint of the box offsets. With
		// position.x 100, left -10 and right 30, the centre x is 100 + 10 = 110. These centres
		// anchor the hit and block sparks.
		Vector2 hitBoxCenter = new Vector2(this.position.x + (this.hbWeakpoint.left+this.hbWeakpoint.right)*0.5f, this.position.y + (this.hbWeakpoint.bottom+this.hbWeakpoint.top)*0.5f);
		Vector2 blockBoxCenter = new Vector2(this.position.x + (this.hbBlock.left+this.hbBlock.right)*0.5f, this.position.y + (this.hbBlock.bottom+this.hbBlock.top)*0.5f);
		
		// Invincibility is tested after the resets, so an invincible enemy reports zero damage for
		// this call. Any queued custom hits are discarded rather than kept for later.
		if (this.invincibility > 0f) { this.ClearCustomDamageInstances(); return NO_DAMAGE; }
		
		DamageCheckDelegate[] arrDamageChecks = this.GetDamageChecks_Standard();
		if (arrDamageChecks != null)
		{
			foreach (DamageCheckDelegate dcd in arrDamageChecks)
			{
				if (dcd == null) { continue; }
				// The first check returning anything but NO_DAMAGE ends the loop, so at most one
				// standard hit, block or freeze lands per call.
				result = dcd(ref objectRef, hitBoxCenter, blockBoxCenter);
				if (result != NO_DAMAGE)
				{
					this.damageSource = objectRef;
					// Health goes through FPCommon.RoundToQuantumWithinErrorThreshold with 0.1
					// after every non-NO_DAMAGE result, including blocks and freezes.
					this.health = FPCommon.RoundToQuantumWithinErrorThreshold(this.health, 0.1f);
					// A standard result takes precedence over the queued custom hits, which are
					// dropped unapplied.
					this.ClearCustomDamageInstances();
					return result;
				}
			}
		}

		// Custom instances are reached only when every standard check returned NO_DAMAGE.
		// CheckCustomDamageInstances sets damageSource itself when an instance lands.
		int resultCDI = this.CheckCustomDamageInstances(hitBoxCenter, blockBoxCenter);
		if (resultCDI != NO_DAMAGE)
		{
			this.health = FPCommon.RoundToQuantumWithinErrorThreshold(this.health, 0.1f);
			return resultCDI;
		}
		
		return NO_DAMAGE;
	}
	
	/// <summary>
	/// Applies at most one queued instance. It sorts by CompareCustomDamageInstances, then takes
	/// the first instance that touches the weakpoint or, failing that, the block box, and stops.
	/// Instances of the enemy's own faction are skipped, and the queue is cleared afterwards
	/// whatever happened.
	/// </summary>
	protected int CheckCustomDamageInstances(Vector2 hitBoxCenter, Vector2 blockBoxCenter)
	{
		if (this._damageInstancesCustom.Count == 0) { return NO_DAMAGE; }
		
		// Sorting is skipped for a single entry. With more entries, priority, then damage, then
		// shorter invincibility decides which one lands.
		if (this._damageInstancesCustom.Count > 1) { this._damageInstancesCustom.Sort(CustomDamageInstance.CompareCustomDamageInstances); }
		
		CustomDamageInstance cdi = null;
		int result = NO_DAMAGE;
		bool testCollision;
		bool testCollisionBlock;
		for (int i=0; i<this._damageInstancesCustom.Count; i++)
		{
			if (this._damageInstancesCustom[i] == null) { continue; }
			cdi = this._damageInstancesCustom[i];
			testCollision = false;
			testCollisionBlock = false;
			
			if (cdi != null)
			{
				// Equal factions are skipped, and two nulls count as equal, so an instance without
				// a faction never hits an enemy whose faction is also null.
				if (cdi.faction == this.faction) { continue; }
				
				if (cdi.GetUseOOBBChecks())
				{
					if (cdi.GetOOBB_UseDamageSourceProperties())
					{
						// An instance relying on source properties whose source is now null is
						// skipped. The block box is tested only when the weakpoint misses, so a
						// source overlapping both boxes counts as a hit.
						if (cdi.damageSource == null) { continue; }
						testCollision = FPCollision.CheckOOBB(this, this.hbWeakpoint, cdi.damageSource, cdi.OOBB_DamageSourceHitbox, cdi.OOBB_CheckLayers, cdi.OOBB_IgnoreScaleOnDamageDestination, cdi.OOBB_IgnoreScaleOnDamageSource);
						if (!testCollision) { testCollisionBlock = FPCollision.CheckOOBB(this, this.hbBlock, cdi.damageSource, cdi.OOBB_DamageSourceHitbox, cdi.OOBB_CheckLayers, cdi.OOBB_IgnoreScaleOnDamageDestination, cdi.OOBB_IgnoreScaleOnDamageSource); }
					}
					else
					{
						testCollision = FPCollision.CheckOOBB(this, this.hbWeakpoint, cdi.OOBB_DamageSourcePosition, cdi.OOBB_DamageSourceAngle, cdi.OOBB_DamageSourceUseRotation, cdi.OOBB_DamageSourceScale, cdi.OOBB_DamageSourceCollisionLayer, cdi.OOBB_DamageSourceHitbox, cdi.OOBB_CheckLayers, cdi.OOBB_IgnoreScaleOnDamageDestination, cdi.OOBB_IgnoreScaleOnDamageSource);
						if (!testCollision) { testCollisionBlock = FPCollision.CheckOOBB(this, this.hbBlock, cdi.OOBB_DamageSourcePosition, cdi.OOBB_DamageSourceAngle, cdi.OOBB_DamageSourceUseRotation, cdi.OOBB_DamageSourceScale, cdi.OOBB_DamageSourceCollisionLayer, cdi.OOBB_DamageSourceHitbox, cdi.OOBB_CheckLayers, cdi.OOBB_IgnoreScaleOnDamageDestination, cdi.OOBB_IgnoreScaleOnDamageSource); }
					}
				}
				else
				{
					// With overlap tests off, the hit is unconditional and lands on the weakpoint,
					// never on the block box.
					testCollision = true;
				}
				
				if (testCollision)
				{
					// Invincibility is overwritten, not raised. firstHitAdvantage is zeroed
					// without calling ProcessFirstHitAdvantage, so any stored advantage is
					// discarded on this path.
					this.invincibility = cdi.attackEnemyInvTime;
					this.health -= cdi.damage * this.receivedDamageMultiplier;
					this.lastReceivedDamage += cdi.damage * this.receivedDamageMultiplier;
					this.lastReceivedDamageUnmodified += cdi.damage;
					this.firstHitAdvantage = 0f;
					
					if (cdi.GetCreateHitSpark())
					{
						if (cdi.hasHitSparkDamageSourcePosition)
						{
							// The spark position is a linear blend, source * f + centre * (1 - f),
							// plus jitter. f = 0 places it at the hitbox centre and f = 1 on the
							// source.
							FPStage.CreateStageObject(HitSpark.classID, cdi.hitSparkDamageSourcePosition.x*cdi.hitSparkFractionFromThisEnemyToSource + hitBoxCenter.x*(1f - cdi.hitSparkFractionFromThisEnemyToSource) + UnityEngine.Random.Range( -cdi.hitSparkRandomRange, cdi.hitSparkRandomRange ), cdi.hitSparkDamageSourcePosition.y*cdi.hitSparkFractionFromThisEnemyToSource + hitBoxCenter.y*(1f - cdi.hitSparkFractionFromThisEnemyToSource) + UnityEngine.Random.Range( -cdi.hitSparkRandomRange, cdi.hitSparkRandomRange ));
						}
						else
						{
							FPStage.CreateStageObject(HitSpark.classID, hitBoxCenter.x + UnityEngine.Random.Range( -cdi.hitSparkRandomRange, cdi.hitSparkRandomRange ), hitBoxCenter.y + UnityEngine.Random.Range( -cdi.hitSparkRandomRange, cdi.hitSparkRandomRange ));
						}
					}
					
					if (this.health <= 0f && !this.cannotBeKilled)
					{
						// Knockback is passed to SetDeath as it is. The spin is at least 8 and its
						// sign follows facing.
						this.SetDeath(cdi.attackKnockback.x, cdi.attackKnockback.y);
						if (this.direction == FPDirection.FACING_RIGHT) { this.deathSpinSpeed = Mathf.Max(Mathf.Abs(cdi.attackKnockback.x * 1.5f), 8f); }
						else { this.deathSpinSpeed = -Mathf.Max(Mathf.Abs(cdi.attackKnockback.x * 1.5f), 8f); }
						result = KILLED;
					}
					else
					{
						// The hit sound plays only on the non-lethal branch, and DamageHitSfx.None
						// plays nothing.
						int? fpAudioHitSfx = GetFPAudioSFXFromDamageHitSfxEnum(cdi.fpAudioHitSfx);
						if (fpAudioHitSfx != null) { FPAudio.PlaySfx(fpAudioHitSfx.Value); }
						result = DAMAGED;
					}
					
					this.damageSource = cdi.damageSource;
					// Stops at the first instance that lands, and the rest are cleared below
					// without being applied.
					break;
				}
				else if (testCollisionBlock)
				{
					// A block only sets invincibility and places a HitBlock effect around the
					// block-box centre. Health, damageSource and firstHitAdvantage stay as they
					// were.
					this.invincibility = cdi.attackEnemyInvTime;
					
					if (cdi.GetCreateHitSpark())
					{
						if (cdi.hasHitSparkDamageSourcePosition)
						{
							FPStage.CreateStageObject(HitBlock.classID, cdi.hitSparkDamageSourcePosition.x*cdi.hitSparkFractionFromThisEnemyToSource + blockBoxCenter.x*(1f - cdi.hitSparkFractionFromThisEnemyToSource) + UnityEngine.Random.Range( -cdi.hitSparkRandomRange, cdi.hitSparkRandomRange ), cdi.hitSparkDamageSourcePosition.y*cdi.hitSparkFractionFromThisEnemyToSource + blockBoxCenter.y*(1f - cdi.hitSparkFractionFromThisEnemyToSource) + UnityEngine.Random.Range( -cdi.hitSparkRandomRange, cdi.hitSparkRandomRange ));
						}
						else
						{
							FPStage.CreateStageObject(HitBlock.classID, blockBoxCenter.x + UnityEngine.Random.Range( -cdi.hitSparkRandomRange, cdi.hitSparkRandomRange ), blockBoxCenter.y + UnityEngine.Random.Range( -cdi.hitSparkRandomRange, cdi.hitSparkRandomRange ));
						}
					}
					
					result = BLOCKED;
					break;
				}
			}
		}
		
		this.ClearCustomDamageInstances();
		return result;
	}
	
	/// <summary>
	/// Handles freezing attacks. If the enemy can be frozen, touching either box sets freezeTimer
	/// and returns FROZEN with no damage. If cannotBeFrozen is set, a weakpoint touch deals
	/// attackPower damage as a normal hit and a block-box touch is blocked. This method does not
	/// set the frozen flag itself.
	/// </summary>
	protected virtual int DamageCheck_NeeraFreeze(ref FPBaseObject objectRef, Vector2 hitBoxCenter, Vector2 blockBoxCenter)
	{
		// NeeraFreeze Check
		// =========================================
		if (FPStage.ConfirmClassWithPoolTypeID(typeof(NeeraFreeze), NeeraFreeze.classID))
		{
			objectRef = null;
			while(FPStage.ForEach(NeeraFreeze.classID, ref objectRef))
			{
				NeeraFreeze n = (NeeraFreeze)objectRef;
				// Objects of the enemy's own faction are ignored, as in most of the checks below.
				if( n.faction != faction )
				{
					if ((!this.cannotBeFrozen && FPCollision.CheckOOBB(this, hbBlock, objectRef, n.hbTouch, false, false, false)) || FPCollision.CheckOOBB(this, hbWeakpoint, objectRef, n.hbTouch, false, false, false))
					{
						invincibility = n.attackEnemyInvTime;
						n.enemyCollision = true;
						// The spark goes one third of the way from the hitbox centre toward the
						// attacker, (source + 2 * centre) / 3, jittered by up to 10 on each axis.
						// Most checks use this same pattern.
						FPStage.CreateStageObject(HitSpark.classID, ( n.position.x + hitBoxCenter.x*2 ) * 0.33333333f + UnityEngine.Random.Range( -10f,10f ),( n.position.y + hitBoxCenter.y*2 ) * 0.33333333f + UnityEngine.Random.Range( -10f,10f ));
						badgeNeera = true;
						if( this.cannotBeFrozen )
						{
							health -= n.attackPower*receivedDamageMultiplier;
							lastReceivedDamage += n.attackPower*receivedDamageMultiplier;
							lastReceivedDamageUnmodified += n.attackPower;
							// Only a freeze fired by a player collects badge damage and triggers
							// the first-hit bonus.
							FPPlayer parentPlayer = n.parentObject as FPPlayer;
							if( parentPlayer != null)
							{
								if(!this.isHarmless && parentPlayer.characterID == FPCharacterID.NEERA)
								{
									parentPlayer.damageToBadgeUnlock += n.attackPower;
								}
								
								if( this.enableFirstHitDamage )
								{
									// This must run before firstHitAdvantage is zeroed below; in
									// the other order the stored bonus would be read as 0.
									this.ProcessFirstHitAdvantage();
								}
							}
							
							this.firstHitAdvantage = 0f;
							
							FPPlayer p = n.parentObject as FPPlayer;
							
							// An active ELEMENT_BURST powerup on the parent starts or tops up a
							// health drain, scaled by the player's own attackPower rather than the
							// freeze's.
							if(!this.isHarmless && p != null && p.IsPowerupActive(FPPowerup.ELEMENT_BURST)) { this.HealthDrain(p.attackPower, p.characterID); }
							
							if( health <= 0f && !cannotBeKilled )
							{
								// 4.5 is added to the knockback y. The spin here is always
								// negative, whatever the facing.
								SetDeath(n.attackKnockback.x, 4.5f + n.attackKnockback.y);
								deathSpinSpeed = -Mathf.Max(Mathf.Abs(n.attackKnockback.x*1.5f),8);
								// Every return from inside a ForEach loop in this class is
								// preceded by FPStage.ForEachBreak, and any new exit from these
								// loops should keep that pairing.
								FPStage.ForEachBreak();
								return KILLED;
							}
							else
							{
								FPAudio.PlayHitSfx(FPAudio.SFX_HIT_DEEP);
								FPStage.ForEachBreak();
								return DAMAGED;
							}
						}
						else
						{
							// A freeze changes no health and plays no sound here. DamageCheck
							// receives FROZEN with freezeTimer already set.
							freezeTimer = n.freezeTime;
							FPStage.ForEachBreak();
							return FROZEN;
						}
					}
					else if (FPCollision.CheckOOBB(this, hbBlock, objectRef, n.hbTouch, false, false, false))
					{
						invincibility = n.attackEnemyInvTime;
						n.enemyCollision = true;
						FPStage.CreateStageObject(HitBlock.classID, ( n.position.x + blockBoxCenter.x*2 ) * 0.33333333f + UnityEngine.Random.Range( -10f,10f ),( n.position.y + blockBoxCenter.y*2 ) * 0.33333333f + UnityEngine.Random.Range( -10f,10f ));
						FPStage.ForEachBreak();
						return BLOCKED;
					}
				}
			}
		}
		
		return NO_DAMAGE;
	}
	
	/// <summary>
	/// Hits regardless of faction, skipping only explosions flagged isNonDamaging. A hit deals a
	/// flat 20 with invincibility 15, while a block gives invincibility 5. A kill flings the enemy
	/// away from the explosion.
	/// </summary>
	protected virtual int DamageCheck_BigExplosion(ref FPBaseObject objectRef, Vector2 hitBoxCenter, Vector2 blockBoxCenter)
	{
		// BigExplosion Check
		// =========================================
		if (FPStage.ConfirmClassWithPoolTypeID(typeof(BigExplosion), BigExplosion.classID))
		{
			objectRef = null;
			while(FPStage.ForEach(BigExplosion.classID, ref objectRef))
			{
				BigExplosion b = (BigExplosion)objectRef;
				if (b.isNonDamaging) { continue; }
				if (FPCollision.CheckOOBB(this, hbWeakpoint, objectRef, b.hbTouch, false, false, false))
				{
					invincibility = 15;
					health -= 20f*receivedDamageMultiplier;
					lastReceivedDamage += 20f*receivedDamageMultiplier;
					lastReceivedDamageUnmodified += 20f;
					this.firstHitAdvantage = 0f;
					FPStage.CreateStageObject(HitSpark.classID, ( b.position.x + hitBoxCenter.x*2 ) * 0.33333333f + UnityEngine.Random.Range( -20f,20f ),( b.position.y + hitBoxCenter.y*2 ) * 0.33333333f + UnityEngine.Random.Range( -20f,20f ));
					if( health <= 0f && !cannotBeKilled )
					{
						// The launch direction is the angle from the explosion to the enemy, at
						// speed 12 plus 4 upward. An enemy straight above gets velocity (0, 16),
						// and one directly to the right gets (12, 4).
						Vector2 vDiff = new Vector2(this.position.x - b.position.x, this.position.y - b.position.y);
						float vAngle = Mathf.Atan2(vDiff.y, vDiff.x);
						SetDeath(Mathf.Cos(vAngle)*12f, Mathf.Sin(vAngle)*12f + 4f);
						if( direction == FPDirection.FACING_RIGHT ) { deathSpinSpeed = 8f; }
						else { deathSpinSpeed = -8f; }
						FPStage.ForEachBreak();
						return KILLED;
					}
					else
					{
						FPAudio.PlayHitSfx(FPAudio.SFX_HIT_MEDIUM);
						FPStage.ForEachBreak();
						return DAMAGED;
					}
				}
				else if (FPCollision.CheckOOBB(this, hbBlock, objectRef, b.hbTouch, false, false, false))
				{ 
					invincibility = 5;
					FPStage.CreateStageObject(HitBlock.classID, ( b.position.x + blockBoxCenter.x*2 ) * 0.33333333f + UnityEngine.Random.Range( -20f,20f ),( b.position.y + blockBoxCenter.y*2 ) * 0.33333333f + UnityEngine.Random.Range( -20f,20f ));
					FPStage.ForEachBreak();
					return BLOCKED; 
				}
			}
		}
		
		return NO_DAMAGE;
	}
	
	/// <summary>
	/// Damage equals the impact's attackPower. With a parent player, the hit also triggers the
	/// first-hit bonus and hit feedback. For Carol or Bike Carol against an enemy not flagged
	/// harmless, it adds badge damage and sets badgeCarol.
	/// </summary>
	protected virtual int DamageCheck_JumpDiscWarpImpact(ref FPBaseObject objectRef, Vector2 hitBoxCenter, Vector2 blockBoxCenter)
	{
		// JumpDiscWarpImpact Check
		// =========================================
		if (FPStage.ConfirmClassWithPoolTypeID(typeof(JumpDiscWarpImpact), JumpDiscWarpImpact.classID))
		{
			objectRef = null;
			while(FPStage.ForEach(JumpDiscWarpImpact.classID, ref objectRef))
			{
				JumpDiscWarpImpact jd = (JumpDiscWarpImpact)objectRef;
				if( jd.faction != faction )
				{
					if (FPCollision.CheckOOBB(this, hbWeakpoint, objectRef, jd.hbAttack, false, false, false))
					{
						invincibility = jd.attackEnemyInvTime;
						health -= jd.attackPower*receivedDamageMultiplier;
						lastReceivedDamage += jd.attackPower*receivedDamageMultiplier;
						lastReceivedDamageUnmodified += jd.attackPower;
						
						// The bonus applies only when a player launched the impact, and it has to
						// run before the reset of firstHitAdvantage just below.
						if( this.enableFirstHitDamage && jd.parentPlayer != null )
						{
							this.ProcessFirstHitAdvantage();
						}
						
						this.firstHitAdvantage = 0f;
						
						if ( jd.parentPlayer != null )
						{ 
							jd.parentPlayer.ReceiveHitEnemyFeedback(this, jd); 
						}
						
						FPStage.CreateStageObject(HitSpark.classID, (jd.position.x + hitBoxCenter.x*2) * 0.33333333f + UnityEngine.Random.Range(-10f,10f),(jd.position.y + hitBoxCenter.y*2) * 0.33333333f + UnityEngine.Random.Range(-10f,10f));
						if( jd.parentPlayer != null && !isHarmless)
						{
							if(jd.parentPlayer.characterID == FPCharacterID.CAROL || jd.parentPlayer.characterID == FPCharacterID.BIKECAROL )
							{
								jd.parentPlayer.damageToBadgeUnlock += jd.attackPower;
								badgeCarol = true;
							}
						} 
						
						if( health <= 0f && !cannotBeKilled )
						{
							SetDeath(jd.attackKnockback.x, 4.5f + jd.attackKnockback.y);
							if( direction == FPDirection.FACING_RIGHT ) { deathSpinSpeed = Mathf.Max(Mathf.Abs(jd.attackKnockback.x * 1.5f),8); }
							else { deathSpinSpeed = -Mathf.Max(Mathf.Abs(jd.attackKnockback.x * 1.5f),8);}
							FPStage.ForEachBreak();
							return KILLED;
						}
						else
						{
							FPAudio.PlayHitSfx(FPAudio.SFX_HIT_HEAVY);
							FPStage.ForEachBreak();
							return DAMAGED;
						}
					}
					else if (FPCollision.CheckOOBB(this, hbBlock, objectRef, jd.hbAttack, false, false, false))
					{
						invincibility = jd.attackEnemyInvTime;
						FPStage.CreateStageObject(HitBlock.classID, ( jd.position.x + blockBoxCenter.x*2 ) * 0.33333333f + UnityEngine.Random.Range( -10f,10f ),( jd.position.y + blockBoxCenter.y*2 ) * 0.33333333f + UnityEngine.Random.Range( -10f,10f ));
						FPStage.ForEachBreak();
						return BLOCKED;
					}
				}  
			}
		}
		
		return NO_DAMAGE;
	}
	
	/// <summary>
	/// Tests the player's attack box, with the player passed as the first object to CheckOOBB, the
	/// reverse of most checks. A frozen enemy that was missed is retested with an enlarged box. A
	/// weakpoint hit drives lifesteal, badges, hit stun and feedback, and a block still sends
	/// feedback.
	/// </summary>
	protected virtual int DamageCheck_FPPlayer(ref FPBaseObject objectRef, Vector2 hitBoxCenter, Vector2 blockBoxCenter)
	{
		// FPPlayer Check
		// =========================================
		if (FPStage.ConfirmClassWithPoolTypeID(typeof(FPPlayer), FPPlayer.classID))
		{
			objectRef = null;
			while(FPStage.ForEach(FPPlayer.classID, ref objectRef))
			{
				FPPlayer p = (FPPlayer)objectRef;
				// Decides whether ReceiveHitEnemyFeedback is sent after a hit. It is set on any
				// registered hit and cleared only when Carol lands a kill.
				bool testExtraRadius = false;
				if(p.faction != faction)
				{
					bool hitRegistered = false;
					if (FPCollision.CheckOOBB(objectRef, p.hbAttack, this, this.hbWeakpoint, false, false, false))
					{
						hitRegistered = true;
						testExtraRadius = true;
					}
					
					if(this.frozen && !hitRegistered)
					{
						// The frozen box spans at least -40..40 on both axes and keeps any larger
						// weakpoint extent. For example, left -16 and right 64 become -40..64.
						FPHitBox frozenHB;
						frozenHB = new FPHitBox();
						frozenHB.left = Mathf.Min(this.hbWeakpoint.left, -40f);
						frozenHB.right = Mathf.Max(this.hbWeakpoint.right, 40f);
						frozenHB.top = Mathf.Max ( this.hbWeakpoint.top, 40 );
						frozenHB.bottom = Mathf.Min ( this.hbWeakpoint.bottom, -40 );
						frozenHB.enabled = true;
						
						if (FPCollision.CheckOOBB(objectRef, p.hbAttack, this, frozenHB, false, false, false))
						{
							hitRegistered = true;
							testExtraRadius = true;
						}
					}
					
					if(hitRegistered)
					{ 
						invincibility = p.attackEnemyInvTime;
						if(!this.noLifesteal)
						{
							// Lifesteal credit is capped by the health left before the hit, so
							// overkill is not counted: health 3 against a scaled attack of 5 adds
							// 3.
							p.damageInflicted += Mathf.Min(p.attackPower*receivedDamageMultiplier, this.health);
						}
						health -= p.attackPower*receivedDamageMultiplier;
						lastReceivedDamage += p.attackPower*receivedDamageMultiplier;
						lastReceivedDamageUnmodified += p.attackPower;
						
						this.badgePacifist = false;
						
						if( this.enableFirstHitDamage )
						{
							this.ProcessFirstHitAdvantage();
						}
						
						this.firstHitAdvantage = 0f;
						
						if(!this.isHarmless && p.IsPowerupActive(FPPowerup.ELEMENT_BURST)) { this.HealthDrain(p.attackPower, p.characterID); }
						
						// Hit stun is applied only when the player is not already stunned, so
						// repeated hits do not extend it.
						if( p.hitStun <= 0f )
						{
							p.hitStun = p.attackHitstun;
						}
						
						// This spark sits a quarter of the way from the hitbox centre toward the
						// player, (player + 3 * centre) / 4, jittered by up to 20.
						FPStage.CreateStageObject(HitSpark.classID, (p.position.x + hitBoxCenter.x*3f) * 0.25f + UnityEngine.Random.Range(-20f,20f),(p.position.y + hitBoxCenter.y*3f) * 0.25f + UnityEngine.Random.Range(-20f,20f));
						if(!isHarmless)
						{
							// Badge damage counts for the dragon boost states and for Carol, Bike
							// Carol and Neera, using the unscaled attackPower.
							if(  p.state == p.State_Lilac_DragonBoostPt1 || p.state == p.State_Lilac_DragonBoostPt2 || p.characterID == FPCharacterID.CAROL || p.characterID == FPCharacterID.BIKECAROL || p.characterID == FPCharacterID.NEERA )
							{
								p.damageToBadgeUnlock += p.attackPower;
							}
						}
						if( p.state == p.State_Lilac_DragonBoostPt1 || p.state == p.State_Lilac_DragonBoostPt2 ) { badgeLilac = true; }
						else if( p.state == p.State_Carol_JumpDiscWarp ) { badgeCarol = true; }
						
						if( health <= 0f && !cannotBeKilled )
						{
							// A kill by Carol sends no ReceiveHitEnemyFeedback.
							if( p.characterID == FPCharacterID.CAROL ) { testExtraRadius = false; }
							SetDeath(p.attackKnockback.x, 4.5f + p.attackKnockback.y);
							if( direction == FPDirection.FACING_RIGHT ) { deathSpinSpeed = Mathf.Max(Mathf.Abs(p.attackKnockback.x * 1.5f),8); }
							else { deathSpinSpeed = -Mathf.Max(Mathf.Abs(p.attackKnockback.x * 1.5f),8); }
							if(testExtraRadius) { p.ReceiveHitEnemyFeedback(this); }
							FPStage.ForEachBreak();
							return KILLED;
						}
						else
						{
							FPAudio.PlaySfx(p.attackSfx);
							if(testExtraRadius) { p.ReceiveHitEnemyFeedback(this); }
							FPStage.ForEachBreak();
							return DAMAGED;
						}
					}
					else
					{ 
						// On a block, health is untouched, but hit stun and feedback still reach
						// the player.
						if (FPCollision.CheckOOBB(objectRef, p.hbAttack, this, this.hbBlock, false, false, false))
						{
							invincibility = p.attackEnemyInvTime;
							if( p.hitStun <= 0f )
							{
								p.hitStun = p.attackHitstun;
							}
							FPStage.CreateStageObject(HitBlock.classID, (p.position.x + blockBoxCenter.x*3f) * 0.25f + UnityEngine.Random.Range(-10f,10f),(p.position.y + blockBoxCenter.y*3f) * 0.25f + UnityEngine.Random.Range(-10f,10f));
							p.ReceiveHitEnemyFeedback(this);
							FPStage.ForEachBreak();
							return BLOCKED;
						}
					}
				} 
			}
		}
		
		return NO_DAMAGE;
	}
	
	/// <summary>
	/// Walks each type in ARRAY_PlayerBossTypes, skipping any whose class ID comes back negative,
	/// and treats each instance's attack box like a player's. There is no lifesteal, badge damage
	/// or first-hit bonus here, but a hit still clears badgePacifist and zeroes firstHitAdvantage.
	/// </summary>
	protected virtual int DamageCheck_PlayerBosses(ref FPBaseObject objectRef, Vector2 hitBoxCenter, Vector2 blockBoxCenter)
	{
		// PlayerBoss Check
		// =========================================
		for(int i = 0; i < ARRAY_PlayerBossTypes.Length; i++)
		{
			int playerBossTypeClassID = FPBaseEnemy.GetPlayerBossTypeClassID(ARRAY_PlayerBossTypes[i]);
			if(playerBossTypeClassID < 0) { continue; }

			// objectRef restarts at null for each boss type, so every ForEach walk begins fresh.
			objectRef = null;
			while(FPStage.ForEach(playerBossTypeClassID, ref objectRef))
			{
				PlayerBoss p = (PlayerBoss)objectRef;
				if( p.faction != faction )
				{
					// Collides with hit/weak point
					if (FPCollision.CheckOOBB(objectRef, p.hbAttack, this, this.hbWeakpoint, false, false, false))
					{
						invincibility = p.attackEnemyInvTime;
						health -= p.attackPower*receivedDamageMultiplier;
						lastReceivedDamage += p.attackPower*receivedDamageMultiplier;
						lastReceivedDamageUnmodified += p.attackPower;
						
						this.badgePacifist = false;
						
						this.firstHitAdvantage = 0f;
						
						if( p.hitStun <= 0f ) { p.hitStun = p.attackHitstun; }
						
						FPStage.CreateStageObject(HitSpark.classID, (p.position.x + hitBoxCenter.x*3f) * 0.25f + UnityEngine.Random.Range(-20f,20f),(p.position.y + hitBoxCenter.y*3f) * 0.25f + UnityEngine.Random.Range(-20f,20f));
						
						if( health <= 0f && !cannotBeKilled )
						{
							SetDeath(p.attackKnockback.x, 4.5f + p.attackKnockback.y);
							if( direction == FPDirection.FACING_RIGHT ) { deathSpinSpeed = Mathf.Max(Mathf.Abs(p.attackKnockback.x * 1.5f),8); }
							else { deathSpinSpeed = -Mathf.Max(Mathf.Abs(p.attackKnockback.x * 1.5f),8); }
							FPStage.ForEachBreak();
							return KILLED;
						}
						else
						{
							FPAudio.PlaySfx(p.attackSfx);
							FPStage.ForEachBreak();
							return DAMAGED;
						}
					}
					else if (FPCollision.CheckOOBB(objectRef, p.hbAttack, this, this.hbBlock, false, false, false))
					{
						invincibility = p.attackEnemyInvTime;
						if( p.hitStun <= 0f )
						{
							p.hitStun = p.attackHitstun;
						}
						FPStage.CreateStageObject(HitBlock.classID, (p.position.x + blockBoxCenter.x*3f) * 0.25f + UnityEngine.Random.Range(-10f,10f),(p.position.y + blockBoxCenter.y*3f) * 0.25f + UnityEngine.Random.Range(-10f,10f));
						FPStage.ForEachBreak();
						return BLOCKED;
					}
				} 
			}
		}
		
		return NO_DAMAGE;
	}
	
	/// <summary>
	/// The first damaging contact of an explosion uses firstHitPower and later contacts use
	/// attackPower. firstHit is stored on the explosion, so once it is set, that explosion deals
	/// attackPower to every enemy it touches afterwards.
	/// </summary>
	protected virtual int DamageCheck_BoostExplosion(ref FPBaseObject objectRef, Vector2 hitBoxCenter, Vector2 blockBoxCenter)
	{
		// BoostExplosion Check
		// =========================================
		if (FPStage.ConfirmClassWithPoolTypeID(typeof(BoostExplosion), BoostExplosion.classID))
		{
			objectRef = null;
			while(FPStage.ForEach(BoostExplosion.classID, ref objectRef))
			{
				BoostExplosion b = (BoostExplosion)objectRef;
				if( b.faction != faction)
				{
					if (FPCollision.CheckOOBB(this, hbWeakpoint, objectRef, b.hbAttack, false, false, false))
					{
						invincibility = b.attackEnemyInvTime;
						if( !b.firstHit )
						{
							health -= b.firstHitPower*receivedDamageMultiplier;
							lastReceivedDamage += b.firstHitPower*receivedDamageMultiplier;
							lastReceivedDamageUnmodified += b.firstHitPower;
						}
						else
						{
							health -= b.attackPower*receivedDamageMultiplier;
							lastReceivedDamage += b.attackPower*receivedDamageMultiplier;
							lastReceivedDamageUnmodified += b.attackPower;
						}
						
						// The bonus applies only when the explosion belongs to a player, and it
						// runs before firstHitAdvantage is zeroed.
						if( this.enableFirstHitDamage && b.parentObject as FPPlayer != null )
						{
							this.ProcessFirstHitAdvantage();
						}
						
						this.firstHitAdvantage = 0f;
						
						FPPlayer tempPlayer = b.parentObject as FPPlayer;
						if( tempPlayer != null ) { tempPlayer.ReceiveHitEnemyFeedback(this, b); }
						b.firstHit = true;
						// badgeLilac is set on every damaging contact from a boost explosion.
						badgeLilac = true;
						if( health <= 0f && !cannotBeKilled )
						{
							SetDeath(b.attackKnockback.x, 4.5f + b.attackKnockback.y);
							FPStage.CreateStageObject(HitSpark.classID, (b.position.x + hitBoxCenter.x*2) * 0.33333333f + UnityEngine.Random.Range(-20f,20f),(b.position.y + hitBoxCenter.y*2) * 0.33333333f + UnityEngine.Random.Range(-20f,20f));
							if( direction == FPDirection.FACING_RIGHT ) { deathSpinSpeed = Mathf.Max(Mathf.Abs(b.attackKnockback.x * 1.5f),8); }
							else { deathSpinSpeed = -Mathf.Max(Mathf.Abs(b.attackKnockback.x * 1.5f),8); }
							FPStage.ForEachBreak();
							return KILLED;
						}
						else
						{
							FPAudio.PlayHitSfx(FPAudio.SFX_HIT_MEDIUM);
							FPStage.ForEachBreak();
							return DAMAGED;
						}
					}
					else if (FPCollision.CheckOOBB(this, hbBlock, objectRef, b.hbAttack, false, false, false))
					{
						invincibility = b.attackEnemyInvTime;
						FPStage.CreateStageObject(HitBlock.classID, (b.position.x + blockBoxCenter.x*2) * 0.33333333f + UnityEngine.Random.Range(-20f,20f),(b.position.y + blockBoxCenter.y*2) * 0.33333333f + UnityEngine.Random.Range(-20f,20f));
						FPStage.ForEachBreak();
						return BLOCKED;
					}
				} 
			}
		}
		
		return NO_DAMAGE;
	}
	
	/// <summary>
	/// Deals the fireball's attackPower, flags its enemyCollision on both hit and block, and sets
	/// badgeLilac on a hit. The death spin is always negative.
	/// </summary>
	protected virtual int DamageCheck_BoostFireball(ref FPBaseObject objectRef, Vector2 hitBoxCenter, Vector2 blockBoxCenter)
	{
		// BoostFireball Check
		// =========================================
		if (FPStage.ConfirmClassWithPoolTypeID(typeof(BoostFireball), BoostFireball.classID))
		{
			objectRef = null;
			while(FPStage.ForEach(BoostFireball.classID, ref objectRef))
			{
				BoostFireball b = (BoostFireball)objectRef;
				if( b.faction != faction)
				{
					if (FPCollision.CheckOOBB(this, hbWeakpoint, objectRef, b.hbTouch, false, false, false))
					{
						invincibility = b.attackEnemyInvTime;
						health -= b.attackPower*receivedDamageMultiplier;
						lastReceivedDamage += b.attackPower*receivedDamageMultiplier;
						lastReceivedDamageUnmodified += b.attackPower;
						
						if( this.enableFirstHitDamage && b.parentObject as FPPlayer != null )
						{
							this.ProcessFirstHitAdvantage();
						}
						
						this.firstHitAdvantage = 0f;
						
						b.enemyCollision = true;
						FPStage.CreateStageObject(HitSpark.classID, (b.position.x + hitBoxCenter.x*2) * 0.33333333f + UnityEngine.Random.Range(-10f,10f),(b.position.y + hitBoxCenter.y*2) * 0.33333333f + UnityEngine.Random.Range(-10f,10f));
						
						badgeLilac = true;
						
						if( health <= 0f && !cannotBeKilled )
						{
							SetDeath(b.attackKnockback.x, 4.5f + b.attackKnockback.y);
							deathSpinSpeed = -Mathf.Max(Mathf.Abs(b.attackKnockback.x * 1.5f),8);
							FPStage.ForEachBreak();
							return KILLED;
						}
						else
						{
							FPAudio.PlayHitSfx(FPAudio.SFX_HIT_MEDIUM);
							FPStage.ForEachBreak();
							return DAMAGED;
						}
					}
					else if (FPCollision.CheckOOBB(this, hbBlock, objectRef, b.hbTouch, false, false, false))
					{
						invincibility = b.attackEnemyInvTime;
						b.enemyCollision = true;
						FPStage.CreateStageObject(HitBlock.classID, ( b.position.x + blockBoxCenter.x*2 ) * 0.33333333f + UnityEngine.Random.Range( -10f,10f ),( b.position.y + blockBoxCenter.y*2 ) * 0.33333333f + UnityEngine.Random.Range( -10f,10f ));
						FPStage.ForEachBreak();
						return BLOCKED;
					}
				} 
			}
		}
		
		return NO_DAMAGE;
	}
	
	/// <summary>
	/// Besides the usual damage, this check resets the disc's own hitStun on a hit or block and may
	/// redirect the disc's target to this enemy.
	/// </summary>
	protected virtual int DamageCheck_CarolJumpDisc(ref FPBaseObject objectRef, Vector2 hitBoxCenter, Vector2 blockBoxCenter)
	{
		// CarolJumpDisc Check
		// =========================================
		if (FPStage.ConfirmClassWithPoolTypeID(typeof(CarolJumpDisc), CarolJumpDisc.classID))
		{
			objectRef = null;
			while(FPStage.ForEach(CarolJumpDisc.classID, ref objectRef))
			{
				CarolJumpDisc c = (CarolJumpDisc)objectRef;
				if( faction != c.faction)
				{
					if (FPCollision.CheckOOBB(this, hbWeakpoint, objectRef, c.hbTouch, false, false, false))
					{
						invincibility = c.attackEnemyInvTime;
						health -= c.attackPower*receivedDamageMultiplier;
						lastReceivedDamage += c.attackPower*receivedDamageMultiplier;
						lastReceivedDamageUnmodified += c.attackPower;
						
						if( this.enableFirstHitDamage && c.parentObject != null )
						{
							this.ProcessFirstHitAdvantage();
						}
						
						this.firstHitAdvantage = 0f;
						
						if( c.parentObject != null )
						{
							c.parentObject.ReceiveHitEnemyFeedback(this, c);
						}
						
						// The health drain uses the parent player's attackPower, not the disc's.
						if(!this.isHarmless && c.parentObject != null && c.parentObject.IsPowerupActive(FPPowerup.ELEMENT_BURST)) { this.HealthDrain(c.parentObject.attackPower, c.parentObject.characterID); }
						
						c.hitStun = c.attackHitStun;
						
						// A surviving enemy takes over the disc when the disc has no target, when
						// its enemy target is at 0 health or less, or when its player target is in
						// a KO state. A target of any other type is kept. A disc aimed at an enemy
						// with health 0 switches to this one.
						if (c.targetEnemy != this)
						{
							if (health > 0f)
							{
								bool b = (c.targetEnemy == null);
								if (!b)
								{
									FPBaseEnemy e = (c.targetEnemy as FPBaseEnemy);
									if (e != null) { b = (e.health <= 0f); }
									else
									{
										FPPlayer fp = (c.targetEnemy as FPPlayer);
										if (fp != null)
										{
											b = (fp.state == fp.State_KO || fp.state == fp.State_KO_Recover || fp.state == fp.State_CrushKO);
										}
									}
								}
								
								if (b) { c.targetEnemy = this; }
							}
						}
						
						FPStage.CreateStageObject(HitSpark.classID, (c.position.x + hitBoxCenter.x*2) * 0.33333333f + UnityEngine.Random.Range(-20f,20f),(c.position.y + hitBoxCenter.y*2) * 0.33333333f + UnityEngine.Random.Range(-20f,20f));
						if(c.parentObject != null && !isHarmless)
						{
							if(c.parentObject.characterID == FPCharacterID.CAROL || c.parentObject.characterID == FPCharacterID.BIKECAROL )
							{
								// Badge damage here adds the parent's attackPower, not the disc's.
								c.parentObject.damageToBadgeUnlock += c.parentObject.attackPower;
								badgeCarol = true;
							}
						}
						
						if( health <= 0f && !cannotBeKilled )
						{
							SetDeath(c.attackKnockback.x, 4.5f + c.attackKnockback.y);
							if( direction == FPDirection.FACING_RIGHT ) { deathSpinSpeed = Mathf.Max(Mathf.Abs(c.attackKnockback.x * 1.5f),8); }
							else { deathSpinSpeed = -Mathf.Max(Mathf.Abs(c.attackKnockback.x * 1.5f),8); }
							FPStage.ForEachBreak();
							return KILLED;
						}
						else
						{
							FPAudio.PlayHitSfx(FPAudio.SFX_HIT_MEDIUM);
							FPStage.ForEachBreak();
							return DAMAGED;
						}
					}
					else if (FPCollision.CheckOOBB(this, hbBlock, objectRef, c.hbTouch, false, false, false))
					{
						invincibility = c.attackEnemyInvTime;
						
						c.hitStun = c.attackHitStun;
						
						FPStage.CreateStageObject(HitBlock.classID, (c.position.x + blockBoxCenter.x*2) * 0.33333333f + UnityEngine.Random.Range(-20f,20f),(c.position.y + blockBoxCenter.y*2) * 0.33333333f + UnityEngine.Random.Range(-20f,20f));
						FPStage.ForEachBreak();
						return BLOCKED;
					}
				} 
			}
		}
		
		return NO_DAMAGE;
	}
	
	/// <summary>
	/// Each cube hits or is blocked at most once, because enemyCollision set on contact makes later
	/// calls skip it. Damage is attackPower times the parent's GetAttackModifier, halved under
	/// ENEMY_ARMOR. With attackPower 4, modifier 1.2, armor on and multiplier 1, the hit deals 4 *
	/// 1.2 * 0.5 = 2.4.
	/// </summary>
	protected virtual int DamageCheck_MillaCube(ref FPBaseObject objectRef, Vector2 hitBoxCenter, Vector2 blockBoxCenter)
	{
		// MillaCube Check
		// =========================================
		if (FPStage.ConfirmClassWithPoolTypeID(typeof(MillaCube), MillaCube.classID))
		{
			objectRef = null;
			while(FPStage.ForEach(MillaCube.classID, ref objectRef))
			{
				MillaCube m = (MillaCube)objectRef;
				if (m.faction != faction && !m.enemyCollision)
				{
					if (FPCollision.CheckOOBB(this, hbWeakpoint, objectRef, m.hbTouch, false, false, false))
					{
						FPPlayer p = m.parentObject as FPPlayer;
						float attackModifier = 1f;
						if (p != null)
						{
							attackModifier *= p.GetAttackModifier();
							if(p.IsPowerupActive(FPPowerup.ENEMY_ARMOR)) { attackModifier *= 0.5f; }
							if(this.enableFirstHitDamage) { this.ProcessFirstHitAdvantage(); }
						}
						
						// Invincibility is fixed at 2 here, whatever the cube's settings.
						invincibility = 2;
						health -= m.attackPower*attackModifier*receivedDamageMultiplier;
						lastReceivedDamage += m.attackPower*attackModifier*receivedDamageMultiplier;
						lastReceivedDamageUnmodified += m.attackPower*attackModifier;
						
						badgePacifist = false;
						firstHitAdvantage = 0f;
						if(!this.isHarmless && p != null && p.IsPowerupActive(FPPowerup.ELEMENT_BURST)) { this.HealthDrain(p.attackPower, p.characterID); } 
						
						m.enemyCollision = true;
						m.ignoreTerrain = true;
						FPStage.CreateStageObject(HitSpark.classID, (m.position.x + hitBoxCenter.x*2) * 0.33333333f + UnityEngine.Random.Range(-10f,10f),(m.position.y + hitBoxCenter.y*2) * 0.33333333f + UnityEngine.Random.Range(-10f,10f));
						if( health <= 0f && !cannotBeKilled )
						{
							SetDeath(m.attackKnockback.x, 4.5f + m.attackKnockback.y);
							deathSpinSpeed = -Mathf.Max(Mathf.Abs(m.attackKnockback.x * 1.5f),8);
							FPStage.ForEachBreak();
							return KILLED;
						}
						else
						{
							FPAudio.PlayHitSfx(FPAudio.SFX_HIT_MEDIUM);
							FPStage.ForEachBreak();
							return DAMAGED;
						}
					}
					else if (FPCollision.CheckOOBB(this, hbBlock, objectRef, m.hbTouch, false, false, false))
					{
						invincibility = 2;
						m.enemyCollision = true;
						FPStage.CreateStageObject(HitBlock.classID, (m.position.x + blockBoxCenter.x*2) * 0.33333333f + UnityEngine.Random.Range(-10f,10f),(m.position.y + blockBoxCenter.y*2) * 0.33333333f + UnityEngine.Random.Range(-10f,10f));
						FPStage.ForEachBreak();
						return BLOCKED;
					}
				} 
			}
		}
		
		return NO_DAMAGE;
	}
		
	/// <summary>
	/// Uses the shield's attack box as the first object, like the player check, with the same
	/// attack modifier and armor halving as cubes. A hit from a shield with attackPower above 8
	/// sets badgeMilla.
	/// </summary>
	protected virtual int DamageCheck_MillaShield(ref FPBaseObject objectRef, Vector2 hitBoxCenter, Vector2 blockBoxCenter)
	{
		// MillaShield Check
		// =========================================
		if (FPStage.ConfirmClassWithPoolTypeID(typeof(MillaShield), MillaShield.classID))
		{
			objectRef = null;
			while(FPStage.ForEach(MillaShield.classID, ref objectRef))
			{
				MillaShield m = (MillaShield)objectRef;
				if( m.faction != faction )
				{
					if (FPCollision.CheckOOBB(objectRef, m.hbAttack, this, this.hbWeakpoint, false, false, false))
					{ 
						FPPlayer p = m.parentObject;
						float attackModifier = 1f;
						if (p != null)
						{
							attackModifier *= p.GetAttackModifier();
							if(p.IsPowerupActive(FPPowerup.ENEMY_ARMOR)) { attackModifier *= 0.5f; }
						}
						
						invincibility = m.attackEnemyInvTime;
						if( !noLifesteal && p != null)
						{
							// Lifesteal credit uses the shield's raw attackPower, capped by the
							// health before the hit.
							p.damageInflicted += Mathf.Min(m.attackPower, health);
						}
						health -= m.attackPower*attackModifier*receivedDamageMultiplier;
						lastReceivedDamage += m.attackPower*attackModifier*receivedDamageMultiplier;
						lastReceivedDamageUnmodified += m.attackPower*attackModifier;
						
						this.badgePacifist = false;
						
						if( this.enableFirstHitDamage && p != null )
						{
							this.ProcessFirstHitAdvantage();
						}
						
						this.firstHitAdvantage = 0f;
						
						if(!this.isHarmless && p != null && m.parentObject.IsPowerupActive(FPPowerup.ELEMENT_BURST)) { this.HealthDrain(m.parentObject.attackPower, m.parentObject.characterID); }
						
						FPStage.CreateStageObject(HitSpark.classID, (m.position.x + hitBoxCenter.x*2) * 0.33333333f + UnityEngine.Random.Range(-20f,20f),(m.position.y + hitBoxCenter.y*2) * 0.33333333f + UnityEngine.Random.Range(-20f,20f));
						if(m.attackPower > 8f) { this.badgeMilla = true; }
						if( health <= 0f && !cannotBeKilled )
						{
							SetDeath(m.attackKnockback.x, 4.5f + m.attackKnockback.y);
							if( direction == FPDirection.FACING_RIGHT ) { deathSpinSpeed = Mathf.Max(Mathf.Abs(m.attackKnockback.x * 1.5f),8); }
							else { deathSpinSpeed = -Mathf.Max(Mathf.Abs(m.attackKnockback.x * 1.5f),8); }
							FPStage.ForEachBreak();
							return KILLED;
						}
						else
						{
							// A super shield plays the heavy hit sound and a normal shield the
							// medium one.
							if(m.superShield) { FPAudio.PlayHitSfx(FPAudio.SFX_HIT_HEAVY); }
							else { FPAudio.PlayHitSfx(FPAudio.SFX_HIT_MEDIUM); }
							FPStage.ForEachBreak();
							return DAMAGED;
						}
					}
					else if (FPCollision.CheckOOBB(objectRef, m.hbAttack, this, this.hbBlock, false, false, false))
					{
						invincibility = m.attackEnemyInvTime;
						FPStage.CreateStageObject(HitBlock.classID, (m.position.x + blockBoxCenter.x*2) * 0.33333333f + UnityEngine.Random.Range(-20f,20f),(m.position.y + blockBoxCenter.y*2) * 0.33333333f + UnityEngine.Random.Range(-20f,20f));
						FPStage.ForEachBreak();
						return BLOCKED;
					}
				} 
			}
		}
		return NO_DAMAGE;
	}
	
	/// <summary>
	/// Deals the wall's attackPower and flags its enemyCollision on both hit and block. badgeNeera
	/// is set on every hit, while badge damage counts only when the parent is Neera.
	/// </summary>
	protected virtual int DamageCheck_NeeraIceWall(ref FPBaseObject objectRef, Vector2 hitBoxCenter, Vector2 blockBoxCenter)
	{
		// NeeraIceWall Check
		// =========================================
		if (FPStage.ConfirmClassWithPoolTypeID(typeof(NeeraIceWall), NeeraIceWall.classID))
		{
			objectRef = null;
			while(FPStage.ForEach(NeeraIceWall.classID, ref objectRef))
			{
				NeeraIceWall n = (NeeraIceWall)objectRef;
				if( n.faction != faction )
				{
					if (FPCollision.CheckOOBB(this, hbWeakpoint, objectRef, n.hbTouch, false, false, false))
					{
						invincibility = n.attackEnemyInvTime;
						n.enemyCollision = true;
						FPStage.CreateStageObject(HitSpark.classID, ( n.position.x + hitBoxCenter.x*2 ) * 0.33333333f + UnityEngine.Random.Range( -10f,10f ),( n.position.y + hitBoxCenter.y*2 ) * 0.33333333f + UnityEngine.Random.Range( -10f,10f ));
						health -= n.attackPower*receivedDamageMultiplier;
						lastReceivedDamage += n.attackPower*receivedDamageMultiplier;
						lastReceivedDamageUnmodified += n.attackPower;
						if( n.parentObject != null )
						{
							if(!this.isHarmless && n.parentObject.characterID == FPCharacterID.NEERA)
							{
								n.parentObject.damageToBadgeUnlock += n.attackPower;
							}
							
							if( this.enableFirstHitDamage )
							{
								this.ProcessFirstHitAdvantage();
							}
						}
						
						this.firstHitAdvantage = 0f;
						
						FPPlayer p = n.parentObject;
						if(!this.isHarmless && p != null && p.IsPowerupActive(FPPowerup.ELEMENT_BURST)) { this.HealthDrain(p.attackPower, p.characterID); }
						
						badgeNeera = true;
						
						if( health <= 0f && !cannotBeKilled )
						{
							SetDeath(n.attackKnockback.x, 4.5f + n.attackKnockback.y);
							deathSpinSpeed = -Mathf.Max(Mathf.Abs(n.attackKnockback.x*1.5f),8);
							FPStage.ForEachBreak();
							return KILLED;
						}
						else
						{
							FPAudio.PlayHitSfx(FPAudio.SFX_HIT_DEEP);
							FPStage.ForEachBreak();
							return DAMAGED;
						}
					}
					else if (FPCollision.CheckOOBB(this, hbBlock, objectRef, n.hbTouch, false, false, false))
					{ 
						invincibility = n.attackEnemyInvTime;
						n.enemyCollision = true;
						FPStage.CreateStageObject(HitBlock.classID, ( n.position.x + blockBoxCenter.x*2 ) * 0.33333333f + UnityEngine.Random.Range( -10f,10f ),( n.position.y + blockBoxCenter.y*2 ) * 0.33333333f + UnityEngine.Random.Range( -10f,10f ));
						FPStage.ForEachBreak();
						return BLOCKED;
					}
				} 
			}
		}
		
		return NO_DAMAGE;
	}
	
	/// <summary>
	/// Skips projectiles fired by this enemy and those whose timeBeforeCollisions is still
	/// positive. With a player parent, damage scales like a Milla cube. Invincibility is fixed at 3
	/// on a hit and 5 on a block, and the projectile's collision flag is set either way.
	/// </summary>
	protected virtual int DamageCheck_ProjectileBasic(ref FPBaseObject objectRef, Vector2 hitBoxCenter, Vector2 blockBoxCenter)
	{
		// ProjectileBasic Check
		// =========================================
		if (FPStage.ConfirmClassWithPoolTypeID(typeof(ProjectileBasic), ProjectileBasic.classID))
		{
			objectRef = null;
			while(FPStage.ForEach(ProjectileBasic.classID, ref objectRef))
			{
				ProjectileBasic p = (ProjectileBasic)objectRef;
				if( p.faction != faction && p.parentObject != this && p.timeBeforeCollisions <= 0f)
				{
					if (FPCollision.CheckOOBB(this, hbWeakpoint, objectRef, p.hbTouch, false, false, false))
					{
						FPPlayer player = p.parentObject as FPPlayer;
						float attackModifier = 1f;
						if (player != null)
						{
							attackModifier *= player.GetAttackModifier();
							if(player.IsPowerupActive(FPPowerup.ENEMY_ARMOR)) { attackModifier *= 0.5f; }
						}
						
						invincibility = 3;
						health -= p.attackPower*attackModifier*receivedDamageMultiplier;
						lastReceivedDamage += p.attackPower*attackModifier*receivedDamageMultiplier;
						lastReceivedDamageUnmodified += p.attackPower*attackModifier;
						
						if (player != null)
						{
							if(!this.isHarmless &&  player.characterID == FPCharacterID.NEERA)
							{
								player.damageToBadgeUnlock += p.attackPower;
							}
							
							if( this.enableFirstHitDamage )
							{
								this.ProcessFirstHitAdvantage();
							}
						}
						
						this.firstHitAdvantage = 0f;
						
						if(!this.isHarmless && player != null && player.IsPowerupActive(FPPowerup.ELEMENT_BURST)) { this.HealthDrain(player.attackPower, player.characterID); }
						
						p.collision = true;
						FPStage.CreateStageObject(HitSpark.classID, (p.position.x + hitBoxCenter.x*2) * 0.33333333f + UnityEngine.Random.Range(-10f,10f),(p.position.y + hitBoxCenter.y*2) * 0.33333333f + UnityEngine.Random.Range(-10f,10f));
						if( health <= 0f && !cannotBeKilled )
						{
							// The death velocity is half the projectile's velocity plus 4.5
							// upward. A velocity of (10, 2) gives SetDeath(5, 5.5) and a spin of
							// -10.
							SetDeath(p.velocity.x*0.5f, 4.5f + p.velocity.y*0.5f);
							deathSpinSpeed = -Mathf.Max(Mathf.Abs(p.velocity.x),8);
							FPStage.ForEachBreak();
							return KILLED;
						}
						else
						{
							FPAudio.PlaySfx(p.sfxEnemyHit);
							FPStage.ForEachBreak();
							return DAMAGED;
						}
					}
					else if (FPCollision.CheckOOBB(this, hbBlock, objectRef, p.hbTouch, false, false, false))
					{
						invincibility = 5; 
						p.collision = true;
						FPStage.CreateStageObject(HitBlock.classID, (p.position.x + blockBoxCenter.x*2) * 0.33333333f + UnityEngine.Random.Range(-10f,10f),(p.position.y + blockBoxCenter.y*2) * 0.33333333f + UnityEngine.Random.Range(-10f,10f));
						FPStage.ForEachBreak();
						return BLOCKED;
					}
				} 
			}
		}
		
		return NO_DAMAGE;
	}
	
	/// <summary>
	/// Works like ProjectileBasic, except that damage is the rocket's attackPower with no player
	/// modifier, and there is no badge damage or health drain.
	/// </summary>
	protected virtual int DamageCheck_ProjectileRocket(ref FPBaseObject objectRef, Vector2 hitBoxCenter, Vector2 blockBoxCenter)
	{
		// ProjectileRocket Check
		// =========================================
		if (FPStage.ConfirmClassWithPoolTypeID(typeof(ProjectileRocket), ProjectileRocket.classID))
		{
			objectRef = null;
			while(FPStage.ForEach(ProjectileRocket.classID, ref objectRef))
			{
				ProjectileRocket p = (ProjectileRocket)objectRef;
				if( p.faction != faction && p.parentObject != this && p.timeBeforeCollisions <= 0f)
				{
					if (FPCollision.CheckOOBB(this, hbWeakpoint, objectRef, p.hbTouch, false, false, false))
					{
						invincibility = 3;
						health -= p.attackPower*receivedDamageMultiplier;
						lastReceivedDamage += p.attackPower*receivedDamageMultiplier;
						lastReceivedDamageUnmodified += p.attackPower;
						
						if( this.enableFirstHitDamage && p.parentObject as FPPlayer != null )
						{
							this.ProcessFirstHitAdvantage();
						}
						
						this.firstHitAdvantage = 0f;
						
						p.collision = true;
						FPStage.CreateStageObject(HitSpark.classID, (p.position.x + hitBoxCenter.x*2) * 0.33333333f + UnityEngine.Random.Range(-10f,10f),(p.position.y + hitBoxCenter.y*2) * 0.33333333f + UnityEngine.Random.Range(-10f,10f));
						if( health <= 0f && !cannotBeKilled )
						{
							SetDeath(p.velocity.x*0.5f, 4.5f + p.velocity.y*0.5f);
							deathSpinSpeed = -Mathf.Max(Mathf.Abs(p.velocity.x),8);
							FPStage.ForEachBreak();
							return KILLED;
						}
						else
						{
							FPAudio.PlaySfx(p.sfxEnemyHit);
							FPStage.ForEachBreak();
							return DAMAGED;
						}
					}
					else if (FPCollision.CheckOOBB(this, hbBlock, objectRef, p.hbTouch, false, false, false))
					{
						invincibility = 5; 
						p.collision = true;
						FPStage.CreateStageObject(HitBlock.classID, (p.position.x + blockBoxCenter.x*2) * 0.33333333f + UnityEngine.Random.Range(-10f,10f),(p.position.y + blockBoxCenter.y*2) * 0.33333333f + UnityEngine.Random.Range(-10f,10f));
						FPStage.ForEachBreak();
						return BLOCKED;
					}
				} 
			}
		}
		
		return NO_DAMAGE;
	}
	
	/// <summary>
	/// Bombs of another faction not fired by this enemy deal a flat 5 with invincibility 5. The
	/// death velocity copies the bomb's velocity plus 4.5 upward.
	/// </summary>
	protected virtual int DamageCheck_PellerBomb(ref FPBaseObject objectRef, Vector2 hitBoxCenter, Vector2 blockBoxCenter)
	{
		// PellerBomb Check
		// =========================================
		if (FPStage.ConfirmClassWithPoolTypeID(typeof(PellerBomb), PellerBomb.classID))
		{
			objectRef = null;
			while(FPStage.ForEach(PellerBomb.classID, ref objectRef))
			{
				PellerBomb p = (PellerBomb)objectRef;
				if (p.faction != faction && p.parentObject != this)
				{
					if (FPCollision.CheckOOBB(this, hbWeakpoint, objectRef, p.hbTouch, false, false, false))
					{
						invincibility = 5; 
						health -= 5*receivedDamageMultiplier;
						lastReceivedDamage += 5*receivedDamageMultiplier;
						lastReceivedDamageUnmodified += 5;
						this.firstHitAdvantage = 0f;
						p.collision = true;
						FPStage.CreateStageObject(HitSpark.classID, (p.position.x + hitBoxCenter.x*2) * 0.33333333f + UnityEngine.Random.Range(-10f,10f),(p.position.y + hitBoxCenter.y*2) * 0.33333333f + UnityEngine.Random.Range(-10f,10f));
						if( health <= 0f && !cannotBeKilled )
						{
							SetDeath(p.velocity.x, 4.5f + p.velocity.y);
							deathSpinSpeed = -Mathf.Max(Mathf.Abs(p.velocity.x*1.5f),8);
							FPStage.ForEachBreak();
							return KILLED;
						}
						else
						{
							FPAudio.PlayHitSfx(FPAudio.SFX_HIT_MEDIUM);
							FPStage.ForEachBreak();
							return DAMAGED;
						}
					}
					else if (FPCollision.CheckOOBB(this, hbBlock, objectRef, p.hbTouch, false, false, false))
					{
						invincibility = 5; 
						p.collision = true;
						FPStage.CreateStageObject(HitBlock.classID, (p.position.x + blockBoxCenter.x*2) * 0.33333333f + UnityEngine.Random.Range(-10f,10f),(p.position.y + blockBoxCenter.y*2) * 0.33333333f + UnityEngine.Random.Range(-10f,10f));
						FPStage.ForEachBreak();
						return BLOCKED;
					}
				} 
			}
		}
		
		return NO_DAMAGE;
	}
	
	/// <summary>
	/// Beams of another faction deal a flat 10 with invincibility 20, and a block also sets
	/// invincibility to 20.
	/// </summary>
	protected virtual int DamageCheck_ChargeBeam(ref FPBaseObject objectRef, Vector2 hitBoxCenter, Vector2 blockBoxCenter)
	{
		// ChargeBeam Check
		// =========================================
		if (FPStage.ConfirmClassWithPoolTypeID(typeof(ChargeBeam), ChargeBeam.classID))
		{
			objectRef = null;
			while(FPStage.ForEach(ChargeBeam.classID, ref objectRef))
			{
				ChargeBeam p = (ChargeBeam)objectRef;
				if (faction != p.faction)
				{
					if (FPCollision.CheckOOBB(this, hbWeakpoint, objectRef, p.hbTouch, false, false, false))
					{
						invincibility = 20; 
						health -= 10*receivedDamageMultiplier;
						lastReceivedDamage += 10*receivedDamageMultiplier;
						lastReceivedDamageUnmodified += 10;
						this.firstHitAdvantage = 0f;
						FPStage.CreateStageObject(HitSpark.classID, (p.position.x + hitBoxCenter.x*2) * 0.33333333f + UnityEngine.Random.Range(-10f,10f),(p.position.y + hitBoxCenter.y*2) * 0.33333333f + UnityEngine.Random.Range(-10f,10f));
						if( health <= 0f && !cannotBeKilled )
						{
							SetDeath(p.velocity.x, 4.5f + p.velocity.y);
							deathSpinSpeed = -Mathf.Max(Mathf.Abs(p.velocity.x*1.5f),8);
							FPStage.ForEachBreak();
							return KILLED;
						}
						else
						{
							FPAudio.PlayHitSfx(FPAudio.SFX_HIT_DEEP);
							FPStage.ForEachBreak();
							return DAMAGED;
						}
					}
					else if (FPCollision.CheckOOBB(this, hbBlock, objectRef, p.hbTouch, false, false, false))
					{
						invincibility = 20;
						FPStage.CreateStageObject(HitBlock.classID, (p.position.x + blockBoxCenter.x*2) * 0.33333333f + UnityEngine.Random.Range(-10f,10f),(p.position.y + blockBoxCenter.y*2) * 0.33333333f + UnityEngine.Random.Range(-10f,10f));
						FPStage.ForEachBreak();
						return BLOCKED;
					}
				} 
			}
		}
		
		return NO_DAMAGE;
	}
	
	/// <summary>
	/// Orbs not owned by this enemy deal a flat 4. On a kill or a block, the orb explodes and plays
	/// a random sound from its sfxExplode list.
	/// </summary>
	protected virtual int DamageCheck_BubblorbiterOrb(ref FPBaseObject objectRef, Vector2 hitBoxCenter, Vector2 blockBoxCenter)
	{
		// BubblorbiterOrb Check
		// =========================================
		if (FPStage.ConfirmClassWithPoolTypeID(typeof(BubblorbiterOrb), BubblorbiterOrb.classID))
		{
			objectRef = null;
			while(FPStage.ForEach(BubblorbiterOrb.classID, ref objectRef))
			{
				BubblorbiterOrb b = (BubblorbiterOrb)objectRef;
				if ( b.parentObject ==  this ) { continue; }
				if (faction != b.faction)
				{
					if (FPCollision.CheckOOBB(this, hbWeakpoint, objectRef, b.hbTouch, false, false, false))
					{
						invincibility = 5; 
						health -= 4*receivedDamageMultiplier;
						lastReceivedDamage += 4*receivedDamageMultiplier;
						lastReceivedDamageUnmodified += 4;
						firstHitAdvantage = 0f;
						FPStage.CreateStageObject(HitSpark.classID, (b.position.x + hitBoxCenter.x*2) * 0.33333333f + UnityEngine.Random.Range(-10f,10f),(b.position.y + hitBoxCenter.y*2) * 0.33333333f + UnityEngine.Random.Range(-10f,10f));
						if( health <= 0f && !cannotBeKilled )
						{
							if(  b.parentObject != null  )
							{
								// An orb with a parent flings the enemy by the sign of xOffset
								// plus 0.025 of it, with vertical speed 3. xOffset 40 gives 2 + 1
								// = 3, xOffset -40 gives -3, and xOffset 0 counts as negative,
								// giving -2.
								SetDeath(2*(b.xOffset>0f?1f:-1f) + b.xOffset*0.025f, 3); 
								deathSpinSpeed = -Mathf.Max(Mathf.Abs(b.velocity.x*0.9f),8);
							}
							else
							{
								SetDeath(b.velocity.x*0.6f, b.velocity.y*0.6f + 3); 
								deathSpinSpeed = -Mathf.Max(Mathf.Abs(b.velocity.x*0.9f),8);
							}
							b.CreateExplosion();
							FPAudio.PlaySfx(b.sfxExplode[UnityEngine.Random.Range(0, b.sfxExplode.Length)]);
							FPStage.ForEachBreak();
							return KILLED;
						}
						else
						{
							FPAudio.PlayHitSfx(FPAudio.SFX_HIT_HEAVY);
							FPStage.ForEachBreak();
							return DAMAGED;
						}
					}
					else if (FPCollision.CheckOOBB(this, hbBlock, objectRef, b.hbTouch, false, false, false))
					{
						invincibility = 5; 
						FPStage.CreateStageObject(HitBlock.classID, (b.position.x + blockBoxCenter.x*2) * 0.33333333f + UnityEngine.Random.Range(-10f,10f),(b.position.y + blockBoxCenter.y*2) * 0.33333333f + UnityEngine.Random.Range(-10f,10f));
						b.CreateExplosion();
						FPAudio.PlaySfx(b.sfxExplode[UnityEngine.Random.Range(0, b.sfxExplode.Length)]);
						FPStage.ForEachBreak();
						return BLOCKED;
					}
				} 
			}
		}
		
		return NO_DAMAGE;
	}
	
	protected virtual int DamageCheck_AcidBall(ref FPBaseObject objectRef, Vector2 hitBoxCenter, Vector2 blockBoxCenter)
	{
		// AcidBall Check
		// =========================================
		if (FPStage.ConfirmClassWithPoolTypeID(typeof(AcidBall), AcidBall.classID))
		{
			objectRef = null;
			while(FPStage.ForEach(AcidBall.classID, ref objectRef))
			{
				AcidBall a = (AcidBall)objectRef;
				// Only acid balls with splitOnImpact set can hit or be blocked. A hit deals a flat
				// 5.
				if (a.faction != faction && a.parentObject != this && a.splitOnImpact == true)
				{
					if (FPCollision.CheckOOBB(this, hbWeakpoint, objectRef, a.hbTouch, false, false, false))
					{
						invincibility = 5; 
						health -= 5*receivedDamageMultiplier;
						lastReceivedDamage += 5*receivedDamageMultiplier;
						lastReceivedDamageUnmodified += 5;
						firstHitAdvantage = 0f;
						a.collision = true;
						FPStage.CreateStageObject(HitSpark.classID, (a.position.x + hitBoxCenter.x*2) * 0.33333333f + UnityEngine.Random.Range(-10f,10f),(a.position.y + hitBoxCenter.y*2) * 0.33333333f + UnityEngine.Random.Range(-10f,10f));
						if( health <= 0f && !cannotBeKilled )
						{
							SetDeath(a.velocity.x, 4.5f + a.velocity.y);
							deathSpinSpeed = -Mathf.Max(Mathf.Abs(a.velocity.x*1.5f),8);
							FPStage.ForEachBreak();
							return KILLED;
						}
						else
						{
							FPAudio.PlayHitSfx(FPAudio.SFX_HIT_MEDIUM);
							FPStage.ForEachBreak();
							return DAMAGED;
						}
					}
					else if (FPCollision.CheckOOBB(this, hbBlock, objectRef, a.hbTouch, false, false, false))
					{
						invincibility = 5; 
						a.collision = true;
						FPStage.CreateStageObject(HitBlock.classID, (a.position.x + blockBoxCenter.x*2) * 0.33333333f + UnityEngine.Random.Range(-10f,10f),(a.position.y + blockBoxCenter.y*2) * 0.33333333f + UnityEngine.Random.Range(-10f,10f));
						FPStage.ForEachBreak();
						return BLOCKED;
					}
				} 
			}
		}
		
		return NO_DAMAGE;
	}
	
	/// <summary>
	/// A hit deals a flat 10 with invincibility 5. With multiplier 1, an instantKill wave adds 40
	/// more when health is at or under 50 after the first 10: health 55 drops to 45 and then to 5,
	/// while health 65 only drops to 55.
	/// </summary>
	protected virtual int DamageCheck_SmallShockwave(ref FPBaseObject objectRef, Vector2 hitBoxCenter, Vector2 blockBoxCenter)
	{
		// SmallShockwave Check
		// =========================================
		if (FPStage.ConfirmClassWithPoolTypeID(typeof(SmallShockwave), SmallShockwave.classID))
		{
			objectRef = null;
			while(FPStage.ForEach(SmallShockwave.classID, ref objectRef))
			{
				SmallShockwave s = (SmallShockwave)objectRef;
				if (faction != s.faction)
				{
					if (FPCollision.CheckOOBB(this, hbWeakpoint, objectRef, s.hbTouch, false, false, false))
					{
						invincibility = 5; 
						health -= 10*receivedDamageMultiplier;
						lastReceivedDamage += 10*receivedDamageMultiplier;
						lastReceivedDamageUnmodified += 10;
						firstHitAdvantage = 0f;
						if(s.instantKill && health <= 50)
						{
							health -= 40*receivedDamageMultiplier;
							lastReceivedDamage += 40*receivedDamageMultiplier;
							lastReceivedDamageUnmodified += 40;
						}
						FPStage.CreateStageObject(HitSpark.classID, (s.position.x + hitBoxCenter.x*2) * 0.33333333f + UnityEngine.Random.Range(-10f,10f),(s.position.y + hitBoxCenter.y*2) * 0.33333333f + UnityEngine.Random.Range(-10f,10f));
						if( health <= 0f && !cannotBeKilled )
						{
							SetDeath(s.velocity.x, 4.5f + s.velocity.y);
							deathSpinSpeed = -Mathf.Max(Mathf.Abs(s.velocity.x*1.5f),8);
							FPStage.ForEachBreak();
							return KILLED;
						}
						else
						{
							FPAudio.PlayHitSfx(FPAudio.SFX_HIT_DEEP);
							FPStage.ForEachBreak();
							return DAMAGED;
						}
					}
					else if (FPCollision.CheckOOBB(this, hbBlock, objectRef, s.hbTouch, false, false, false))
					{
						invincibility = 5; 
						FPStage.CreateStageObject(HitBlock.classID, (s.position.x + blockBoxCenter.x*2) * 0.33333333f + UnityEngine.Random.Range(-10f,10f),(s.position.y + blockBoxCenter.y*2) * 0.33333333f + UnityEngine.Random.Range(-10f,10f));
						FPStage.ForEachBreak();
						return BLOCKED;
					}
				} 
			}
		}
		
		return NO_DAMAGE;
	}
	
	/// <summary>
	/// Bleeds off the drain built up by HealthDrain. The timer advances only while healthDrain is
	/// positive, and only in calls that reach this last check, meaning no earlier check fired and
	/// the enemy is not invincible.
	/// </summary>
	protected virtual int DamageCheck_HealthDrain(ref FPBaseObject objectRef, Vector2 hitBoxCenter, Vector2 blockBoxCenter)
	{
		// HealthDrain check
		// =========================================
		WhiteBurst w;
		if(healthDrain > 0)
		{ 
			healthDrainTimer += FPStage.deltaTime;
		}
		else { healthDrainTimer = 0; }

		// A tick needs 12 accumulated units, no invincibility and health above 1. It subtracts 12
		// rather than zeroing the timer, so leftover time carries over to the next tick.
		if (healthDrainTimer >= 12f && invincibility <= 0f && health > 1f)
		{
			healthDrainTimer -= 12f;
			invincibility = 5f;
			float healthLossBase = 0.5f;
			float healthLossFinal = healthLossBase * receivedDamageMultiplier;
			// A tick never takes health below 1. With health 1.2 and multiplier 1, the loss
			// shrinks from 0.5 to 0.2, and the unmodified figure is scaled back through the
			// multiplier. If that division gives NaN or infinity, the base falls back to 0.5.
			if (health - healthLossFinal < 1f)
			{
				healthLossFinal = health - 1f;
				healthLossBase = healthLossFinal / receivedDamageMultiplier;
				if (float.IsNaN(healthLossBase) || float.IsInfinity(healthLossBase)) { healthLossBase = 0.5f; }
			}
			health -= healthLossFinal;
			lastReceivedDamage += healthLossFinal;
			lastReceivedDamageUnmodified += healthLossBase;
			// Each tick also consumes 0.5 of healthDrain, passed through
			// FPCommon.RoundToQuantumWithinErrorThreshold with 0.5 and floored at 0.
			healthDrain = Mathf.Max(FPCommon.RoundToQuantumWithinErrorThreshold(healthDrain - 0.5f, 0.5f), 0f);
			w = (WhiteBurst)FPStage.CreateStageObject(WhiteBurst.classID, hitBoxCenter.x + UnityEngine.Random.Range(-10f,10f), hitBoxCenter.y + UnityEngine.Random.Range(-10f,10f));
			// The burst type follows the stored element. A value matching none of these five cases
			// leaves the burst's type unset here.
			switch(healthDrainType)
			{
			case FPResources.ELEMENT_WOOD:
				w.SetType(FPExplodeType.WOODBURST);
				break;
			case FPResources.ELEMENT_EARTH:
				w.SetType(FPExplodeType.EARTHBURST);
				break;
			case FPResources.ELEMENT_WATER:
				w.SetType(FPExplodeType.WATERBURST);
				break;
			case FPResources.ELEMENT_FIRE:
				w.SetType(FPExplodeType.FIREBURST);
				break;
			case FPResources.ELEMENT_METAL:
				w.SetType(FPExplodeType.METALBURST);
				break;
				
			}
			
			if( health <= 0f && !cannotBeKilled )
			{
				// No ForEachBreak is needed on this path, because this check does not iterate
				// stage objects.
				SetDeath(0, 4.5f);
				deathSpinSpeed = -8;
				return KILLED;
			}
			else
			{
				FPAudio.PlayHitSfx(FPAudio.SFX_HIT_LIGHT);
				return DAMAGED;
			}
		}
		
		return NO_DAMAGE;
	}
	
	/// <summary>
	/// Never deals damage. It only grows firstHitAdvantage by FPStage.deltaTime, up to 5 * 60 =
	/// 300, which is worth at most 5 bonus points.
	/// </summary>
	protected virtual int DamageCheck_FirstHit(ref FPBaseObject objectRef, Vector2 hitBoxCenter, Vector2 blockBoxCenter)
	{
		// FirstHit check
		// =========================================
		if(this.firstHitAdvantage < FIRST_HIT_MAX_BONUS*60f)
		{
			this.firstHitAdvantage = Mathf.Min(this.firstHitAdvantage+FPStage.deltaTime, FIRST_HIT_MAX_BONUS*60f);
		}
		
		return NO_DAMAGE;
	}
	
	/// <summary>
	/// Starts the death launch: it leaves the ground when physics is enabled, sets the launch
	/// velocity, makes the object always active and shatters any ice block. It changes neither
	/// health nor deathSpinSpeed, which the callers set.
	/// </summary>
	public void SetDeath(float x, float y)
	{
		if( enablePhysics ) { onGround = false; }
		velocity.x = x;
		velocity.y = y;
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		DestroyIceBlock();
	}
	
	/// <summary>
	/// Removes both ice sprites. When the front block existed, it also throws glass shards, plays
	/// the break sound and sets cannotBeFrozen, so later freeze attacks deal damage instead of
	/// freezing.
	/// </summary>
	public void DestroyIceBlock()
	{
		if(iceBlockBack != null) { Destroy(iceBlockBack.gameObject); }
		if(iceBlock != null)
		{
			Destroy(iceBlock.gameObject);
			for( int i = 0; i < 8; i++ )
			{
				// Eight shards start on a ring of radius 10 at i * 45 degrees. Shard i = 2 points
				// straight up, starting 10 above position with velocity x in -5..5 and y in
				// 11..14.
				Glass g = (Glass)FPStage.CreateStageObject(Glass.classID, position.x + Mathf.Cos(i*45*Mathf.Deg2Rad)*10, position.y + Mathf.Sin(i*45*Mathf.Deg2Rad)*10);
				g.velocity.x = Mathf.Cos(i*45*Mathf.Deg2Rad)*8 + Random.Range(-5f,5f);
				g.velocity.y = Mathf.Sin(i*45*Mathf.Deg2Rad)*8 + Random.Range( 3f, 6f );
				g.gravityStrength = -0.7f;
				g.debrisSprite = Resources.Load<Sprite>("IceBlockDebris");
			}
			FPAudio.PlaySfx(FPAudio.SFX_GLASSBREAK);
			cannotBeFrozen = true;
		}
	}
	
	/// <summary>
	/// Turns the stored advantage into extra damage on top of the hit, one point per full 60. It
	/// applies only when health exceeds 5 and at least 60 is stored, and never leaves health below
	/// 5. With advantage 200, health 20 and multiplier 1, floor(200 / 60) = 3 takes health to 17;
	/// with health 7, the loss is cut to 2, leaving 5.
	/// </summary>
	protected virtual void ProcessFirstHitAdvantage()
	{
		if(this.enableFirstHitDamage && this.health > FIRST_HIT_MAX_BONUS && firstHitAdvantage >= 60f)
		{
			float healthLossBase = Mathf.Floor(this.firstHitAdvantage/60f);
			float healthLossFinal = healthLossBase * this.receivedDamageMultiplier;
			if (this.health - healthLossFinal < FIRST_HIT_MAX_BONUS)
			{
				healthLossFinal = this.health - FIRST_HIT_MAX_BONUS;
				healthLossBase = healthLossFinal / this.receivedDamageMultiplier;
				// If scaling back through the multiplier gives NaN or infinity, the unmodified
				// figure reverts to the floored advantage.
				if (float.IsNaN(healthLossBase) || float.IsInfinity(healthLossBase)) { healthLossBase = Mathf.Floor(this.firstHitAdvantage/60f); }
			}
			this.health -= healthLossFinal;
			this.lastReceivedDamage += healthLossFinal;
			this.lastReceivedDamageUnmodified += healthLossBase;
		}
	}
	
	/// <summary>
	/// Adds drain scaled from incomingDamage and picks the element by character: Lilac gets water,
	/// Carol and Bike Carol metal, Milla wood and Neera earth. The element is overwritten on each
	/// call, so the latest hitter decides the burst type for all pending drain.
	/// </summary>
	protected virtual void HealthDrain(float incomingDamage, FPCharacterID character)
	{
		this.HealthDrainCalculate(incomingDamage);
		
		// Fire is the default for any character not listed below.
		this.healthDrainType = FPResources.ELEMENT_FIRE;
		switch(character)
		{
		case FPCharacterID.LILAC:
			this.healthDrainType = FPResources.ELEMENT_WATER;
			break;
		case FPCharacterID.CAROL:
		case FPCharacterID.BIKECAROL:
			this.healthDrainType = FPResources.ELEMENT_METAL;
			break;
		case FPCharacterID.MILLA:
			this.healthDrainType = FPResources.ELEMENT_WOOD;
			break;
		case FPCharacterID.NEERA:
			this.healthDrainType = FPResources.ELEMENT_EARTH;
			break;
		default:
			break;
		}
	}
	
	/// <summary>
	/// Same as the overload above, but takes an element index directly. Any value outside 0..4 is
	/// replaced by 3.
	/// </summary>
	protected virtual void HealthDrain(float incomingDamage, int targetElement)
	{
		this.HealthDrainCalculate(incomingDamage);
		
		if (0 > targetElement || targetElement > 4) { targetElement = 3; }
		this.healthDrainType = targetElement;
	}
	
	/// <summary>
	/// Converts a hit into drain. Damage at or under 2 gives 0.5 (0 or negative damage included),
	/// damage at or over 10 gives 5, and in between the damage is multiplied by a factor rising
	/// linearly from 0.25 to 0.5. Damage 6 gives 6 * (0.25 + 0.25 * 4 / 8) = 2.25.
	/// </summary>
	protected virtual void HealthDrainCalculate(float incomingDamage)
	{
		// The low and high threshold healthDrain values exist so that some damages counted between 2 - 10 don't result in negative healthDrains(red blocks). This is a simple linear interpolation from the new values to the old:
		
		if (incomingDamage <= SINGLE_LowHealthDrainDamageThreshold) { incomingDamage = SINGLE_LowHealthDrainDamageThreshold * SINGLE_LowHealthDrainDamageModifier;  }
		else if (incomingDamage >= SINGLE_HighHealthDrainDamageThreshold) { incomingDamage = SINGLE_HighHealthDrainDamageThreshold * SINGLE_HighHealthDrainDamageModifier;  }
		else { incomingDamage *= SINGLE_LowHealthDrainDamageModifier + (SINGLE_HighHealthDrainDamageModifier - SINGLE_LowHealthDrainDamageModifier) * ((incomingDamage - SINGLE_LowHealthDrainDamageThreshold) / (SINGLE_HighHealthDrainDamageThreshold - SINGLE_LowHealthDrainDamageThreshold)); }
	
		// Drain accumulates across hits up to 15. Three hits of 10 give 5 + 5 + 5 = 15, and a
		// fourth adds nothing.
		healthDrain = Mathf.Clamp(healthDrain + incomingDamage, 0f, SINGLE_HealthDrainLimit);
	}
	
	/// <summary>
	/// Immediate damage for callers outside the check loop. It skips overlap tests,
	/// receivedDamageMultiplier, health rounding, firstHitAdvantage and the lastReceivedDamage
	/// fields, and returns a status at once. A null faction always qualifies, while a faction
	/// matching the enemy's gives NO_DAMAGE.
	/// </summary>
	public virtual int ApplyDamageDirectly
	(
		float damage,
		FPBaseObject damageSource = null,
		string faction = null,
		float attackEnemyInvTime = 0f,
		bool ignoreInvincibility = true,
		float invincibilityToDealDamageLimit = 0f,
		Vector2 attackKnockback = new Vector2(),
		FPBaseEnemy.DamageHitSfx fpAudioHitSfx = FPBaseEnemy.DamageHitSfx.None,
		bool createHitSpark = false,
		bool hasHitSparkDamageSourcePosition = false,
		Vector2 hitSparkDamageSourcePosition = new Vector2(),
		float hitSparkFractionFromThisEnemyToSource = 0f,
		float hitSparkRandomRange = 10f,
		bool nullifyFinishBadges = true
	)
	{
		// A negative limit becomes 0.
		invincibilityToDealDamageLimit = Mathf.Max(0f, invincibilityToDealDamageLimit);
		
		if (faction == null || this.faction != faction)
		{
			// With ignoreInvincibility false, the damage lands only while invincibility is at or
			// below the limit. With limit 3, it lands at invincibility 2 but not at 5.
			if (ignoreInvincibility || this.invincibility <= invincibilityToDealDamageLimit)
			{
				this.health -= damage;
				// This call only ever raises invincibility, never shortens it.
				this.invincibility = Mathf.Max(this.invincibility, attackEnemyInvTime);
				
				// With the default setting, the finisher badges are cleared, so a kill made by
				// this call leaves them all false.
				if (nullifyFinishBadges)
				{
					badgeLilac = false;
					badgeCarol = false;
					badgeMilla = false;
					badgeNeera = false;
				}
				
				if (createHitSpark)
				{
					if (hasHitSparkDamageSourcePosition)
					{
						hitSparkFractionFromThisEnemyToSource = Mathf.Clamp01(hitSparkFractionFromThisEnemyToSource);
						// Unlike the custom-instance path, this spark blends from the enemy's
						// position rather than its hitbox centre.
						FPStage.CreateStageObject(HitSpark.classID, hitSparkDamageSourcePosition.x*hitSparkFractionFromThisEnemyToSource + this.position.x*(1f - hitSparkFractionFromThisEnemyToSource) + UnityEngine.Random.Range( -Mathf.Abs(hitSparkRandomRange), Mathf.Abs(hitSparkRandomRange) ), hitSparkDamageSourcePosition.y*hitSparkFractionFromThisEnemyToSource + this.position.y*(1f - hitSparkFractionFromThisEnemyToSource) + UnityEngine.Random.Range( -Mathf.Abs(hitSparkRandomRange), Mathf.Abs(hitSparkRandomRange) ));
					}
					else
					{
						FPStage.CreateStageObject(HitSpark.classID, this.position.x + UnityEngine.Random.Range( -Mathf.Abs(hitSparkRandomRange), Mathf.Abs(hitSparkRandomRange) ), this.position.y + UnityEngine.Random.Range( -Mathf.Abs(hitSparkRandomRange), Mathf.Abs(hitSparkRandomRange) ));
					}
				}
				
				if (this.health <= 0f && !this.cannotBeKilled)
				{
					// 4.5 is added to the knockback y here, whereas the custom-instance path
					// passes its knockback unchanged.
					this.SetDeath(attackKnockback.x, 4.5f + attackKnockback.y);
					if (this.direction == FPDirection.FACING_RIGHT) { this.deathSpinSpeed = Mathf.Max(Mathf.Abs(attackKnockback.x * 1.5f), 8f); }
					else { this.deathSpinSpeed = -Mathf.Max(Mathf.Abs(attackKnockback.x * 1.5f), 8f); }
					return KILLED;
				}
				else
				{
					// The default DamageHitSfx.None gives null, so no sound plays.
					int? sfxID = GetFPAudioSFXFromDamageHitSfxEnum(fpAudioHitSfx);
					if (sfxID != null) { FPAudio.PlaySfx(sfxID.Value); }
					return DAMAGED;
				}
			}
		}
		
		return NO_DAMAGE;
	}
	
	/// <summary>
	/// Maps the enum to FPAudio hit IDs. None and any unlisted value give null, which both callers
	/// treat as silence.
	/// </summary>
	protected int? GetFPAudioSFXFromDamageHitSfxEnum(DamageHitSfx enumSfx)
	{
		switch (enumSfx)
		{
		case DamageHitSfx.Light:
			return FPAudio.SFX_HIT_LIGHT;
		case DamageHitSfx.Medium:
			return FPAudio.SFX_HIT_MEDIUM;
		case DamageHitSfx.Heavy:
			return FPAudio.SFX_HIT_HEAVY;
		case DamageHitSfx.Deep:
			return FPAudio.SFX_HIT_DEEP;
		case DamageHitSfx.Boss:
			return FPAudio.SFX_HIT_BOSS;
		case DamageHitSfx.None:
		default:
			return null;
		}
	}
}
