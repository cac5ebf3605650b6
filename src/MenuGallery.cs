/*
 * Badge gallery browser in which a fixed grid of renderers shows seven columns by three rows of
 * the longer badgeOrder list, scrolled by a row offset. State_Badges moves a column and row cursor
 * inside that window and shifts the offset at its top or bottom edge, then calls UpdateBadges to
 * redraw from FPSaveManager.badges. Confirm or cancel closes the gallery by destroying its object.
 * Update reads shared menu input unless the stage is paused, runs the state and eases the panel's
 * local y toward 0.
 */
using UnityEngine;

public class MenuGallery : MonoBehaviour {

    public FPObjectState state;

    [Header("Badges Menu")]
    public GameObject  badgeCursor;
    /// <summary>
    /// Maps each grid position, counted row by row across all rows, to a badge id that indexes
    /// FPSaveManager.badges and badgeSprites.
    /// </summary>
    public int[]       badgeOrder;
    public SpriteRenderer[] badges;
    public Sprite[]    badgeBlankSprites;
    public Sprite[]    badgeSprites;
    public GameObject  badgeScrollbar;
    public MenuText    badgeName;
    public MenuText    badgeDescription;
    private Vector3    badgeScrollbarStart;
    private int        currentBadgeColumn;
    private int        currentBadgeRow;
    private int        currentBadgeRowOffset;

    /// <summary>
    /// Per-badge values stored in FPSaveManager.badges; this class compares only against
    /// BADGE_HIDDEN, and any other value shows the real sprite and name.
    /// </summary>
    private const byte BADGE_HIDDEN    = 0;
    private const byte BADGE_SHOWN     = 1;
    private const byte BADGE_COLLECTED = 2;

    private const int  BADGE_COLUMNS   = 7;
    private const int  BADGE_ROWS      = 3;

    [Header("Debug")]
    public bool        debugMode;
    public byte[]      debugBadges = new byte[60];

    private int        buttonCount;

    private SpriteRenderer textboxRenderer;
    private float      genericTimer;

    private int        menuSelection;
    private float      scrollTimer;

    [Header("Menus")]
    private GameObject targetMenu;

    void Start () {
        debugMode = false;
        if(debugMode) {
            FPSaveManager.badges = debugBadges;
        }

        badgeScrollbarStart = badgeScrollbar.transform.localPosition;

        UpdateBadges();
        state = new FPObjectState(State_Badges);
    }

    void Update () {
        if(FPStage.state != FPStageState.STATE_PAUSED) FPStage.UpdateMenuInput(false);
        if(FPStage.objectsRegistered && state != null) state();

        float ease            = 5 * FPStage.frameScale;
        float currentPosition = transform.localPosition.y * (ease - 1) / ease;
        transform.localPosition = new Vector3(0, currentPosition, 0);
    }

    void EnhanceScrolling() {
        // Resets the acceleration when neither or both of up and down are held.
        if(!FPStage.menuInput.downHold && !FPStage.menuInput.upHold || (FPStage.menuInput.downHold && FPStage.menuInput.upHold)) {
            scrollTimer = 0;
            return;
        }

        // scrollTimer grows by 0.025 per unit of deltaTime, capped at 4, and is added to the up or
        // down auto-repeat timer entry while that entry is non-zero, so a longer hold pushes it
        // further each frame.
        scrollTimer = Mathf.Min(scrollTimer += 0.025f * FPStage.deltaTime, 4);

        if(FPStage.menuInput.upHold && FPStage.menuInput.autoTimer[2] != 0) {
            FPStage.menuInput.autoTimer[2] += scrollTimer;
        }

        if(FPStage.menuInput.downHold && FPStage.menuInput.autoTimer[3] != 0) {
            FPStage.menuInput.autoTimer[3] += scrollTimer;
        }
    }

    void State_Badges() {

        // Exit the gallery
        if(FPStage.menuInput.confirm || FPStage.menuInput.cancel) {
            FPAudio.PlaySfx(FPAudio.SFX_SELECT);
            Destroy(this.gameObject);
        }

        // Badges navigation
        else {
            // Horizontal
            if(FPStage.menuInput.right) {
                if(currentBadgeColumn < BADGE_COLUMNS - 1) {
                    currentBadgeColumn++;
                    FPAudio.PlaySfx(FPAudio.SFX_SLIDER);
                }
                else {
                    // At the last column, right wraps to column 0 of the next row by setting
                    // menuInput.down, which the vertical block below handles in the same frame.
                    // With 60 badges there are ceil(60 / 7) = 9 rows, so this stops on absolute
                    // row 8.
                    if(currentBadgeRow + currentBadgeRowOffset < Mathf.Ceil((float) badgeOrder.Length/(float) BADGE_COLUMNS) - 1) {
                        currentBadgeColumn = 0;
                        FPStage.menuInput.down = true;
                    }
                }
            }
            else if(FPStage.menuInput.left) {
                if(currentBadgeColumn > 0) {
                    currentBadgeColumn--;
                    FPAudio.PlaySfx(FPAudio.SFX_SLIDER);
                }
                else {
                    // Mirror case: from column 0, left goes to the last column of the previous row
                    // through menuInput.up.
                    if(currentBadgeRow + currentBadgeRowOffset > 0) {
                        currentBadgeColumn = BADGE_COLUMNS - 1;
                        FPStage.menuInput.up = true;
                    }
                }
            }

            // Vertical
            if(FPStage.menuInput.down) {
                if(currentBadgeRow < BADGE_ROWS - 1) {
                    currentBadgeRow++;
                    FPAudio.PlaySfx(FPAudio.SFX_SLIDER);
                }
                else {
                    // The offset stops once the last row reaches the bottom of the window: 9 rows
                    // minus 3 visible gives a maximum offset of 6.
                    if(currentBadgeRowOffset < Mathf.Ceil((float) badgeOrder.Length/(float) BADGE_COLUMNS) - BADGE_ROWS) {
                        currentBadgeRowOffset++;
                        FPAudio.PlaySfx(FPAudio.SFX_SLIDER);
                    }
                }
            }
            else if(FPStage.menuInput.up) {
                if(currentBadgeRow > 0) {
                    currentBadgeRow--;
                    FPAudio.PlaySfx(FPAudio.SFX_SLIDER);
                }
                else {
                    if(currentBadgeRowOffset > 0) {
                        currentBadgeRowOffset--;
                        FPAudio.PlaySfx(FPAudio.SFX_SLIDER);
                    }
                }
            }

            // The cursor indexes the visible renderers, so it uses the window row without the
            // offset.
            badgeCursor.transform.position = badges[currentBadgeColumn + currentBadgeRow * BADGE_COLUMNS].transform.position;
            UpdateBadges();
        }
    }

    /// <summary>
    /// Redraws every visible slot, prints the selected badge's texts and moves the scrollbar down
    /// up to 112 units in proportion to the absolute row. With 9 rows, row 4 gives 4 / 8 * 112 =
    /// 56.
    /// </summary>
    private void UpdateBadges() {

        // Update badge sprites
        for(int i = 0; i < badges.Length; i++) {
            // Visible slot i shows grid position i + offset * 7. Slots past badgeOrder, or whose
            // id has no sprite, get no sprite, and hidden badges show their category's blank
            // sprite.
            int index = i + currentBadgeRowOffset * BADGE_COLUMNS;
            if(index >= badgeOrder.Length)
                badges[i].sprite = null;
            else if(badgeOrder[index] >= badgeSprites.Length)
                badges[i].sprite = null;
            else
                badges[i].sprite = FPSaveManager.badges[badgeOrder[index]] == BADGE_HIDDEN ? badgeBlankSprites[FPSaveManager.GetBadgeCategory(badgeOrder[index])] : badgeSprites[badgeOrder[index]];
        }

        // Get current badge index
        int currentBadgeIndex = currentBadgeColumn + (currentBadgeRow + currentBadgeRowOffset) * BADGE_COLUMNS;
        // Turns the cursor's absolute grid position into a badge id, or into -1 past the end of
        // the list, which clears both texts below.
        if(currentBadgeIndex < badgeOrder.Length)
            currentBadgeIndex = badgeOrder[currentBadgeIndex];
        else
            currentBadgeIndex = -1;

        // Print badge information
        if(currentBadgeIndex > -1 && currentBadgeIndex < badgeSprites.Length) {

            // Badge name
            if(FPSaveManager.badges[currentBadgeIndex] != BADGE_HIDDEN) {
                badgeName.GetComponent<TextMesh>().text = FPSaveManager.GetBadgeName(currentBadgeIndex);
            }
            else {
                badgeName.GetComponent<TextMesh>().text = "? ? ?";
            }

            // Badge description
            if(FPSaveManager.GetBadgeVisibility(currentBadgeIndex) > 0 || FPSaveManager.badges[currentBadgeIndex] != BADGE_HIDDEN) {
                // Shown for a hidden badge too when its visibility value is above zero, while the
                // name stays masked.
                badgeDescription.GetComponent<TextMesh>().text = FPStage.WrapText(FPSaveManager.GetBadgeDescription(currentBadgeIndex), 40);
            }
            else {
                badgeDescription.GetComponent<TextMesh>().text = "? ? ? ?";
            }
        }
        else {
            badgeName.GetComponent<TextMesh>().text        = string.Empty;
            badgeDescription.GetComponent<TextMesh>().text = string.Empty;
        }

        // Update scrollbar
        badgeScrollbar.transform.localPosition = badgeScrollbarStart - new Vector3(0, (currentBadgeRow + currentBadgeRowOffset) / (Mathf.Ceil((float) badgeOrder.Length/(float) BADGE_COLUMNS) - 1) * 112, 0);
    }
}
