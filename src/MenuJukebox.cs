/*
 * Runs a jukebox menu. A 3-row by 10-column window of track icons scrolls sideways over the save's
 * music list and marks tracks as locked, unlocked or playing. Confirming an unlocked track plays
 * its clip; confirming the playing track or a locked one fades the music. Start remembers the
 * current song, fades it and asks the stage to disable pausing. Moving down past the last row
 * hands control to State_Options for the Done option. Done restores the remembered song and enters
 * State_Exit, which slides the menu away, lifts the pausing request and destroys the object.
 */
using UnityEngine;

public class MenuJukebox : MonoBehaviour
{
    public FPObjectState state;

    [Header("Prefabs")]
    public Transform trackList;
    public FPHudDigit pfTrackIcon;
    public GameObject itemCursor;
    public MenuCursor cursor;
    public MenuText currentTrack;
    public MenuText selectedTrack;
    public GameObject[] soundwave;
    public MenuOption optionDone;
    public GameObject scrollbar;
    public AudioClip sfxItemScroll;

    [Header("Soundtrack")]
    public AudioClip[] music;
    /// <summary>
    /// Maps a slot position plus one to a track number. That number indexes
    /// FPSaveManager.musicTracks and is passed to the name lookup and to music.
    /// </summary>
    public int[] soundtrackOrder;

    [Header("Debug")]
    public bool debugMode;
    public bool debugUnlockAll;
    public FPMusicTrack[] debugMusicTracks;

    FPHudDigit[] trackIcon;
    const int TRACK_ROWS = 3;
    const int TRACK_COLUMNS = 10;
    int currentRow;
    int currentColumn;
    int columnOffset;
    /// <summary>
    /// Holds the track number now playing; 0 means nothing is playing.
    /// </summary>
    int trackPlaying;

    float scrollTimer;
    float spinTimer;
    int spinFrame = 1;
    float soundwaveTimer;
    int currentSoundwave;

    float genericTimer;
    AudioClip previousSong;

    void Start()
    {
        debugMode = false;

        if (debugMode)
        {
            if (debugUnlockAll)
            {
                for (int i = 0; i < FPSaveManager.musicTracks.Length; i++)
                    FPSaveManager.musicTracks[i] = true;
            }
            else
            {
                for (int i = 0; i < debugMusicTracks.Length; i++)
                    FPSaveManager.musicTracks[(int)debugMusicTracks[i]] = true;
            }
        }

        // Icons are stored column by column, index = column*3 + row; column 2, row 1 is icon 7,
        // labelled 8.
        trackIcon = new FPHudDigit[TRACK_ROWS * TRACK_COLUMNS];
        for (int i = 0; i < TRACK_COLUMNS; i++)
        {
            for (int j = 0; j < TRACK_ROWS; j++)
            {
                trackIcon[(i * TRACK_ROWS) + j] = Instantiate(pfTrackIcon);
                trackIcon[(i * TRACK_ROWS) + j].transform.parent = trackList;
                // Icons sit 48 units apart, with rows running downward.
                trackIcon[(i * TRACK_ROWS) + j].transform.localPosition = new Vector3(i * 48, j * -48, 0);
                trackIcon[(i * TRACK_ROWS) + j].GetComponentInChildren<TextMesh>().text = (((i * TRACK_ROWS) + j) + 1).ToString();
                if (((i * TRACK_ROWS) + j) >= FPSaveManager.musicTracks.Length)
                {
                    trackIcon[(i * TRACK_ROWS) + j].SetDigitValue(0);
                }
                else if (!FPSaveManager.musicTracks[((i * TRACK_ROWS) + j) + 1])
                {
                    trackIcon[(i * TRACK_ROWS) + j].SetDigitValue(0);
                }
            }
        }

        // The arrow cursor appears only on the Done option; the grid uses itemCursor instead.
        cursor.gameObject.SetActive(false);

        previousSong = FPAudio.GetCurrentMusic();
        FPAudio.FadeMusic();

        // Pausing stays disabled until State_Exit lifts this request.
        FPStage.currentStage.SetRequestDisablePausing(this);

        state = State_Main;
    }

    // Update is called once per frame
    void Update()
    {
        if (FPStage.state != FPStageState.STATE_PAUSED && state != State_Exit)
        {
            FPStage.UpdateMenuInput(false);
        }
        if (FPStage.objectsRegistered && state != null) state.Invoke();
    }

    void UpdateMenuPosition()
    {
        float div = 5;

        div *= FPStage.frameScale;

        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y * (div - 1) / div, transform.localPosition.z);

        itemCursor.transform.localPosition = new Vector3(currentColumn * 48, currentRow * -48, 0);

        Vector3 end = new Vector3(TRACK_COLUMNS * 48 - 48, 0, 0);
        // The scrollbar position is the absolute column over the last column index. With 60
        // entries there are 20 columns, so absolute column 19 puts the bar at 10*48-48 = 432.
        scrollbar.transform.localPosition = Vector3.Lerp(Vector3.zero, end, (currentColumn + columnOffset) / (float)((FPSaveManager.musicTracks.Length / TRACK_ROWS) - 1));

        for (int i = 0; i < trackIcon.Length; i++)
        {
            // Each slot shows the track columnOffset columns further on; with offset 2, slot 0
            // shows slot 6, labelled 7.
            int settrack = i + (columnOffset * TRACK_ROWS);
            trackIcon[i].GetComponentInChildren<TextMesh>().text = (settrack + 1).ToString();

            // The grid reads soundtrackOrder from index 1, so slots at or beyond the list length
            // minus one are hidden.
            if (settrack >= FPSaveManager.musicTracks.Length - 1)
            {
                trackIcon[i].gameObject.SetActive(false);
            }
            else if (!FPSaveManager.musicTracks[soundtrackOrder[settrack + 1]])
            {
                trackIcon[i].gameObject.SetActive(true);
                // Digit 0 marks a locked track and digit 1 an unlocked one; the playing track
                // cycles digits 1 to 11.
                trackIcon[i].SetDigitValue(0);
            }
            else if (trackPlaying != soundtrackOrder[settrack + 1])
            {
                trackIcon[i].gameObject.SetActive(true);
                if (FPSaveManager.musicTracks[soundtrackOrder[settrack + 1]])
                {
                    trackIcon[i].SetDigitValue(1);
                }
            }
            else
            {
                // The spin advances one frame every 5 frame units and wraps from 11 back to 1.
                spinTimer += FPStage.frame;
                if (spinTimer >= 5)
                {
                    spinTimer -= 5;
                    spinFrame++;
                    if (spinFrame > 11)
                        spinFrame = 1;
                }
                trackIcon[i].gameObject.SetActive(true);
                trackIcon[i].SetDigitValue(spinFrame);
            }
        }

        // soundwave
        soundwaveTimer += FPStage.frame;
        // Once per frame unit, while a track plays, the next bar in turn jumps to a random height
        // from 1 to 40. The bar never drops below its current height by this step.
        if (soundwaveTimer >= 1)
        {
            soundwaveTimer = 0;
            if (trackPlaying > 0)
            {
                soundwave[currentSoundwave].transform.localScale = new Vector3(1, Mathf.Max(soundwave[currentSoundwave].transform.localScale.y, Mathf.Min(1 + Random.Range(0f, 40f), 40)), 1);
            }
            currentSoundwave++;
            if (currentSoundwave >= soundwave.Length)
                currentSoundwave = 0;


        }
        // delete soundwave
        for (int i = 0; i < soundwave.Length; i++)
        {
            // Every bar shrinks by 1 per frame unit down to a floor of 1, so the bars fall back
            // between jumps.
            soundwave[i].transform.localScale = new Vector3(1, Mathf.Max(1, soundwave[i].transform.localScale.y - (1 * FPStage.frame)), 1);
        }
    }

    void State_Main()
    {
        UpdateMenuPosition();

        // Allow horizontal scrolling to reach the next column of songs
        if ((!FPStage.menuInput.rightHold && !FPStage.menuInput.leftHold) || (FPStage.menuInput.rightHold && FPStage.menuInput.leftHold))
        {
            // Holding neither direction, or both, resets the acceleration.
            scrollTimer = 0;
        }
        else
        {
            // Holding one direction builds scrollTimer by 0.025 per time unit, capped at 2. The
            // timer is then added to that direction's autoTimer entry while that entry is
            // non-zero, so held scrolling speeds up over time.
            scrollTimer = Mathf.Min(scrollTimer += (0.025f * FPStage.deltaTime), 2);

            if (FPStage.menuInput.leftHold && FPStage.menuInput.autoTimer[0] != 0)
            {
                FPStage.menuInput.autoTimer[0] += scrollTimer;
            }

            if (FPStage.menuInput.rightHold && FPStage.menuInput.autoTimer[1] != 0)
            {
                FPStage.menuInput.autoTimer[1] += scrollTimer;
            }
        }

        if (FPStage.menuInput.right)
        {
            // The cursor first moves within the 10 visible columns. At column 9, the window
            // scrolls one column while 30 plus three per offset column is still below the list
            // length; otherwise both the cursor and the offset wrap to the start.
            if (currentColumn < 9)
            {
                currentColumn++;
                FPAudio.PlayMenuSfx(sfxItemScroll);
            }
            else if (((30 + (columnOffset * TRACK_ROWS)) < FPSaveManager.musicTracks.Length))
            {
                columnOffset++;
                FPAudio.PlayMenuSfx(sfxItemScroll);
            }
            else
            {
                currentColumn = 0;
                columnOffset = 0;
                FPAudio.PlayMenuSfx(sfxItemScroll);
            }
        }
        else if (FPStage.menuInput.left)
        {
            if (currentColumn > 0)
            {
                currentColumn--;
                FPAudio.PlayMenuSfx(sfxItemScroll);
            }
            else if (columnOffset > 0)
            {
                columnOffset--;
                FPAudio.PlayMenuSfx(sfxItemScroll);
            }
            else
            {
                // Wrapping left goes to the last column and raises the offset as far as the
                // right-scroll rule allows; with 40 entries the offset becomes 4, since 30+3*4 =
                // 42 is the first value not below 40.
                currentColumn = 9;
                while ((30 + (columnOffset * TRACK_ROWS)) < FPSaveManager.musicTracks.Length)
                {
                    columnOffset++;
                }
                FPAudio.PlayMenuSfx(sfxItemScroll);
            }
        }

        // Allow vertical scrolling to reach the Done option
        else if (FPStage.menuInput.down)
        {
            if (currentRow < 2)
            {
                currentRow++;
                FPAudio.PlayMenuSfx(sfxItemScroll);
            }
            else if (currentRow == 2)
            {
                // Leaving the bottom row swaps the grid cursor for the arrow cursor on Done.
                itemCursor.gameObject.SetActive(false);
                cursor.gameObject.SetActive(true);
                optionDone.selected = true;

                state = State_Options;
                FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
            }
        }
        else if (FPStage.menuInput.up)
        {
            if (currentRow > 0)
            {
                currentRow--;
                FPAudio.PlayMenuSfx(sfxItemScroll);
            }
        }

        // Display the song your cursor is hovering over
        int trackDisplayed = ((currentColumn + columnOffset) * TRACK_ROWS) + currentRow;
        // trackDisplayed is the absolute slot under the cursor, counting three per column
        // including columns scrolled out of view.
        if (trackDisplayed < FPSaveManager.musicTracks.Length - 1)
        {
            if (FPSaveManager.musicTracks[soundtrackOrder[trackDisplayed + 1]])
            {
                selectedTrack.textMesh.text = FPSaveManager.GetMusicTrackName(soundtrackOrder[trackDisplayed + 1]);
            }
            else
            {
                // Locked tracks show selectedTrack's first paragraph instead of a name.
                selectedTrack.textMesh.text = selectedTrack.paragraph[0];
            }
        }
        else
        {
            selectedTrack.textMesh.text = string.Empty;
        }

        // Set a new track to PLAYING
        if (FPStage.menuInput.confirm)
        {
            // If the clip at that position is null, confirm does nothing.
            if ((trackDisplayed < FPSaveManager.musicTracks.Length - 1) && music[trackDisplayed + 1] != null)
            {
                // Play song and update jukebox screen if unlocked and not currently playing
                if (trackPlaying != soundtrackOrder[trackDisplayed + 1] && FPSaveManager.musicTracks[soundtrackOrder[trackDisplayed + 1]])
                {
                    trackPlaying = soundtrackOrder[trackDisplayed + 1];
                    FPAudio.PlayMusic(music[soundtrackOrder[trackDisplayed + 1]], 0);
                    currentTrack.textMesh.text = FPSaveManager.GetMusicTrackName(soundtrackOrder[trackDisplayed + 1]);
                }
                // If the song is already playing, stop it
                else
                {
                    // This branch runs for the playing track and also for a locked one, so
                    // confirming either stops playback and clears the label.
                    trackPlaying = 0;
                    FPAudio.FadeMusic();
                    currentTrack.textMesh.text = string.Empty;
                }
            }
        }
    }

    void State_Options()
    {
        UpdateMenuPosition();

        // UP STUFF
        if (FPStage.menuInput.up)
        {
            itemCursor.gameObject.SetActive(true);
            cursor.gameObject.SetActive(false);
            optionDone.selected = false;

            state = State_Main;
            FPAudio.PlayMenuSfx(sfxItemScroll);
        }
        // confirming option "Done" restores the previous music and allows gameplay to resume
        else if (FPStage.menuInput.confirm)
        {
            FPAudio.PlayMusic(previousSong, 0);

            state = State_Exit;
            FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
        }
    }

    void State_Exit()
    {
        float div = 5;

        div *= FPStage.frameScale;

        // At frame scale 1, y eases a fifth of the way toward -360 each frame, sliding the menu
        // off while the timer counts to 30.
        transform.localPosition = new Vector3(transform.localPosition.x, (transform.localPosition.y * (div - 1) - 360) / div, transform.localPosition.z);

        genericTimer += FPStage.deltaTime;
        if (genericTimer > 30)
        {
            // The pausing request made in Start is lifted just before destruction.
            FPStage.currentStage.ResetRequestDisablePausing(this);
            Destroy(gameObject);
        }
    }
}
