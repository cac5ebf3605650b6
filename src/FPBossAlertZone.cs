/*
 * Sets off a one-time boss alert when a player or a listed object enters a rectangle centred on
 * this transform. Start turns the half-size range into world edges, or deactivates the zone in
 * cinematic mode. LateUpdate tests positions against those edges each frame until the first hit
 * sets isSetOff. That hit can spawn an alert bar and alert text, play a sound and fade the music.
 * The expiry handlers unsubscribe and clear the stored references.
 */
using UnityEngine;

public class FPBossAlertZone : MonoBehaviour
{
	#region Hotspot Settings

	[Header("Hotspot Settings")]
	public Vector2 range;
	public bool displayWarning;
	public AudioClip sfxBossAlert;
	public bool fadeMusic;
	public bool reactToPlayers = true;

	#endregion

	#region Stage-Specific Changes
	
	[Header("Stage-Specific Changes")]
	public FPBaseEnemy bossToChange;
	public float bossHealth;
	public float bossHealthToFlinch;
	public float bossDesperationHealth;
	public float bossHudMaxHealth;
	public int bossHudMaxPetals;
	
	public AudioClip changeBossBGM;

	#endregion

	[HideInInspector]
	public float edgeLeft, edgeRight, edgeTop, edgeBottom;
	private FPPlayer targetPlayer;

	// Characters that do not set off the boss alert
	public FPCharacterID[] doNotAlert;

	// The boss alert can be set off by non-player FPBaseObjects as well.
	public FPBaseObject[] objectsToReactTo;

	private BossAlertBar bossAlertBar;
	private BossAlertText bossAlertText;
	private bool isSetOff;

	private void OnDrawGizmos()
	{
		// draw visuals for editor
		Gizmos.color = new Color(0.0f, 0.0f, 0.0f, 0.5f);
		Gizmos.DrawCube(transform.position, new Vector3(48, 48, 1));
		Gizmos.color = new Color(1.0f, 0.8f, 0.0f, 0.5f);
		// The gizmo is drawn at twice range because range holds half-extents.
		Gizmos.DrawWireCube(transform.position, new Vector3(range.x * 2, range.y * 2, 1));
	}

	private void Start()
	{
		// disable self if we're in cinematic mode
		if (FPSaveManager.gameMode == FPGameMode.CINEMATIC)
		{
			gameObject.SetActive(false);
		}
		else
		{
			// Edges are fixed once here, so moving the zone later doesn't move the trigger area; a
			// position x of 500 with range.x of 100 gives edges at 400 and 600.
			edgeLeft = transform.position.x - range.x;
			edgeRight = transform.position.x + range.x;
			edgeBottom = transform.position.y - range.y;
			edgeTop = transform.position.y + range.y;
		}
		
		bossAlertBar = null;
		bossAlertText = null;
	}

	private void LateUpdate()
	{
		// isSetOff makes the alert fire only once, and nothing is tested before the stage has
		// registered its objects.
		if (isSetOff || !FPStage.objectsRegistered)
			return;
			
		// With player reactions off and no objects listed, nothing can trigger the zone, so the
		// frame is skipped.
		if (!reactToPlayers)
			if (objectsToReactTo == null || objectsToReactTo.Length == 0)
				return;
		
		// set focus to first player (if SP), or whatever is the closest to our trigger (if MP)
		if (targetPlayer == null)
		{
			// The target is chosen only while it is null and is then reused on later frames.
			targetPlayer = FPStage.currentStage.GetPlayerInstance_FPPlayer();
			if (targetPlayer == null)
			{
				targetPlayer = FPStage.FindNearestPlayer(gameObject);
			}
		}
		
		bool isTriggered = false;
		
		// check if the player is in range
		if (reactToPlayers)
			if (targetPlayer != null)
			{
				if (doNotAlert != null && doNotAlert.Length > 0)
				{
					bool alertCharacter = true;
					// A player whose character ID appears in doNotAlert can never trigger the
					// zone, even while standing inside it.
					for (int i = 0; i < doNotAlert.Length; i++)
					{
						if (targetPlayer.characterID == doNotAlert[i])
						{
							if (alertCharacter)
								alertCharacter = false;
							break;
						}
					}

					if (alertCharacter)
					{
						// Comparisons are strict, so a position exactly on an edge doesn't count
						// as inside.
						if (edgeLeft < targetPlayer.position.x && targetPlayer.position.x < edgeRight
							&& edgeBottom < targetPlayer.position.y && targetPlayer.position.y < edgeTop)
						{
							isTriggered = true;
						}
					}
				}
				else
				{
					if (edgeLeft < targetPlayer.position.x && targetPlayer.position.x < edgeRight
						&& edgeBottom < targetPlayer.position.y && targetPlayer.position.y < edgeTop)
					{
						isTriggered = true;
					}
				}
			}

		if (!isTriggered)
		{
			if (objectsToReactTo != null && objectsToReactTo.Length > 0)
			{
				for (int i = 0; i < objectsToReactTo.Length; i++)
				{
					if (objectsToReactTo[i] == null)
						continue;
						
					// Objects without float positions are tested with their position field; the
					// others use their transform position.
					if (!objectsToReactTo[i].allowFloatPositions)
					{
						if (edgeLeft < objectsToReactTo[i].position.x && objectsToReactTo[i].position.x < edgeRight
							&& edgeBottom < objectsToReactTo[i].position.y && objectsToReactTo[i].position.y < edgeTop)
						{
							isTriggered = true;
							break;
						}
					}
					else if (edgeLeft < objectsToReactTo[i].transform.position.x)
					{
						if (objectsToReactTo[i].transform.position.x < edgeRight)
						{
							if (edgeBottom < objectsToReactTo[i].transform.position.y)
							{
								if (objectsToReactTo[i].transform.position.y < edgeTop)
								{
									isTriggered = true;
									break;
								}
							}
						}
					}
				}
			}
		}
		
		if (isTriggered)
		{
			// the boss alert has been set off!
			isSetOff = true;

			if (displayWarning)
			{
				// Any bar still held is destroyed before a new one is created.
				if (bossAlertBar != null)
				{
					bossAlertBar.RequestDestroy();
				}
				bossAlertBar = (BossAlertBar)FPStage.CreateStageObject(BossAlertBar.classID, 0, -64);
				// The subscription lets the zone drop its reference once the bar expires.
				bossAlertBar.BossAlertBarExpired += OnBossAlertBarExpired;
				bossAlertBar.Go();

				if (bossAlertText != null)
				{
					bossAlertText.RequestDestroy();
				}
				bossAlertText = (BossAlertText)FPStage.CreateStageObject(BossAlertText.classID, 320, -64);
				bossAlertText.BossAlertTextExpired += OnBossAlertTextExpired;
				bossAlertText.Go();
				
				FPAudio.PlaySfx(sfxBossAlert);
			}
			
			if (fadeMusic)
				FPAudio.FadeMusic();
		}
	}

	private void OnBossAlertBarExpired(BossAlertBar bossAlertBar)
	{
		bossAlertBar.BossAlertBarExpired -= OnBossAlertBarExpired;
		// The field is cleared only if it still holds the instance that expired.
		if (this.bossAlertBar == bossAlertBar)
			this.bossAlertBar = null;
	}

	private void OnBossAlertTextExpired(BossAlertText bossAlertText)
	{
		bossAlertText.BossAlertTextExpired -= OnBossAlertTextExpired;
		if (this.bossAlertText == bossAlertText)
			this.bossAlertText = null;
	}
}
