/// <summary>
/// Defines the spawn point for a player.
/// </summary>
public class PlayerSpawnPoint : UnityEngine.MonoBehaviour
{
	[UnityEngine.HeaderAttribute("Spawn Point Settings")]
	public string playerName;
	public ItemFuel powerup;
	[UnityEngine.HideInInspector]
	public UnityEngine.GameObject powerupInstance;
	public UnityEngine.GameObject powerupParent;
	/// <summary>
	/// Default puts the powerup 80 units right of the spawn point and 16 units below it.
	/// </summary>
	public UnityEngine.Vector2 powerupOffset = new UnityEngine.Vector2(80f, -16f);
	public UnityEngine.AudioClip[] characterMusic;
	public bool forceEmptyInventory;

	//Character debugging
	[UnityEngine.HeaderAttribute("Character Debugging")]
	public bool enableDebug;
	public FPCheckpoint debugCheckpoint;
	public FPGameMode gameMode;
	public FPCharacterID character;
	public FPPowerup[] powerups;
	public byte[] potions;
	public int crystals;
	public int goldGems;
	public bool hasSpecialItem;
	public byte minutes;

	//Save slot debugging
	[UnityEngine.HeaderAttribute("Save Slot Debugging")]
	public bool useSaveSlotDebug;
	/// <summary>
	/// Slot numbers start at 1 for LoadFromFile.
	/// </summary>
	[UnityEngine.RangeAttribute(1, 10)]
	public int saveSlotNumber = 1;

	//Door flag debugging
	public bool[] doorFlags = new bool[10];

	//Story flag debugging
	public byte[] storyFlags = new byte[50];

	//Challenge debug
	[UnityEngine.HeaderAttribute("Challenge Spawning")]
	public int challengeID;
	public bool defaultSpawnPoint;

	/// <summary>
	/// The object which is actually instantiated into the stage.
	/// </summary>
	private FPPlayer player;
	private bool playerObjectValidated;
	private bool powerupObjectValidated;

	//Draw a black box so we know it's there
	private void OnDrawGizmos()
	{
		UnityEngine.Gizmos.color = new UnityEngine.Color(0, 0, 0);
		// Cube size roughly matches a player's footprint, 48 by 64.
		UnityEngine.Gizmos.DrawCube(transform.position, new UnityEngine.Vector3(48f, 64f, 1));
	}

	//Draw a box in the right-side of the player so we know where to place the powerup
	private void OnDrawGizmosSelected()
	{
		UnityEngine.Gizmos.color = new UnityEngine.Color(0.75f, 1f, 1f, 1f);
		// Drawn 8 units above the real spawn offset, matching the powerup's 48 by 48 box.
		UnityEngine.Gizmos.DrawWireCube(transform.position + new UnityEngine.Vector3(powerupOffset.x, powerupOffset.y + 8f, 0), new UnityEngine.Vector3(48f, 48f, 0));
	}

	//Spawn the player
	void Start()
	{
		//Enable script processing
		enabled = true;
		// Both start true, so Update disables the component at once if nothing gets spawned.
		playerObjectValidated = true;
		powerupObjectValidated = true;

		//Check if this is the right challenge for this scene.
		bool validEntry = false;
		// A challengeID of 0 means this point spawns in every challenge.
		if (challengeID == 0 || challengeID == FPSaveManager.currentArenaChallenge)
		{
			validEntry = true;
		}

		//There's a special case too for arena mode merged stages and the default challenge value.
		if (FPSaveManager.currentArenaChallenge == 0 && defaultSpawnPoint)
		{
			validEntry = true;
		}

		//Spawn player
		if (validEntry)
		{
			//Debug variables are disabled in every game mode
			enableDebug = false;
			useSaveSlotDebug = false;

			//Override save file with debug variables
			if (enableDebug == true)
			{
				//Use the debug checkpoint instead of this spawn point's position
				if (debugCheckpoint != null)
				{
					//We don't want to set the checkpoint if other checkpoints already exist
					if (FPStage.checkpointEnabled == false)
					{
						FPStage.checkpointEnabled = true;
						FPStage.checkpointPos.x = debugCheckpoint.transform.position.x;
						FPStage.checkpointPos.y = debugCheckpoint.transform.position.y;
					}

					//We want to deactivate objects (used when spawning on branching paths)
					if (debugCheckpoint.deleteObjects.Length > 0 && FPStage.timeEnabled == false)
					{
						for (int i = 0; i < debugCheckpoint.deleteObjects.Length; i++)
						{
							if (debugCheckpoint.deleteObjects[i] != null)
								FPStage.DestroyStageObject(debugCheckpoint.deleteObjects[i]);
						}
					}

					//We want to activate objects (used when spawning on branching paths).
					if (debugCheckpoint.enableObjects.Length > 0 && FPStage.timeEnabled == false)
					{
						for (int i = 0; i < debugCheckpoint.enableObjects.Length; i++)
						{
							if (debugCheckpoint.enableObjects[i] != null)
								debugCheckpoint.enableObjects[i].activationMode = FPActivationMode.XY_RANGE;
						}
					}
				}

				//Copy this spawn point's variables into the save manager. Place heart powerups or do any other debug actions that normally occurs when acquiring items after this.
				FPSaveManager.gameMode = gameMode;
				FPSaveManager.character = character;

				playerObjectValidated = false;
				// The out value replaces the false set just above; Update keeps polling until the
				// stage list confirms the object.
				player = FPStage.InstantiateFPBaseObject<FPPlayer>(FPStage.player[(int)character], out playerObjectValidated);
				player.powerups = powerups;
				player.potions = potions;
				player.totalCrystals = crystals;
				// Crystals go to both the player and the save manager so the two totals start
				// equal.
				FPSaveManager.totalCrystals = crystals;
				FPSaveManager.totalGoldGems = goldGems;
				player.hasSpecialItem = hasSpecialItem;

				//Play character music
				if (characterMusic[(int)character] != null)
					FPAudio.PlayMusic(characterMusic[(int)character], 0f);

				//Set the item set as what the debug spawn point is. Important for being persistent upon losing a life.
				FPSaveManager.itemSets[FPSaveManager.activeItemSet].powerups = powerups;
				FPSaveManager.itemSets[FPSaveManager.activeItemSet].activePotions = potions;

				//Set timer
				if (minutes > 0)
				{
					FPStage.currentStage.minutes = minutes;
					// Random.Range with ints excludes the maximum, so seconds are 0 to 29 and
					// milliseconds 0 to 99.
					FPStage.currentStage.seconds = (byte)UnityEngine.Random.Range(0, 30);
					FPStage.currentStage.milliSeconds = (byte)UnityEngine.Random.Range(0, 100);
				}

				//Write door flags
				FPSaveManager.stageDoorFlags = doorFlags;

				//Write story flags
				FPSaveManager.storyFlag = storyFlags;
			}
			else
			{
				//Load save file
				if (useSaveSlotDebug == true)
				{
					// Loading the slot happens before character lookup so the loaded character is
					// the one spawned.
					FPSaveManager.LoadFromFile(saveSlotNumber);

					//It's very of the utmost importance we do this. Without it, any issues that pause the game will bring the player to the save menu.
					FPSaveManager.fileSlot = 0;
				}

				//Regular save file loading: Spawn the player
				if (forceEmptyInventory == false)
				{
					playerObjectValidated = false;
					player = FPStage.InstantiateFPBaseObject<FPPlayer>(FPStage.player[(int)FPSaveManager.character], out playerObjectValidated);

					//Load powerups into player
					FPSaveManager.SanitizeItemSets();

					// A null entry leaves the prefab's own powerups or potions in place.
					if (FPSaveManager.itemSets[FPSaveManager.activeItemSet].powerups != null)
						player.powerups = FPSaveManager.itemSets[FPSaveManager.activeItemSet].powerups;

					if (FPSaveManager.itemSets[FPSaveManager.activeItemSet].activePotions != null)
						player.potions = FPSaveManager.itemSets[FPSaveManager.activeItemSet].activePotions;

					//Play character music
					if (characterMusic[(int)FPSaveManager.character] != null)
						FPAudio.PlayMusic(characterMusic[(int)FPSaveManager.character], 0f);
				}
				else
				{
					playerObjectValidated = false;
					// Forced empty inventory skips the saved item set and the character music.
					player = FPStage.InstantiateFPBaseObject<FPPlayer>(FPStage.player[(int)FPSaveManager.character], out playerObjectValidated);
				}
			}

			//Replace empty inventory with a single powerup. Must be done after player gameobject is created.
			if (player != null && player.IsPowerupActive(FPPowerup.POWERUP_START) && forceEmptyInventory == false)
			{
				// Only spawns when the player holds POWERUP_START and the inventory is not forced
				// empty.
				powerupObjectValidated = false;
				powerupInstance = FPStage.InstantiateFPBaseObject<UnityEngine.GameObject>(powerup.gameObject, out powerupObjectValidated);
				powerupInstance.transform.position = transform.position + new UnityEngine.Vector3(powerupOffset.x, powerupOffset.y, 0);

				//Parent powerup to a particular game object. This prevents cluttering in the scene hierarchy if 
				//spawning multiple players in challenge modes and also makes it easy to track.
				if (powerupParent != null)
				{
					// Parenting happens after positioning; the world position set above is kept.
					powerupInstance.transform.parent = powerupParent.transform;

					//Force powerup to be placed exactly in position. otherwise, it will be converted into grid space during update
					ItemFuel instancedPowerup = powerupInstance.GetComponent<ItemFuel>();
					if (instancedPowerup != null)
						instancedPowerup.allowFloatPositions = true;
				}
			}

			//Set player properties
			player.name = playerName;

			// Both the transform and the player's own position field are set, since the player
			// moves by its position field.
			player.transform.position = transform.position;

			//Use sp point as player position
			player.position.x = transform.position.x;
			player.position.y = transform.position.y;

			//Reset player's status
			player.oxygenLevel = 1.0f;
			// Oxygen at 1 and heat at 0 mean a full air supply and no overheating at spawn.
			player.heatLevel = 0.0f;

			//Start player and update some other game object variables.
			FPStage.currentStage.SetPlayerInstance_FPPlayer(player);
			// Registration runs before StageStart so StageStart sees this player as the stage's
			// instance.
			FPSaveManager.StageStart(player);
		}
	}

	//Constantly update
	/// <summary>
	/// Deactivate this component after objects are spawned into the stage.
	/// </summary>
	void Update()
	{
		//Waits until instantiated object reaches inside the stage object list
		if (playerObjectValidated == false && player != null)
		{
			// The component stays enabled until the player shows up in the stage object list.
			playerObjectValidated = FPStage.ValidateStageListPos(player);
		}

		if (powerupObjectValidated == false && powerupInstance != null)
		{
			powerupObjectValidated = FPStage.ProcessInstantiatedFPBaseObjectValidation<UnityEngine.GameObject>(powerupInstance);
		}

		// Disables only when each object is either validated or was never created.
		if (playerObjectValidated == true || player == null)
		{
			if (powerupObjectValidated == true || powerupInstance == null)
			{
				//Player is ready to be manipulated, so deactivate this component
				enabled = false;
			}
		}
	}

	/// <summary>
	/// Returns the player object that was created at this spawn point.
	/// </summary>
	public FPPlayer GetPlayer()
	{
		// Returns null if this point's challenge did not match and no player was spawned.
		return player;
	}
}
