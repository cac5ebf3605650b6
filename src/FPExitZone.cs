/*
 * Detects when the stage's player enters a rectangle centred on this object and moves them
 * elsewhere, either to another point in the stage behind a screen wipe or to another scene. Start
 * turns range into fixed edges. Update polls the player on each unpaused frame and calls
 * StartTransition on entry, or on an up press when buttonActivation is set. StartTransition stores
 * the player in targetPlayer, which suspends detection. Update then either drives the player's
 * inputs or counts to 28 before teleporting the player and their attached objects and clearing
 * targetPlayer.
 */
using UnityEngine;
using System.Timers;
using System.Linq;

public class FPExitZone : MonoBehaviour {
	
	public FPDirection walkDirection;
	public bool buttonActivation = false;
	[Header("Exit Settings")]
	public Vector2 range = new Vector2(100, 100);
	public string buttonLabel = "Exit";
	
	public Transform targetLocation;
	public bool returnToGround = false;
	public bool punish = false;
	public Vector2 targetVelocity;
	
	public string nextScene;
	public AudioClip changeMusic;
	
	public FPLighting lightingSystem;
	public bool lightingActivate = false;
	
	/// <summary>
	/// Edges are computed once in Start, so moving the object afterwards does not move the zone.
	/// </summary>
	private float edgeLeft;
	private float edgeRight;
	private float edgeTop;
	private float edgeBottom;
	
	[Header("Map Settings")]
	public bool forceNewLocation = false;
	public int newMap;
	public int newMapLocation;
	public int storyFlag;
	public int storyFlagValue;
	
	private FPPlayer targetPlayer;
	private bool localTransition = false;
	private float timer = 0;
	private Vector2 targetPosition;
	
	void OnDrawGizmos () {
		Gizmos.color = new Color(0.0f, 0.0f, 0.0f, 0.5f);
		Gizmos.DrawCube(transform.position, new Vector3(48, 48, 1));
		
		Gizmos.color = new Color(1.0f, 0.8f, 0.0f, 0.5f);
		// Range is doubled because it holds half-sizes, matching the edges used in Update.
		Gizmos.DrawWireCube(transform.position, new Vector3(range.x * 2, range.y * 2, 1));
	}
	
	void Start () {
		edgeLeft = transform.position.x - range.x;
		edgeRight = transform.position.x + range.x;
		edgeBottom = transform.position.y - range.y;
		edgeTop = transform.position.y + range.y;
		
		// The saved map location is overwritten as soon as the scene starts, not when the player
		// exits.
		if (forceNewLocation) {
			FPSaveManager.lastMap = newMap;
			FPSaveManager.lastMapLocation = newMapLocation;
		}
	}
	
	// Update is called once per frame
	void Update () {
		
		// While paused nothing runs, so the transition timer also stops.
		if (!FPStage.objectsRegistered) {return;}
		if (FPStage.state == FPStageState.STATE_PAUSED) {return;}
		
		// A non-null targetPlayer means a transition is running, so detection is skipped until it
		// ends.
		if (targetPlayer == null) {
			FPPlayer player = FPStage.currentStage.GetPlayerInstance_FPPlayer();
			
			if (player != null) {
				// The comparisons are strict, so a player exactly on an edge does not trigger the
				// zone.
				if (player.position.x > edgeLeft && player.position.x < edgeRight && 
					player.position.y > edgeBottom && player.position.y < edgeTop) {
					
					if (buttonActivation) {
						if (player.onGround) {
							player.buttonPromptAction = buttonLabel;
							player.buttonPromptLocation = player.transform.position + new Vector3(0, 80, 0);
							player.buttonPromptTimer = 0;
							
							// Requires an up press with no held gimmick and not State_Ball, the
							// state this zone itself sets during button transitions.
							if (player.input.upPress) {
								if (player.targetGimmick == null) {
									if (player.state != player.State_Ball) {
										StartTransition(player);
									}
								}
							}
						}
					} else {
						StartTransition(player);
					}
				}
			}
		} else {
			if (localTransition) {
				// The target is read again on every frame, and returnToGround keeps forcing
				// targetVelocity until the teleport.
				if (!returnToGround) {
					targetPosition.x = targetLocation.position.x;
					targetPosition.y = targetLocation.position.y;
				} else {
					targetPosition = targetPlayer.lastGround;
					targetPlayer.velocity = targetVelocity;
				}
				
				// If FPStage.frame is 1 per update, the teleport happens on the 28th update after
				// the transition starts.
				timer += FPStage.frame;
				
				if (timer >= 28) {
					targetPlayer.position = new Vector2(targetPosition.x, targetPosition.y);
					targetPlayer.targetGimmick = null;
					
					// Players in either KO state keep that state, and everyone else is set
					// airborne.
					if (targetPlayer.state != targetPlayer.State_KO) {
						if (targetPlayer.state != targetPlayer.State_CrushKO) {
							targetPlayer.state = targetPlayer.State_InAir;
						}
					}
					
					targetPlayer.angle = 0;
					
					// Velocity is applied only when targetVelocity is non-zero, after
					// Process360Movement has run.
					if (targetVelocity.x != 0 || targetVelocity.y != 0) {
						targetPlayer.Process360Movement();
						targetPlayer.velocity = targetVelocity;
						targetPlayer.groundVel = targetVelocity.x;
					}
					
					// Releases the event flag and pause request that StartTransition set.
					timer = 0;
					FPStage.eventIsActive = false;
					FPStage.currentStage.ResetRequestDisablePausing(this);
					
					if (changeMusic != null) {
						FPAudio.PlayMusic(changeMusic, 0.00f);
					}
					
					if (lightingSystem != null) {
						if (lightingActivate) {
							lightingSystem.SwitchLightingOn();
						} else {
							lightingSystem.SwitchLightingOff();
						}
					}
					
					// ForEach walks objects of one class through the ref cursor. obj is reset to
					// null before the second loop so it starts over, and cubes and orbs owned by
					// the player move with them.
					FPBaseObject obj = null;
					while (FPStage.ForEach(MillaMasterCube.classID, ref obj)) {
						MillaMasterCube tmpCube = (MillaMasterCube)obj;
						
						if (tmpCube.parentObject == targetPlayer) {
							tmpCube.position = new Vector2(targetPosition.x, targetPosition.y);
						}
					}
					
					obj = null;
					while (FPStage.ForEach(ShieldOrb.classID, ref obj)) {
						ShieldOrb tmpOrb = (ShieldOrb)obj;
						
						if (tmpOrb.parentObject == targetPlayer) {
							tmpOrb.position = new Vector2(targetPosition.x, targetPosition.y);
						}
					}
					
					// If the destination lies inside this zone, a zone without buttonActivation
					// will trigger again on the next frame.
					targetPlayer = null;
				}
			} else {
				// This branch runs while localTransition is false, which is the scene-exit path.
				// The player's inputs are overridden on every frame.
				targetPlayer.input.up = false;
				targetPlayer.input.down = false;
				targetPlayer.pushTimer = 0;
				
				if (buttonActivation) {
					targetPlayer.input.left = false;
					targetPlayer.input.right = false;
					targetPlayer.state = targetPlayer.State_Ball;
					targetPlayer.groundVel = 0;
					
					targetPlayer.SetPlayerAnimation("ChatBack");
				} else {
					// Any direction other than FACING_LEFT walks the player right.
					if (walkDirection == FPDirection.FACING_LEFT) {
						targetPlayer.input.left = true;
						targetPlayer.input.right = false;
					} else {
						targetPlayer.input.left = false;
						targetPlayer.input.right = true;
					}
				}
			}
		}
	}
	
	public void StartTransition(FPPlayer p) {
		
		// An in-stage move needs either targetLocation or returnToGround. Otherwise the zone falls
		// back to nextScene.
		if (targetLocation != null || returnToGround) {
			targetPlayer = p;
			
			if (returnToGround) {
				// Players who are already KO are released and no transition starts.
				if (targetPlayer.state == targetPlayer.State_KO) {targetPlayer = null; return;}
				if (targetPlayer.state == targetPlayer.State_CrushKO) {targetPlayer = null; return;}
				
				print("stop that");
				targetPlayer.SetPlayerAnimation("Hit1");
				targetPlayer.state = targetPlayer.State_InAir;
				targetPlayer.animator.SetSpeed(0);
			}
			
			if (punish) {
				// The shield absorbs the hit first. At zero health, or below it, the player is
				// crush-KO'd and the transition is abandoned. Otherwise health 3 becomes 2, and
				// invincibility and flashing last at least 90.
				if (targetPlayer.shieldHealth > 0) {
					targetPlayer.Action_ShieldHurt();
				} else {
					if (targetPlayer.health <= 0) {
						targetPlayer.health -= 1;
						FPSaveManager.perfectRun = false;
						targetPlayer.fallDamage = true;
						targetPlayer.state = targetPlayer.State_CrushKO;
						targetPlayer = null; return;
					} else {
						targetPlayer.health = Mathf.Max(targetPlayer.health - 1, 0);
						FPSaveManager.perfectRun = false;
						targetPlayer.fallDamage = true;
						targetPlayer.Action_PlayVoice(targetPlayer.vaKO);
						
						targetPlayer.invincibilityTime = Mathf.Max(targetPlayer.invincibilityTime, 90);
						targetPlayer.flashTime = Mathf.Max(targetPlayer.flashTime, 90);
					}
				}
			} else {
				targetPlayer.invincibilityTime = 50;
			}
			
			FPScreenTransition transition = GameObject.Find("Screen Transition").GetComponent<FPScreenTransition>();
			transition.transitionType = FPTransitionTypes.LOCAL_WIPE;
			transition.transitionSpeed = 48;
			transition.sceneToLoad = string.Empty;
			transition.SetTransitionColor(0, 0, 0);
			transition.BeginTransition();
			
			FPAudio.PlayMenuSfx(FPAudio.SFX_NEXT);
			
			localTransition = true;
			FPStage.eventIsActive = true;
			FPStage.currentStage.SetRequestDisablePausing(this);
			
			if (changeMusic != null) {
				FPAudio.FadeMusic(0.05f);
			}
		} else {
			// If nextScene is empty or cannot be loaded, targetPlayer stays null and the check
			// repeats on every frame the player is inside.
			if (nextScene != string.Empty) {
				if (Application.CanStreamedLevelBeLoaded(nextScene)) {
					targetPlayer = p;
					targetPlayer.invincibilityTime = 999;
					targetPlayer.inputMethod = null;
					
					FPScreenTransition transition = GameObject.Find("Screen Transition").GetComponent<FPScreenTransition>();
					transition.transitionType = FPTransitionTypes.WIPE;
					transition.transitionSpeed = 48;
					transition.sceneToLoad = nextScene;
					transition.SetTransitionColor(0, 0, 0);
					transition.BeginTransition();
					
					// The checkpoint is cleared so that it does not carry over into the next
					// scene.
					FPStage.checkpointEnabled = false;
					FPStage.checkpointPos = new Vector2(0, 0);
					FPAudio.PlayMenuSfx(FPAudio.SFX_NEXT);
					FPStage.currentStage.SetRequestDisablePausing(this);
					
					// A flag only rises: a stored 3 with storyFlagValue 2 stays 3. Index 0 is
					// never written.
					if (storyFlag > 0) {
						FPSaveManager.storyFlag[storyFlag] = (byte)Mathf.Max(FPSaveManager.storyFlag[storyFlag], storyFlagValue);
					}
				}
			}
		}
	}
}
