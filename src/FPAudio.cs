/*
 * Central stage audio manager. Start builds eight child AudioSources, one per channel constant,
 * stores itself in a static reference and picks the opening stage track; every static method then
 * works through that reference. Music runs on a main channel with an optional layer channel kept
 * in step with it. Jingles pause both music channels, and Update resumes them once the jingle
 * channel goes silent. Update also recomputes every channel volume from the saved settings and the
 * fade and quiet levels, and wraps music at per-clip loop points. The sfx methods return early
 * until Start has set the reference; the music, jingle and pause methods use it without a check.
 */
using System.Collections.Generic;
using UnityEngine;

// ===============================================================================
// ==================================== FPAudio ==================================
// ===============================================================================

public class FPAudio : MonoBehaviour
{
    [HideInInspector]
    public static int currentBgm;
    public static AudioClip bgmLayerStatic;

    // jingle constants
    public const int JINGLE_INVINCIBILITY = 0;
    public const int JINGLE_STAGE_COMPLETE = 1;
    public const int JINGLE_GAME_OVER = 2;
    public const int JINGLE_1UP = 3;
    public const int JINGLE_SPEEDGATE = 4;

    /// <summary>
    /// Update resets this to 0 when a jingle finishes; nothing else in this class sets it.
    /// </summary>
    [HideInInspector]
    public static int currentJingle;

    // sfx constants
    public const int SFX_PAUSE = 0;
	/// <summary>
	/// Indices into sfxList, so the inspector array must be ordered to match; the int overloads of
	/// the Play methods ignore any id outside its bounds.
	/// </summary>
	public const int SFX_MOVE = 1;
	public const int SFX_SELECT = 2;
	public const int SFX_NEXT = 3;
	public const int SFX_HIT_LIGHT = 4;
	public const int SFX_HIT_MEDIUM = 5;
	public const int SFX_HIT_HEAVY = 6;
	public const int SFX_HIT_DEEP = 7;
	public const int SFX_TIMELIMIT = 8;
	public const int SFX_GLASSBREAK = 9;
	public const int SFX_ITEMGET = 10;
	public const int SFX_SLIDER = 11;
	public const int SFX_1UP = 12;
	public const int SFX_TALLY = 13;
	public const int SFX_DIALOG = 14;
	public const int SFX_GUARD = 15;
	public const int SFX_GUARDSUCCESS = 16;
	public const int SFX_KO = 17;
	public const int SFX_UNLOCKED = 18;
	public const int SFX_CHECKPOINT = 19;
	public const int SFX_INVALID = 20;
	public const int SFX_BLOCK = 21;
	public const int SFX_TALLYEND = 22;
	public const int SFX_HIT_BOSS = 23;
	public const int SFX_HEAT = 24;

    // channel constants
	private const int CHANNEL_MUSIC = 0;
	/// <summary>
	/// Indices into audioChannel; Start creates exactly eight sources, so these must stay within 0
	/// to 7.
	/// </summary>
	private const int CHANNEL_MENU = 1;
	private const int CHANNEL_SFX = 2;
	private const int CHANNEL_SFX_STATIC = 3;
	private const int CHANNEL_JINGLE = 4;
	private const int CHANNEL_SFX_COLLECTIBLE = 5;
	private const int CHANNEL_SFX_HIT = 6;
    private const int CHANNEL_MUSIC_LAYER = 7;

    [HeaderAttribute("Stage BGM Tracks")]
    public AudioClip bgmStage;
    /// <summary>
    /// Read only in Start: when muteAtCheckpoint is unset and this is on, a checkpoint x of 0
    /// selects bgmNoCheckpoint, or silence, instead of bgmStage.
    /// </summary>
    public bool muteIfNoCheckpoint;
    public AudioClip bgmNoCheckpoint;
    /// <summary>
    /// When set, Start plays no music if the stage checkpoint x equals this object's x.
    /// </summary>
    public FPCheckpoint muteAtCheckpoint;
    /// <summary>
    /// Copied to bgmLayerStatic in Start; the static methods test that copy to decide whether to
    /// touch the layer channel.
    /// </summary>
    public AudioClip bgmLayer;

    [HeaderAttribute("Stage BGM Jingles")]
    public AudioClip jingleInvincibility;
    public AudioClip jingleStageComplete;
    public AudioClip jingleGameOver;
    public AudioClip jingle1up;

    [HeaderAttribute("SFX List")]
    public AudioClip[] sfxList;

    /// <summary>
    /// PlayMusic matches entries to the clip by name; a clip with no entry gets loop points of
    /// zero, which turns off the loop wrap in Update.
    /// </summary>
    [HeaderAttribute("Music Loop Data")]
    public FPAudioLoopData[] musicLoopPoints;

    /// <summary>
    /// Three sfxList indices held as an array rather than named constants; sfxList must reach index
    /// 27 for them to play.
    /// </summary>
    public static int[] SFX_EXPLODESMALL = new int[] { 25, 26, 27 };

    /// <summary>
    /// Set to the most recent instance in Start; every static method goes through it.
    /// </summary>
    private static FPAudio audioRef;
    private AudioSource[] audioChannel;

    /// <summary>
    /// Added to musicFadeLevel each Update, scaled by FPStage.frame; FadeMusic() resets it to 0.01,
    /// which at a frame value of 1 takes 100 updates to reach silence.
    /// </summary>
    private static float fadeSpeed = 0.01f;

    /// <summary>
    /// Set by PlayJingle and cleared by StopJingle or by Update when the jingle channel stops;
    /// while set, PlayMusic pauses new music right after starting it.
    /// </summary>
    private static bool isJinglePlaying;

    /// <summary>
    /// 0 is full volume and 1 is silent; Update multiplies the music volume by (1 - level).
    /// </summary>
    public static float musicFadeLevel;
    /// <summary>
    /// Same scale for the layer channel; PlayMusic sets it to 1, so the layer starts silent and
    /// nothing in this class lowers it.
    /// </summary>
    public static float musicLayerFadeLevel;

    public static bool musicFading;
    private static float musicQuietLevel;
    /// <summary>
    /// While positive, Update ducks the music toward half volume and counts this down by
    /// FPStage.deltaTime.
    /// </summary>
    public static float quietTimer;

    /// <summary>
    /// Seconds into the current music clip; Update wraps only when loopEnd is positive and greater
    /// than loopStart.
    /// </summary>
    private static float loopStart = 0;
    private static float loopEnd = 0;

    void Start()
    {
        audioRef = this;

        // One AudioSource per channel constant, each on its own child GameObject parented to this
        // one.
        int channelCount = 8;
        audioChannel = new AudioSource[channelCount];

        for (int i = 0; i < channelCount; i++)
        {
            GameObject go = new GameObject("StageAudioSource");
            go.transform.parent = this.gameObject.transform;

            audioChannel[i] = go.AddComponent<AudioSource>();
        }

        bgmLayerStatic = bgmLayer;

        // With no muteAtCheckpoint, bgmStage plays unless muteIfNoCheckpoint is set and the
        // checkpoint x is 0; in that case bgmNoCheckpoint plays if assigned, and nothing plays
        // otherwise.
        if (muteAtCheckpoint == null)
        {
            if (!muteIfNoCheckpoint || FPStage.checkpointPos.x != 0)
            {
                PlayMusic(bgmStage);
            }
            else if (muteIfNoCheckpoint && bgmNoCheckpoint != null)
            {
                PlayMusic(bgmNoCheckpoint);
            }
        }
        else
        {
            // Music is withheld only when the saved checkpoint lies at the same x as
            // muteAtCheckpoint.
            if (muteAtCheckpoint.transform.position.x != FPStage.checkpointPos.x)
            {
                PlayMusic(bgmStage);
            }
        }

        // higher priority == lower number
        audioRef.audioChannel[CHANNEL_JINGLE].priority = 0;
        audioRef.audioChannel[CHANNEL_MUSIC].priority = 1;
        audioRef.audioChannel[CHANNEL_MUSIC_LAYER].priority = 2;
        // Unity drops lower-priority sources first when voices run out, so music and jingles sit
        // well above every sfx channel.
        audioRef.audioChannel[CHANNEL_MENU].priority = 126;
        audioRef.audioChannel[CHANNEL_SFX_STATIC].priority = 127;
        audioRef.audioChannel[CHANNEL_SFX_COLLECTIBLE].priority = 128;
        audioRef.audioChannel[CHANNEL_SFX_HIT].priority = 129;
        audioRef.audioChannel[CHANNEL_SFX].priority = 130;

        // Sample buffer shared by the three loudness methods; they cannot run before Start
        // allocates it.
        clipSampleData = new float[sampleDataLength];
    }

	// sfx handling
	public static AudioClip GetSfx(int sfxID)
	{
		// Indexes sfxList directly, so the id must lie within its bounds.
		return audioRef.sfxList[sfxID];
	}

	public static void PlaySfx(int sfxID)
	{
        if (audioRef == null) return;

		if (sfxID >= audioRef.sfxList.Length) return;
		if (sfxID < 0) return;

        // PlayOneShot lets repeated calls overlap on this one channel instead of cutting each
        // other off.
        audioRef.audioChannel[CHANNEL_SFX].PlayOneShot(audioRef.sfxList[sfxID]);
	}

	public static void PlaySfx(AudioClip sfxClip)
	{
		if (sfxClip == null) return;

        if (audioRef == null) return;

        audioRef.audioChannel[CHANNEL_SFX].PlayOneShot(sfxClip);
	}

	public static void PlayStaticSfx(int sfxID)
	{
        if (audioRef == null) return;

		if (sfxID >= audioRef.sfxList.Length) return;
		if (sfxID < 0) return;

        // Stopping before swapping the clip means each call cuts off the previous static sound;
        // the channel holds one sound at a time, readable through GetCurrentStaticSfx.
        audioRef.audioChannel[CHANNEL_SFX_STATIC].Stop();
        audioRef.audioChannel[CHANNEL_SFX_STATIC].clip = audioRef.sfxList[sfxID];
        audioRef.audioChannel[CHANNEL_SFX_STATIC].Play();
	}

	public static void PlayStaticSfx(AudioClip sfxClip)
	{
		if (sfxClip == null) return;

        if (audioRef == null) return;

        audioRef.audioChannel[CHANNEL_SFX_STATIC].Stop();
        audioRef.audioChannel[CHANNEL_SFX_STATIC].clip = sfxClip;
        audioRef.audioChannel[CHANNEL_SFX_STATIC].Play();
	}

	public static void PlayCollectibleSfx(int sfxID)
	{
        if (audioRef == null) return;

		if (sfxID >= audioRef.sfxList.Length) return;
		if (sfxID < 0) return;

        // Same one-at-a-time rule as the static channel, but on its own source, so collectible,
        // hit and static sounds do not cut each other off.
        audioRef.audioChannel[CHANNEL_SFX_COLLECTIBLE].Stop();
        audioRef.audioChannel[CHANNEL_SFX_COLLECTIBLE].clip = audioRef.sfxList[sfxID];
        audioRef.audioChannel[CHANNEL_SFX_COLLECTIBLE].Play();
	}

	public static void PlayCollectibleSfx(AudioClip sfxClip)
	{
		if (sfxClip == null) return;

        if (audioRef == null) return;

        audioRef.audioChannel[CHANNEL_SFX_COLLECTIBLE].Stop();
        audioRef.audioChannel[CHANNEL_SFX_COLLECTIBLE].clip = sfxClip;
        audioRef.audioChannel[CHANNEL_SFX_COLLECTIBLE].Play();
	}

	public static void PlayHitSfx(int sfxID)
	{
        if (audioRef == null) return;

		if (sfxID >= audioRef.sfxList.Length) return;
		if (sfxID < 0) return;

        audioRef.audioChannel[CHANNEL_SFX_HIT].Stop();
        audioRef.audioChannel[CHANNEL_SFX_HIT].clip = audioRef.sfxList[sfxID];
        audioRef.audioChannel[CHANNEL_SFX_HIT].Play();
	}

	public static void PlayHitSfx(AudioClip sfxClip)
	{
		if (sfxClip == null) return;

        if (audioRef == null) return;

        audioRef.audioChannel[CHANNEL_SFX_HIT].Stop();
        audioRef.audioChannel[CHANNEL_SFX_HIT].clip = sfxClip;
        audioRef.audioChannel[CHANNEL_SFX_HIT].Play();
	}

	public static void PlayMenuSfx(int sfxID)
	{
        if (audioRef == null) return;

		if (sfxID >= audioRef.sfxList.Length) return;
		if (sfxID < 0) return;

        // One-shot like PlaySfx, but on the menu channel, which PauseSfx leaves running.
        audioRef.audioChannel[CHANNEL_MENU].PlayOneShot(audioRef.sfxList[sfxID]);
	}

	public static void PlayMenuSfx(AudioClip sfxClip)
	{
		if (sfxClip == null) return;

        if (audioRef == null) return;

        audioRef.audioChannel[CHANNEL_MENU].PlayOneShot(sfxClip);
	}

	public static void PauseMusic()
	{
        audioRef.audioChannel[CHANNEL_MUSIC].Pause();

        // The layer channel is touched only when a layer clip exists, matching PlayMusic.
        if (bgmLayerStatic != null)
            audioRef.audioChannel[CHANNEL_MUSIC_LAYER].Pause();
	}

	public static void ResumeMusic()
	{
        audioRef.audioChannel[CHANNEL_MUSIC].UnPause();

        if (bgmLayerStatic != null)
            audioRef.audioChannel[CHANNEL_MUSIC_LAYER].UnPause();
	}

	public static void PauseSfx()
	{
        // Only the general sfx channel is paused here; the menu, static, collectible and hit
        // channels keep playing.
        audioRef.audioChannel[CHANNEL_SFX].Pause();

        FPPlayer p;
        // Each FPPlayer owns its own AudioSource array, so those are walked through FPStage's
        // object pool and paused one by one.
        if (FPStage.ConfirmClassWithPoolTypeID(typeof(FPPlayer), FPPlayer.classID))
        {
            FPBaseObject instance = null;
            while (FPStage.ForEach(FPPlayer.classID, ref instance))
            {
                p = (FPPlayer)instance;
                for (int i = 0; i < p.audioChannel.Length; i++)
                {
                    p.audioChannel[i].Pause();
                }
            }
        }
	}

	public static void ResumeSfx()
	{
        // Mirrors PauseSfx channel for channel.
        audioRef.audioChannel[CHANNEL_SFX].UnPause();

        FPPlayer p;
        if (FPStage.ConfirmClassWithPoolTypeID(typeof(FPPlayer), FPPlayer.classID))
        {
            FPBaseObject instance = null;
            while (FPStage.ForEach(FPPlayer.classID, ref instance))
            {
                p = (FPPlayer)instance;
                for (int i = 0; i < p.audioChannel.Length; i++)
                {
                    p.audioChannel[i].UnPause();
                }
            }
        }
	}

	public static void StopSfx()
	{
        audioRef.audioChannel[CHANNEL_SFX].Stop();
	}

	public static void StopSfx(AudioClip sfxClip)
	{
	}

	// music handling
	public static void PlayMusic(AudioClip bgmMusic, float musicTime = 0f)
	{
		if (bgmMusic != null)
		{
            audioRef.audioChannel[CHANNEL_MUSIC].clip = bgmMusic;
            audioRef.audioChannel[CHANNEL_MUSIC].clip.LoadAudioData();
            audioRef.audioChannel[CHANNEL_MUSIC].time = musicTime;
            // Looping stays on, so the clip wraps at its end even when no loop points are found.
            audioRef.audioChannel[CHANNEL_MUSIC].loop = true;
            audioRef.audioChannel[CHANNEL_MUSIC].Play();

            // The layer starts at the same time as the main track so the two stay aligned.
            if (bgmLayerStatic != null)
            {
                audioRef.audioChannel[CHANNEL_MUSIC_LAYER].clip = bgmLayerStatic;
                audioRef.audioChannel[CHANNEL_MUSIC_LAYER].time = musicTime;
                audioRef.audioChannel[CHANNEL_MUSIC_LAYER].loop = true;
                audioRef.audioChannel[CHANNEL_MUSIC_LAYER].Play();
            }

            // A fresh track starts at full volume and cancels any fade in progress, while the
            // layer starts silent.
            musicFading = false;
            musicFadeLevel = 0;
            musicLayerFadeLevel = 1;

            // Loop points are cleared first and then looked up by clip name; if several entries
            // share the name, the last one wins.
            loopStart = 0;
            loopEnd = 0;
            for (int i = 0; i < audioRef.musicLoopPoints.Length; i ++)
            {
                if (audioRef.musicLoopPoints[i].name == bgmMusic.name)
                {
                    loopStart = audioRef.musicLoopPoints[i].loopStart;
                    loopEnd = audioRef.musicLoopPoints[i].loopEnd;
                }
            }

            // Music started during a jingle is paused at once; Update or StopJingle resumes it
            // when the jingle ends.
            if (isJinglePlaying)
            {
                PauseMusic();
            }
		}
	}

	public static void PlayMusic()
	{
        // Plays the clips already on the channels, leaving loop points and fade levels as they
        // are.
        audioRef.audioChannel[CHANNEL_MUSIC].Play();

        if (bgmLayerStatic != null)
            audioRef.audioChannel[CHANNEL_MUSIC_LAYER].Play();
	}

	public static void StopMusic()
	{
        audioRef.audioChannel[CHANNEL_MUSIC].Stop();
        if (bgmLayerStatic != null)
            audioRef.audioChannel[CHANNEL_MUSIC_LAYER].Stop();

		// Clearing the fade state lets the next track start at full volume; Update calls this when
		// a fade reaches silence.
		musicFading = false;
        musicFadeLevel = 0;
	}

	public static void FadeMusic()
	{
        musicFading = true;
        fadeSpeed = 0.01f;
	}

    public static void FadeMusic(float speed)
    {
        // A higher speed fades faster: 0.05 at a frame value of 1 reaches silence in 20 updates.
        musicFading = true;
        fadeSpeed = speed;
    }        

    public static void RestoreStageMusic(float time = 0f)
    {
        // Replaces whatever PlayMusic last loaded with the inspector's bgmStage, starting from the
        // given time.
        PlayMusic(audioRef.bgmStage, time);
    }
    
	// jingle handling
	public static void PlayJingle(AudioClip bgmMusic)
	{
        // Music is paused rather than stopped, so ResumeMusic continues it from the same point
        // once the jingle ends.
        PauseMusic();
        audioRef.audioChannel[CHANNEL_JINGLE].clip = bgmMusic;
        audioRef.audioChannel[CHANNEL_JINGLE].PlayOneShot(bgmMusic);
        isJinglePlaying = true;
	}

	public static void PlayJingle(int bgmID)
	{
		AudioClip playClip = null;

		// An id with no case leaves playClip null.
		switch (bgmID)
		{
			case JINGLE_INVINCIBILITY:
                playClip = audioRef.jingleInvincibility;
				break;

			case JINGLE_STAGE_COMPLETE:
                playClip = audioRef.jingleStageComplete;
				break;

            case JINGLE_GAME_OVER:
                playClip = audioRef.jingleGameOver;
                break;

            case JINGLE_1UP:
                playClip = audioRef.jingle1up;
                break;
		}

        PauseMusic();
        audioRef.audioChannel[CHANNEL_JINGLE].clip = playClip;
        audioRef.audioChannel[CHANNEL_JINGLE].PlayOneShot(playClip);
        isJinglePlaying = true;
    }

    public static void StopJingle()
	{
        audioRef.audioChannel[CHANNEL_JINGLE].Stop();
        // Clearing the flag keeps Update's jingle check from calling ResumeMusic again.
        isJinglePlaying = false;
        ResumeMusic();
	}

	public static void PauseJingle()
	{
        // Leaves isJinglePlaying unchanged; Update skips its jingle check while the stage is
        // paused.
        audioRef.audioChannel[CHANNEL_JINGLE].Pause();
	}

	public static void ResumeJingle()
	{
        audioRef.audioChannel[CHANNEL_JINGLE].UnPause();
	}

    /// <summary>
    /// Shared with amplitudeTimer by all three loudness methods, so calling more than one of them
    /// in a frame advances the same timer.
    /// </summary>
    private static float amplitudeUpdateStep = 0.1f; // update the value only X seconds
    /// <summary>
    /// Number of samples read per measurement, starting at the current playback position.
    /// </summary>
    private static int sampleDataLength = 1024;

    private static float amplitudeTimer = 0;

    /// <summary>
    /// Written only by CheckVoiceLoudness; it keeps its last value between measurements.
    /// </summary>
    public static float voiceAmplitude;

    private static float[] clipSampleData;

    public static void CheckVoiceLoudness(AudioSource source)
    {
        if (source == null) return;

        // if not playing, set amplitude to 0
        if (!source.isPlaying)
        {
            voiceAmplitude = 0;
            return;
        }

        // Time builds up across calls, so a measurement is taken at most once per
        // amplitudeUpdateStep seconds.
        amplitudeTimer += Time.deltaTime;

        if (amplitudeTimer >= amplitudeUpdateStep && source.clip != null)
        {
            amplitudeTimer = 0;
            source.clip.GetData(clipSampleData, source.timeSamples); // read samples from the current playback position

            voiceAmplitude = 0;

            // Mean of absolute sample values: 1024 samples each of magnitude 0.25 sum to 256, and
            // 256 / 1024 = 0.25.
            foreach (float point in clipSampleData)
            {
                voiceAmplitude += Mathf.Abs(point); //just add the data points together to get an amplitude value;
            }

            // calc average amplitude (total / sample count)
            voiceAmplitude = voiceAmplitude / sampleDataLength;

            if (!source.isPlaying)
            {
                voiceAmplitude = 0;
            }
        }
    }

    public static float VoiceLoudness(AudioSource source)
    {
        if (source == null) return 0;

        // if not playing, return 0
        if (!source.isPlaying) {
            return 0;
        }

        // Unlike CheckVoiceLoudness, nothing is kept between calls: on calls where the timer has
        // not reached the step, the result is 0.
        float temp = 0f;

        amplitudeTimer += Time.deltaTime;

        if (amplitudeTimer >= amplitudeUpdateStep && source.clip != null)
        {
            amplitudeTimer = 0;
            source.clip.GetData(clipSampleData, source.timeSamples); // read samples from the current playback position

            foreach (float point in clipSampleData)
            {
                temp += Mathf.Abs(point); //just add the data points together to get an amplitude value;
            }

            // calc average amplitude (total / sample count)
            temp /= sampleDataLength;

            if (!source.isPlaying)
            {
                temp = 0;
            }
        }

        return temp;
    }

    public static float MusicLoudness()
    {
        // Same measurement as VoiceLoudness, applied to the main music channel.
        AudioSource source = audioRef.audioChannel[CHANNEL_MUSIC];
        if (source == null) return 0;

        // if not playing, return 0
        if (!source.isPlaying)
        {
            return 0;
        }

        float temp = 0f;

        amplitudeTimer += Time.deltaTime;

        if (amplitudeTimer >= amplitudeUpdateStep && source.clip != null)
        {
            amplitudeTimer = 0;
            source.clip.GetData(clipSampleData, source.timeSamples); // read samples from the current playback position

            foreach (float point in clipSampleData)
            {
                temp += Mathf.Abs(point); //just add the data points together to get an amplitude value;
            }

            // calc average amplitude (total / sample count)
            temp /= sampleDataLength;

            if (!source.isPlaying)
            {
                temp = 0;
            }
        }

        return temp;
    }

    public static AudioClip GetCurrentStaticSfx()
    {
        return audioRef.audioChannel[CHANNEL_SFX_STATIC].clip;
    }

    public static AudioClip GetCurrentMusic()
    {
        return audioRef.audioChannel[CHANNEL_MUSIC].clip;
    }

    public static float GetCurrentMusicTime()
    {
        // Can be passed back to RestoreStageMusic or PlayMusic to start a track at the same point.
        return audioRef.audioChannel[CHANNEL_MUSIC].time;
    }


    void Update()
    {
        // adjust volume
        audioRef.audioChannel[CHANNEL_MUSIC].volume = FPSaveManager.volumeMusic * (1 - musicFadeLevel) * (1 - musicQuietLevel);
        // Both music channels combine three factors: for example, volumeMusic 0.8, fade 0.5 and
        // quiet 0.5 give 0.8 × 0.5 × 0.5 = 0.2.
        audioRef.audioChannel[CHANNEL_MUSIC_LAYER].volume = FPSaveManager.volumeMusic * (1 - musicLayerFadeLevel) * (1 - musicQuietLevel);
        // Jingles ignore the fade and quiet levels and use the plain music setting.
        audioRef.audioChannel[CHANNEL_JINGLE].volume = FPSaveManager.volumeMusic;
        audioRef.audioChannel[CHANNEL_MENU].volume = FPSaveManager.volumeSfx;
        audioRef.audioChannel[CHANNEL_SFX].volume = FPSaveManager.volumeSfx;
        audioRef.audioChannel[CHANNEL_SFX_STATIC].volume = FPSaveManager.volumeSfx;
        audioRef.audioChannel[CHANNEL_SFX_COLLECTIBLE].volume = FPSaveManager.volumeSfx;
        audioRef.audioChannel[CHANNEL_SFX_HIT].volume = FPSaveManager.volumeSfx;

        // fade music
        if (musicFading && musicFadeLevel < 1.0f)
        {
            // The fade climbs toward 1; on reaching it, StopMusic halts playback and drops the
            // level back to 0.
            musicFadeLevel = Mathf.Min(musicFadeLevel + (fadeSpeed * FPStage.frame), 1.0f);

            if (musicFadeLevel >= 1.0f)
            {
                StopMusic();
            }
        }

        // restore music level
        else if (musicFadeLevel > 0)
        {
            // When not fading, any leftover fade level eases back by 0.01 times FPStage.frame,
            // whatever fadeSpeed is.
            musicFadeLevel = Mathf.Max(musicFadeLevel - (0.01f * FPStage.frame), 0f);
        }

        // set music quiet level
        if (quietTimer > 0)
        {
            // Ducking rises by 0.025 times FPStage.frame up to a cap of 0.5, half volume; at a
            // frame value of 1 it reaches the cap in 20 updates and recovers in 50.
            musicQuietLevel = Mathf.Min(musicQuietLevel + (0.025f * FPStage.frame), 0.5f); // 0.5
            quietTimer -= FPStage.deltaTime;
        }
        // restore music level
        else if (musicQuietLevel > 0)
        {
            musicQuietLevel = Mathf.Max(musicQuietLevel - (0.01f * FPStage.frame), 0f);
        }

        // Checked only outside the pause state; once the jingle channel stops playing, the flag
        // clears and music resumes.
        if (FPStage.state != FPStageState.STATE_PAUSED)
        {
            // jingle sound checks
            if (isJinglePlaying)
            {
                if (!audioRef.audioChannel[CHANNEL_JINGLE].isPlaying)
                {
                    isJinglePlaying = false;
                    currentJingle = 0;
                    ResumeMusic();
                }
            }
        }

        // Example: loopStart 10, loopEnd 70 and time 70.02 give 10.02; subtracting the span rather
        // than jumping to loopStart keeps the overshoot, and the layer is snapped to the same
        // time.
        if (loopEnd > 0 && loopEnd > loopStart && audioRef.audioChannel[CHANNEL_MUSIC].time >= loopEnd)
        {
            audioRef.audioChannel[CHANNEL_MUSIC].time -= (loopEnd - loopStart);

            if (bgmLayer != null)
            {
                audioRef.audioChannel[CHANNEL_MUSIC_LAYER].time = audioRef.audioChannel[CHANNEL_MUSIC].time;
            }
        }
    }
}
