/*
 * Runs a dialog box that shows queued entries, each with a name, text, a portrait and an optional
 * voice clip. Queue fills the first free slot. State_Default or State_Manual passes the head entry
 * to Open, and UpdateQueue shifts the rest down. State_Open moves on to the next entry when the
 * line's time runs out, or switches to State_Close when the queue is empty. Update runs the
 * current state except while the stage is paused; on pause it hides the children and pauses audio,
 * and it restores both afterwards. Voices play on up to 16 AudioSource channels, and the busy ones
 * are tracked in listActiveAudioChannels.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlayerDialog : MonoBehaviour
{
	private void Start()
	{
		// GetComponentsInChildren includes this object's own transform, so it is removed here.
		// Otherwise pausing would deactivate this object and Update would stop running, so the
		// pause could never be undone.
		this.childObjects = base.GetComponentsInChildren<Transform>();
		for (int i = 0; i < this.childObjects.Length; i++)
		{
			if (this.childObjects[i] == base.gameObject.transform)
			{
				if (i < this.childObjects.Length - 1)
				{
					Array.Copy(this.childObjects, i + 1, this.childObjects, i, this.childObjects.Length - (i + 1));
				}
				Array.Resize<Transform>(ref this.childObjects, this.childObjects.Length - 1);
				break;
			}
		}
		this.dictPausedChildrenActiveFlags = new Dictionary<Transform, bool>(this.childObjects.Length);
		for (int j = 0; j < this.audioChannel.Length; j++)
		{
			// The channel objects are created after childObjects is captured, so pausing does not
			// toggle them.
			GameObject channelObject = new GameObject(base.gameObject.name + " AudioSource" + j.ToString());
			channelObject.transform.parent = base.gameObject.transform;
			this.audioChannel[j] = channelObject.AddComponent<AudioSource>();
			this.audioChannel[j].clip = null;
			this.audioChannel[j].playOnAwake = false;
		}
		// State_Default keeps the box at zero scale below view until a queue entry is active.
		this.state = new FPObjectState(this.State_Default);
	}

	private void Update()
	{
		// While fast-forwarding, the reduced volume set by SetAudioSpeed is kept instead of being
		// reset to the voice volume setting.
		if (!this.fastForward)
		{
			for (int i = 0; i < this.audioChannel.Length; i++)
			{
				this.audioChannel[i].volume = FPSaveManager.volumeVoices;
			}
		}
		if (this.state != null && FPStage.state != FPStageState.STATE_PAUSED)
		{
			this.state();
		}
		if (!this.hidden && FPStage.state == FPStageState.STATE_PAUSED)
		{
			this.hidden = true;
			SpriteRenderer spriteRenderer = base.GetComponent<SpriteRenderer>();
			if (spriteRenderer != null)
			{
				spriteRenderer.enabled = false;
			}
			for (int j = 0; j < this.childObjects.Length; j++)
			{
				// Each child's own active flag is saved first, so children that were already
				// inactive stay inactive after the pause.
				this.dictPausedChildrenActiveFlags[this.childObjects[j]] = this.childObjects[j].gameObject.activeSelf;
				this.childObjects[j].gameObject.SetActive(false);
			}
			for (int k = 0; k < this.audioChannel.Length; k++)
			{
				if (this.audioChannel[k] != null)
				{
					// Playing clips are paused. Idle channels lose their clip so the resume loop
					// below does not replay them.
					if (this.audioChannel[k].isPlaying)
					{
						this.audioChannel[k].Pause();
					}
					else
					{
						this.audioChannel[k].clip = null;
					}
				}
			}
		}
		if (this.hidden && FPStage.state != FPStageState.STATE_PAUSED)
		{
			this.hidden = false;
			SpriteRenderer spriteRenderer = base.GetComponent<SpriteRenderer>();
			if (spriteRenderer != null)
			{
				spriteRenderer.enabled = true;
			}
			for (int l = 0; l < this.childObjects.Length; l++)
			{
				if (this.dictPausedChildrenActiveFlags.ContainsKey(this.childObjects[l]))
				{
					this.childObjects[l].gameObject.SetActive(this.dictPausedChildrenActiveFlags[this.childObjects[l]]);
				}
				else
				{
					this.childObjects[l].gameObject.SetActive(true);
				}
				this.dictPausedChildrenActiveFlags.Remove(this.childObjects[l]);
			}
			for (int m = 0; m < this.audioChannel.Length; m++)
			{
				if (this.audioChannel[m] != null && this.audioChannel[m].clip != null)
				{
					this.audioChannel[m].clip.LoadAudioData();
					// Play on a paused AudioSource resumes it from where it stopped.
					this.audioChannel[m].Play();
				}
			}
		}
		if (!this.hidden)
		{
			for (int n = 0; n < this.audioChannel.Length; n++)
			{
				// Called only to sync listActiveAudioChannels with the channels that are actually
				// playing; the result is ignored.
				this.IsAudioChannelFree(n);
			}
		}
		if (this.targetObject != null)
		{
			// Example: a target 100 to the right of the camera's left edge at zoom 1 gives tailX
			// 116. That lies inside the 40 to 580 clamp, so the tail is placed at 116.
			float tailX = this.targetObject.position.x - FPCamera.stageCamera.left + 16f;
			this.talkBubbleTail.transform.localPosition = new Vector3(Mathf.Max(40f, Mathf.Min(tailX, 580f)) / FPCamera.stageCamera.GetZoom(), this.talkBubbleTail.transform.localPosition.y, this.talkBubbleTail.transform.localPosition.z);
		}
	}

	public void State_Default()
	{
		// This is the same position that State_Close eases toward.
		base.transform.position = new Vector3(0f, -FPCamera.stageCamera.ySize - 160f, 0f);
		base.transform.localScale = new Vector3(0f, 0f, 0f);
		if (this.queue[0].active)
		{
			this.Open(this.queue[0].name, this.queue[0].text, this.queue[0].portrait, this.queue[0].audio, this.queue[0].lengthOffset);
			this.UpdateQueue();
		}
	}

	public void State_Manual()
	{
		// Leaves position to the caller and only restores full scale. Open never replaces this
		// state, so a manual box has no timer and never closes by itself.
		base.transform.localScale = new Vector3(1f, 1f, 1f);
		if (this.queue[0].active)
		{
			this.Open(this.queue[0].name, this.queue[0].text, this.queue[0].portrait, this.queue[0].audio, this.queue[0].lengthOffset);
			this.UpdateQueue();
		}
	}

	public void State_Open()
	{
		base.transform.localScale = new Vector3(1f, 1f, 1f);
		// Example: ease 5, y -400 and a target of -240 give (-400 × 4 - 240) / 5 = -368.
		float ease = 5f * FPStage.frameScale;
		float targetY = -FPCamera.stageCamera.ySize;
		base.transform.position = new Vector3(0f, (base.transform.position.y * (ease - 1f) + targetY) / ease, 0f);
		this.genericTimer += FPStage.deltaTime;
		// currentAudioLength is in seconds and is multiplied by 60 to match genericTimer.
		if (this.genericTimer > this.currentAudioLength * 60f)
		{
			this.genericTimer = 0f;
			if (this.queue[0].active)
			{
				this.Open(this.queue[0].name, this.queue[0].text, this.queue[0].portrait, this.queue[0].audio, this.queue[0].lengthOffset);
				this.UpdateQueue();
			}
			else
			{
				this.targetObject = null;
				this.state = new FPObjectState(this.State_Close);
			}
		}
		if (FPStage.currentStage.GetPlayerInstance_FPPlayer() != null)
		{
			FPStage.currentStage.GetPlayerInstance_FPPlayer().isTalking = true;
		}
		FPAudio.quietTimer = 5f;
	}

	private void State_Close()
	{
		float ease = 5f * FPStage.frameScale;
		float targetY = -FPCamera.stageCamera.ySize - 160f;
		base.transform.position = new Vector3(0f, (base.transform.position.y * (ease - 1f) + targetY) / ease, 0f);
		this.genericTimer += FPStage.deltaTime;
		// After 30 units of closing, the box goes back to State_Default and waits for the next
		// active entry.
		if (this.genericTimer > 30f)
		{
			this.genericTimer = 0f;
			this.state = new FPObjectState(this.State_Default);
		}
		if (FPStage.currentStage.GetPlayerInstance_FPPlayer() != null)
		{
			FPStage.currentStage.GetPlayerInstance_FPPlayer().isTalking = false;
		}
	}

	public void Open(string name = "", string text = "", Sprite p = null, AudioClip a = null, float lengthOffset = 0f)
	{
		// Delegates compare equal when they point to the same method on the same object. A box
		// already in State_Open or State_Manual keeps its state.
		if (this.state != new FPObjectState(this.State_Open) && this.state != new FPObjectState(this.State_Manual))
		{
			this.state = new FPObjectState(this.State_Open);
		}
		// The layout changes only when the matching background sprite is set. If it is missing,
		// the previous background, text offset, wrap width and tail stay as they were.
		if (this.portrait != null)
		{
			if (p != null)
			{
				this.portrait.sprite = p;
				if (this.backgroundPortrait != null)
				{
					this.background.sprite = this.backgroundPortrait;
					this.pfText.transform.localPosition = this.textOffsetPortrait;
					this.pfText.GetComponent<SuperTextMesh>().autoWrap = this.textWidthPortrait;
					this.talkBubbleTail.SetActive(false);
				}
			}
			else
			{
				this.portrait.sprite = null;
				if (this.backgroundPlain != null)
				{
					this.background.sprite = this.backgroundPlain;
					this.pfText.transform.localPosition = this.textOffsetPlain;
					this.pfText.GetComponent<SuperTextMesh>().autoWrap = this.textWidthPlain;
					this.talkBubbleTail.SetActive(true);
				}
			}
		}
		if (FPSaveManager.textAnimation == 0)
		{
			this.pfText.GetComponent<SuperTextMesh>().disableAnimatedText = true;
		}
		else
		{
			this.pfText.GetComponent<SuperTextMesh>().disableAnimatedText = false;
		}
		this.pfName.GetComponent<TextMesh>().text = name;
		this.pfText.GetComponent<SuperTextMesh>().text = text;
		if (a != null)
		{
			// Example: a 1.5 s clip with offset 0.5 keeps the line up until genericTimer passes 2
			// × 60 = 120.
			this.currentAudioLength = a.length + lengthOffset;
			if (this.allowVoiceOverlap)
			{
				int channelIndex;
				AudioSource freeAudioChannel = this.GetFreeAudioChannel(out channelIndex);
				freeAudioChannel.clip = a;
				freeAudioChannel.Play();
				// Removing and then adding moves the index to the end. The list stays ordered
				// oldest first, so index 0 is reused when all channels are busy.
				this.listActiveAudioChannels.Remove(channelIndex);
				this.listActiveAudioChannels.Add(channelIndex);
			}
			else
			{
				this.audioChannel[0].clip = a;
				this.audioChannel[0].Play();
			}
		}
		else
		{
			this.currentAudioLength = lengthOffset;
		}
		this.genericTimer = 0f;
	}

	public void Close()
	{
		// Stops all voices, then replaces the queue with a new array of the same length and empty
		// entries, which drops any entries not yet shown.
		for (int i = 0; i < this.audioChannel.Length; i++)
		{
			this.audioChannel[i].Stop();
			this.audioChannel[i].clip = null;
		}
		this.genericTimer = 0f;
		if (this.state != new FPObjectState(this.State_Manual))
		{
			this.state = new FPObjectState(this.State_Close);
		}
		int queueLength = this.queue.Length;
		this.queue = new DialogQueue[queueLength];
		for (int j = 0; j < this.queue.Length; j++)
		{
			this.queue[j] = new DialogQueue();
		}
	}

	public void FastForward()
	{
		for (int i = 0; i < this.audioChannel.Length; i++)
		{
			if (this.audioChannel[i].clip != null)
			{
				// Without overlap, a clip longer than currentAudioLength is moved to that time. In
				// every other case the clip is stopped.
				if (!this.allowVoiceOverlap && this.currentAudioLength < this.audioChannel[i].clip.length)
				{
					this.audioChannel[i].time = this.currentAudioLength;
				}
				else
				{
					this.audioChannel[i].Stop();
				}
			}
		}
	}

	public void StopAudio()
	{
		for (int i = 0; i < this.audioChannel.Length; i++)
		{
			this.audioChannel[i].Stop();
		}
	}

	public void Queue(string name = "", string text = "", Sprite p = null, AudioClip a = null, float lengthOffset = 0f)
	{
		// Uses the first inactive slot. If all slots are active, the entry is dropped.
		for (int i = 0; i < this.queue.Length; i++)
		{
			if (!this.queue[i].active)
			{
				this.queue[i].active = true;
				this.queue[i].name = name;
				this.queue[i].text = text;
				this.queue[i].portrait = p;
				this.queue[i].audio = a;
				this.queue[i].lengthOffset = lengthOffset;
				break;
			}
		}
	}

	public void UpdateQueue()
	{
		// This shifts the queue down by one. The last slot then gets a fresh entry and is cleared
		// field by field, because Array.Copy copies references and would leave it sharing the
		// object in the slot before it.
		Array.Copy(this.queue, 1, this.queue, 0, this.queue.Length - 1);
		this.queue[this.queue.Length - 1] = new DialogQueue();
		this.queue[this.queue.Length - 1].active = false;
		this.queue[this.queue.Length - 1].name = string.Empty;
		this.queue[this.queue.Length - 1].text = string.Empty;
		this.queue[this.queue.Length - 1].portrait = null;
		this.queue[this.queue.Length - 1].audio = null;
		this.queue[this.queue.Length - 1].lengthOffset = 0f;
	}

	public AudioSource GetAudioChannel()
	{
		return this.GetAudioChannel(0);
	}

	public AudioSource GetAudioChannel(int index)
	{
		if (0 > index || index >= this.audioChannel.Length)
		{
			return null;
		}
		return this.audioChannel[index];
	}

	public AudioSource GetFreeAudioChannel()
	{
		if (!this.allowVoiceOverlap)
		{
			return this.audioChannel[0];
		}
		// When every channel is marked busy, the channel that started longest ago is reused.
		if (this.listActiveAudioChannels.Count >= this.audioChannel.Length)
		{
			return this.audioChannel[this.listActiveAudioChannels[0]];
		}
		int channelIndex = 0;
		while (channelIndex < this.audioChannel.Length && !this.IsAudioChannelFree(channelIndex))
		{
			channelIndex++;
		}
		if (channelIndex < this.audioChannel.Length)
		{
			return this.audioChannel[channelIndex];
		}
		// If the scan finds no free channel even though the list was not full, channel 0 is used.
		return this.audioChannel[0];
	}

	public AudioSource GetFreeAudioChannel(out int freeAudioChannelIndex)
	{
		freeAudioChannelIndex = 0;
		if (!this.allowVoiceOverlap)
		{
			return this.audioChannel[0];
		}
		if (this.listActiveAudioChannels.Count >= this.audioChannel.Length)
		{
			freeAudioChannelIndex = this.listActiveAudioChannels[0];
			return this.audioChannel[this.listActiveAudioChannels[0]];
		}
		int channelIndex = 0;
		while (channelIndex < this.audioChannel.Length && !this.IsAudioChannelFree(channelIndex))
		{
			channelIndex++;
		}
		if (channelIndex < this.audioChannel.Length)
		{
			freeAudioChannelIndex = channelIndex;
			return this.audioChannel[channelIndex];
		}
		return this.audioChannel[0];
	}

	public int GetFreeAudioChannelIndex()
	{
		if (!this.allowVoiceOverlap)
		{
			return 0;
		}
		if (this.listActiveAudioChannels.Count >= this.audioChannel.Length)
		{
			return this.listActiveAudioChannels[0];
		}
		int channelIndex = 0;
		while (channelIndex < this.audioChannel.Length && !this.IsAudioChannelFree(channelIndex))
		{
			channelIndex++;
		}
		if (channelIndex < this.audioChannel.Length)
		{
			return channelIndex;
		}
		return 0;
	}

	protected bool IsAudioChannelFree(int index)
	{
		if (0 > index || index >= this.audioChannel.Length)
		{
			return false;
		}
		// While the box is visible, isPlaying decides and the list is updated to match. While
		// hidden, paused sources report that they are not playing, so the list alone decides.
		if (!this.hidden)
		{
			if (this.audioChannel[index].isPlaying)
			{
				if (!this.listActiveAudioChannels.Contains(index))
				{
					this.listActiveAudioChannels.Add(index);
				}
				return false;
			}
			this.listActiveAudioChannels.Remove(index);
			return true;
		}
		else
		{
			if (this.listActiveAudioChannels.Contains(index))
			{
				return false;
			}
			return true;
		}
	}

	public void SetAudioSpeed(float s)
	{
		for (int i = 0; i < this.audioChannel.Length; i++)
		{
			this.audioChannel[i].pitch = s;
		}
		// Speeds above 1 turn on fastForward and set the volume to 0.1, and Update then stops
		// overwriting it. Speeds of 1 or less let Update restore the voice volume on the next
		// frame.
		if (s > 1f)
		{
			this.fastForward = true;
			for (int j = 0; j < this.audioChannel.Length; j++)
			{
				this.audioChannel[j].volume = 0.1f;
			}
		}
		else
		{
			this.fastForward = false;
		}
	}

	public FPObjectState state;

	[Header("Prefabs")]
	public MenuText pfName;

	public MenuText pfText;

	public SpriteRenderer portrait;

	public SpriteRenderer background;

	public GameObject talkBubbleTail;

	[Header("Dialog Box")]
	public Sprite backgroundPlain;

	public Sprite backgroundPortrait;

	public Vector2 textOffsetPlain;

	public Vector2 textOffsetPortrait;

	public int textWidthPlain;

	public int textWidthPortrait;

	[HideInInspector]
	public float genericTimer;

	[HideInInspector]
	public float currentAudioLength;

	[HideInInspector]
	public FPBaseObject targetObject;

	public DialogQueue[] queue;

	private Transform[] childObjects;

	private Dictionary<Transform, bool> dictPausedChildrenActiveFlags;

	private bool hidden;

	private bool fastForward;

	[Header("Settings")]
	public bool allowVoiceOverlap = true;

	/// <summary>
	/// Channel indices in the order they last started, oldest first.
	/// </summary>
	private List<int> listActiveAudioChannels = new List<int>(PlayerDialog.I32_Total_AudioChannels);

	private AudioSource[] audioChannel = new AudioSource[PlayerDialog.I32_Total_AudioChannels];

	/// <summary>
	/// Sizes both the list capacity and the channel array. Static fields are set before any
	/// instance field initializers run.
	/// </summary>
	private static int I32_Total_AudioChannels = 16;
}
