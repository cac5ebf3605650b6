/*
 * Plays a scripted conversation as a vertical, scrollable stack of dialog boxes and skips lines
 * that do not apply to the saved character. After a start delay, LateUpdate feeds the matching
 * lines one at a time through Dialog, which fills the next box and sets how long to wait. Confirm
 * skips to the end of the current line. After the last line the okay option appears, and
 * UpdateMenu handles scrolling and the final confirm, which selects the cursor option and destroys
 * this object.
 */
using System;
using UnityEngine;

public class CutsceneDialog : MonoBehaviour
{
	private void Start()
	{
		// A box is made for every sequence entry, matched or not, and boxes are used in order
		// through currentDialogBox.
		this.dialogBoxes = new PlayerDialog[this.dialogSequence.Length];
		for (int i = 0; i < this.dialogBoxes.Length; i++)
		{
			this.dialogBoxes[i] = UnityEngine.Object.Instantiate<PlayerDialog>(this.pfDialogBox);
			this.dialogBoxes[i].transform.parent = this.panel.transform;
		}
	}

	private void Update()
	{
		FPStage.UpdateMenuInput(false);
	}

	private bool DialogCharacterMatch(int i)
	{
		// Maps the saved character to a slot in DialogCall.characters. BIKECAROL reuses the CAROL
		// slot, and any other character matches no line.
		return (FPSaveManager.character == FPCharacterID.LILAC && this.dialogSequence[i].characters[D_LILAC]) || (FPSaveManager.character == FPCharacterID.CAROL && this.dialogSequence[i].characters[D_CAROL]) || (FPSaveManager.character == FPCharacterID.BIKECAROL && this.dialogSequence[i].characters[D_CAROL]) || (FPSaveManager.character == FPCharacterID.MILLA && this.dialogSequence[i].characters[D_MILLA]) || (FPSaveManager.character == FPCharacterID.NEERA && this.dialogSequence[i].characters[D_NEERA]);
	}

	private void LateUpdate()
	{
		if (this.startTimer < 30f)
		{
			this.startTimer += FPStage.deltaTime;
		}
		else if (this.playOnStart && !this.playing)
		{
			this.playing = true;
			for (int i = 0; i < this.dialogSequence.Length; i++)
			{
				if (this.DialogCharacterMatch(i))
				{
					this.Dialog(this.currentDialogBox, this.currentScene, this.dialogSequence[i].ID);
					this.currentLine = i;
					break;
				}
			}
		}
		if (this.playing)
		{
			// dialogTimer counts FPStage.frame units, and Dialog stores currentAudioLength as
			// seconds × 60 so the two can be compared.
			this.dialogTimer += FPStage.frame;
			if (FPStage.menuInput.confirm)
			{
				// Confirm moves the timer to the end of the line so the advance check below fires
				// in this same frame. Only the current box is fast-forwarded; the other boxes just
				// have their audio stopped.
				this.dialogTimer = this.currentAudioLength;
				for (int j = 0; j < this.dialogBoxes.Length; j++)
				{
					if (j == this.currentDialogBox)
					{
						this.dialogBoxes[j].FastForward();
					}
					else
					{
						this.dialogBoxes[j].StopAudio();
					}
				}
			}
			if (this.currentLine < this.dialogSequence.Length - 1 && this.dialogTimer >= this.currentAudioLength)
			{
				this.currentDialogBox++;
				// Once yOffset reaches -300 - yIncrement, the panel target and the okay option
				// shift by one step and the scrollbar is shown.
				if (this.yOffset <= -300f - this.yIncrement)
				{
					this.panelYOffset -= this.yIncrement;
					this.optionOkay.start.y = this.optionOkay.start.y + this.yIncrement;
					this.optionOkay.transform.localPosition += new Vector3(0f, this.yIncrement, 0f);
					this.scrollbarGroup.SetActive(true);
				}
				// Skips entries that do not match. If the end is reached with no match, the shift
				// and the box increment made above are undone.
				while (this.currentLine < this.dialogSequence.Length - 1)
				{
					this.currentLine++;
					if (this.DialogCharacterMatch(this.currentLine))
					{
						this.dialogTimer = 0f;
						this.Dialog(this.currentDialogBox, this.currentScene, this.dialogSequence[this.currentLine].ID);
						break;
					}
					if (this.currentLine >= this.dialogSequence.Length - 1 && this.yOffset <= -300f - this.yIncrement)
					{
						this.panelYOffset += this.yIncrement;
						this.optionOkay.start.y = this.optionOkay.start.y - this.yIncrement;
						this.optionOkay.transform.localPosition -= new Vector3(0f, this.yIncrement, 0f);
						this.currentDialogBox--;
					}
				}
			}
			else if (this.dialogTimer >= this.currentAudioLength)
			{
				this.optionOkay.gameObject.SetActive(true);
				this.UpdateMenu();
			}
		}
		// Each frame a position moves 1/ease of the way to its target. Example: with ease 5, a box
		// at x 400 moves to (400 × 4 + 0) / 5 = 320.
		float ease = 5f * FPStage.frame;
		if (this.dialogBoxes.Length > 0)
		{
			for (int k = 0; k < this.dialogBoxes.Length; k++)
			{
				if (this.dialogBoxes[k] != null)
				{
					float x = 0f;
					this.dialogBoxes[k].transform.localPosition = new Vector3((this.dialogBoxes[k].transform.localPosition.x * (ease - 1f) + x) / ease, this.dialogBoxes[k].transform.localPosition.y, 0f);
				}
			}
		}
		this.panel.transform.localPosition = new Vector3(0f, (this.panel.transform.localPosition.y * (ease - 1f) + this.panelYOffset) / ease, 0f);
		// Example: currentDialogBox 4 and yIncrement 100 give maxScroll 300. The scrollbar then
		// maps panelYOffset over 256 units, starting at -56.
		float maxScroll = (float)this.currentDialogBox * Mathf.Abs(this.yIncrement) - Mathf.Abs(this.yIncrement);
		if (maxScroll > 0f)
		{
			this.scrollbar.transform.localPosition = new Vector3(this.scrollbar.transform.localPosition.x, -56f + this.panelYOffset / maxScroll * -256f, -2f);
		}
		FPAudio.quietTimer = 5f;
	}

	private void UpdateMenu()
	{
		float maxScroll = (float)this.currentDialogBox * Mathf.Abs(this.yIncrement) - Mathf.Abs(this.yIncrement);
		if (FPStage.menuInput.down)
		{
			// Down and up keep panelYOffset between 0 and the same maxScroll the scrollbar uses.
			this.panelYOffset = Mathf.Min(this.panelYOffset + Mathf.Abs(this.yIncrement), maxScroll);
		}
		else if (FPStage.menuInput.up)
		{
			this.panelYOffset = Mathf.Max(this.panelYOffset - Mathf.Abs(this.yIncrement), 0f);
		}
		// menuTimer adds a delay before confirm is accepted, so the press that skipped the last
		// line cannot also close the menu in the same frame.
		if (this.menuTimer < 30f)
		{
			this.menuTimer += FPStage.frame;
		}
		else if (FPStage.menuInput.confirm)
		{
			this.cursor.optionSelected = true;
			UnityEngine.Object.Destroy(base.gameObject);
			FPAudio.PlaySfx(FPAudio.SFX_SELECT);
		}
	}

	private void Dialog(int db, int scene, int line)
	{
		// Each new box starts at x 400 and eases to 0 in LateUpdate. yOffset then moves by one
		// step for the next box.
		this.dialogBoxes[db].transform.localPosition = new Vector3(400f, this.yOffset, 0f);
		this.dialogBoxes[db].state = new FPObjectState(this.dialogBoxes[db].State_Manual);
		this.yOffset += this.yIncrement;
		// The line's character enum value is used as an index into pfName's paragraph array to get
		// the speaker name.
		string name = this.dialogBoxes[db].pfName.paragraph[(int)this.dialogSystem.cutscenes[scene].dialogLines[line].character];
		string text = this.dialogSystem.cutscenes[scene].dialogLines[line].text;
		Sprite portrait = this.dialogSystem.cutscenes[scene].dialogLines[line].portraitSprite;
		AudioClip audio = this.dialogSystem.cutscenes[scene].dialogLines[line].audio;
		float lengthOffset = this.dialogSystem.cutscenes[scene].dialogLines[line].lengthOffset;
		this.dialogBoxes[db].Queue(name, text, portrait, audio, lengthOffset);
		if (audio != null)
		{
			// Stored in frames. Example: a 2 s clip with offset 0.5 gives (2 + 0.5) × 60 = 150.
			// Without a clip only the offset counts.
			this.currentAudioLength = (audio.length + lengthOffset) * 60f;
			return;
		}
		this.currentAudioLength = lengthOffset * 60f;
	}

	[Header("Settings")]
	public PlayerDialog pfDialogBox;

	public GameObject panel;

	public float yOffset;

	public bool playOnStart;

	[Header("Dialog System")]
	public FPDialog dialogSystem;

	public DialogCall[] dialogSequence;

	public int currentScene;

	[Header("Scrollbar")]
	public GameObject scrollbarGroup;

	public GameObject scrollbar;

	[Header("Menu")]
	public MenuCursor cursor;

	public MenuOption optionOkay;

	private PlayerDialog[] dialogBoxes;

	private bool playing;

	private int currentLine;

	private int currentDialogBox;

	private const int D_LILAC = 0;

	private const int D_CAROL = 1;

	private const int D_MILLA = 2;

	private const int D_NEERA = 3;

	private float startTimer;

	private float dialogTimer;

	private float menuTimer;

	private float currentAudioLength;

	private float panelYOffset;

	public float yIncrement = 100f;
}
