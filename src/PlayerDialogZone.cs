/*
 * A rectangular trigger area, centred on the object and extending range on each side, that queues
 * dialog lines for the current playable character. LateUpdate compares the player's position with
 * edges computed in Start or SetRange. On first entry, StartDialog marks the zone in
 * FPSaveManager.activatedDialogZones and either spawns a cutscene copy or queues the first line
 * that matches the character. On each later LateUpdate frame, currentLine moves forward by one and
 * the entry is queued if it matches. In classic mode the zone stays idle unless playInClassicMode
 * is set.
 */
using UnityEngine;
using System.Collections;

public class PlayerDialogZone : MonoBehaviour {

	[Header ("Dialog Settings")]
	public Vector2 range;
	/// <summary>
	/// Index into FPSaveManager.activatedDialogZones, limited to 0–9 in the inspector.
	/// </summary>
	[Range (0, 9)] public int zoneID;
	public PlayerDialog dialogBox;
	public FPDialog dialogSystem;
	public CutsceneDialog menuCutscene;
	public bool playInClassicMode = false;
	/// <summary>
	/// Each entry's ID is a line index in cutscene 0 of dialogSystem, and its characters flags are
	/// indexed by the D_ constants below.
	/// </summary>
	public DialogCall[] dialogSequence;

	[Header ("Hidden")]
	[HideInInspector] public bool checkForShips = false;
	[HideInInspector] public float edgeLeft;
	[HideInInspector] public float edgeRight;
	[HideInInspector] public float edgeTop;
	[HideInInspector] public float edgeBottom;

	/// <summary>
	/// Once true, StartDialog does nothing until Reset clears it.
	/// </summary>
	private bool playerInRange = false;
	private bool enforceBoundaryL = false;
	private bool enforceBoundaryR = false;
	private bool enforceBoundaryT = false;
	private bool enforceBoundaryB = false;

	/// <summary>
	/// Indexes into DialogCall.characters; BIKECAROL reads Carol's flag.
	/// </summary>
	private const int D_LILAC = 0;
	private const int D_CAROL = 1;
	private const int D_MILLA = 2;
	private const int D_NEERA = 3;

	/// <summary>
	/// Index of the last sequence entry examined. At Length − 1 or above, LateUpdate stops moving
	/// forward.
	/// </summary>
	private int currentLine;

	void OnDrawGizmos()
	{
		Gizmos.color = new Color (0f, 0f, 0f, 0.5f);
		Gizmos.DrawCube( this.transform.position, new Vector3( 48f, 48f, 1f ) );
		Gizmos.color = new Color (0.4f, 0.4f, 1f, 0.5f);
		Gizmos.DrawWireCube( this.transform.position, new Vector3 ( range.x * 2f, range.y * 2f, 1f ) );
	}

	void Start()
	{
		edgeLeft = this.transform.position.x - range.x;
		edgeRight = this.transform.position.x + range.x;
		edgeBottom = this.transform.position.y - range.y;
		edgeTop = this.transform.position.y + range.y;

		// If the zone was already triggered, placing currentLine past the end keeps any line from
		// playing again.
		if ( FPSaveManager.activatedDialogZones[ zoneID ] == true )
		{
			playerInRange = true;
			currentLine = dialogSequence.Length;
		}
	}

	/// <summary>
	/// Re-arms the zone but leaves the saved activated flag as it is.
	/// </summary>
	public void Reset()
	{
		playerInRange = false;
		currentLine = 0;
	}

	public void SetRange( Vector2 r )
	{
		range = r;

		edgeLeft = this.transform.position.x - range.x;
		edgeRight = this.transform.position.x + range.x;
		edgeBottom = this.transform.position.y - range.y;
		edgeTop = this.transform.position.y + range.y;

		// Clears the saved flag. playerInRange is not touched, so a zone already triggered in this
		// scene stays silent until Reset.
		FPSaveManager.activatedDialogZones[ zoneID ] = false;
	}

	void LateUpdate()
	{
		if ( FPSaveManager.gameMode != FPGameMode.CLASSIC || playInClassicMode == true )
		{
				// The comparisons are strict, so a player exactly on an edge counts as outside.
				if ( FPStage.currentStage.GetPlayerInstance() != null &&
						FPStage.currentStage.GetPlayerInstance().position.x > edgeLeft &&
						FPStage.currentStage.GetPlayerInstance().position.x < edgeRight &&
						FPStage.currentStage.GetPlayerInstance().position.y > edgeBottom &&
						FPStage.currentStage.GetPlayerInstance().position.y < edgeTop )
						{
							StartDialog();
						}
			// A range.x of exactly 9999 starts the dialog even when the stage has no player
			// instance.
			if ( FPStage.currentStage.GetPlayerInstance() == null && range.x == 9999f ) StartDialog();
			// One entry is checked per frame. For example, with 3 entries and entry 0 queued, the
			// next two frames check entries 1 and 2, then the check stops because 2 is not less
			// than 2.
			if ( playerInRange == true && currentLine < dialogSequence.Length - 1 ) {
				currentLine++;
				// An entry not flagged for the current character is skipped silently; characters
				// not listed here never queue lines in this loop.
				if ( FPSaveManager.character == FPCharacterID.LILAC && dialogSequence[currentLine].characters[D_LILAC] == true )
				{
					Dialog( 0, dialogSequence[currentLine].ID );
				}
				else if ( FPSaveManager.character == FPCharacterID.CAROL && dialogSequence[currentLine].characters[D_CAROL] == true )
				{
					Dialog( 0, dialogSequence[currentLine].ID );
				}
				else if ( FPSaveManager.character == FPCharacterID.BIKECAROL && dialogSequence[currentLine].characters[D_CAROL] == true )
				{
					Dialog( 0, dialogSequence[currentLine].ID );
				}
				else if ( FPSaveManager.character == FPCharacterID.MILLA && dialogSequence[currentLine].characters[D_MILLA] == true )
				{
					Dialog( 0, dialogSequence[currentLine].ID );
				}
				else if ( FPSaveManager.character == FPCharacterID.NEERA && dialogSequence[currentLine].characters[D_NEERA] == true )
				{
					Dialog( 0, dialogSequence[currentLine].ID );
				}
			}
		}
	}

	public void StartDialog() {
		if ( playerInRange == false )
		{
			playerInRange = true;
			FPSaveManager.activatedDialogZones[ zoneID ] = true;
			// The cutscene copy gets the whole sequence, and currentLine is set to Length so
			// LateUpdate queues nothing itself.
			if ( menuCutscene != null ) {
				CutsceneDialog c = Instantiate( menuCutscene );
				c.currentScene = 0;
				c.dialogSystem = dialogSystem;
				c.dialogSequence = dialogSequence;
				currentLine = dialogSequence.Length;
			}
			else if ( dialogBox != null )
			{
				// Queues the first entry flagged for the character. If no entry matches,
				// currentLine keeps its value and LateUpdate still checks the rest.
				for ( int i = 0; i < dialogSequence.Length; i++ )
				{
					if ( FPSaveManager.character == FPCharacterID.LILAC && dialogSequence[i].characters[D_LILAC] == true )
					{
						Dialog( 0, dialogSequence[i].ID );
						currentLine = i;
						break;
					}
					else if ( FPSaveManager.character == FPCharacterID.CAROL && dialogSequence[i].characters[D_CAROL] == true )
					{
						Dialog( 0, dialogSequence[i].ID );
						currentLine = i;
						break;
					}
					else if ( FPSaveManager.character == FPCharacterID.BIKECAROL && dialogSequence[i].characters[D_CAROL] == true )
					{
						Dialog( 0, dialogSequence[i].ID );
						currentLine = i;
						break;
					}
					else if ( FPSaveManager.character == FPCharacterID.MILLA && dialogSequence[i].characters[D_MILLA] == true )
					{
						Dialog( 0, dialogSequence[i].ID );
						currentLine = i;
						break;
					}
					else if ( FPSaveManager.character == FPCharacterID.NEERA && dialogSequence[i].characters[D_NEERA] == true )
					{
						Dialog( 0, dialogSequence[i].ID );
						currentLine = i;
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Reads the line from dialogSystem.cutscenes[scene].dialogLines[line] and uses the line's
	/// character value as an index into dialogBox.pfName.paragraph for the speaker's name.
	/// dialogBox must be set.
	/// </summary>
	void Dialog( int scene, int line ) {
    string character = dialogBox.pfName.paragraph[ (int)dialogSystem.cutscenes[scene].dialogLines[line].character ];
    string text = dialogSystem.cutscenes[scene].dialogLines[line].text;
    Sprite portraitSprite = dialogSystem.cutscenes[scene].dialogLines[line].portraitSprite;
    AudioClip audio = dialogSystem.cutscenes[scene].dialogLines[line].audio;
    float lengthOffset = dialogSystem.cutscenes[scene].dialogLines[line].lengthOffset;

		dialogBox.Queue( character, text, portraitSprite, audio, lengthOffset );
	}
}
