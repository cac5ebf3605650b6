/*
 * Builds and runs a menu of item sets. Start gives each inventory set one slot and power-up icon
 * per item slot in the save, draws each set's potion bottle and opens on the saved active set. In
 * State_Default, choosing one of the first three sets stores it as active and spawns a
 * MenuItemSelect. State_WaitForMenu then slides this menu upward until that child is gone or
 * exiting, and redraws slots and potions from the save. Other confirms, or cancel on option 4,
 * lead to State_Exit, which slides the menu down and destroys it after 30 time units.
 */
using UnityEngine;
using Rewired;

public class MenuItemSet : MonoBehaviour
{
    public FPObjectState state;

    [Header("Prefabs")]
    public MenuCursor cursor;
    public MenuOption[] menuOptions;
    public FPHudDigit pfPowerupIcon;
    public GameObject pfItemSlot;

    [Header("Potions")]
    public MenuInventorySet[] inventorySet;
    public Sprite[] spriteBottom;
    public Sprite[] spriteMiddle;
    public Sprite[] spriteTop;
    public Sprite[] spriteBottle;
    public SpriteRenderer[] bottle;

    int buttonCount;
    SpriteRenderer textboxRenderer;

    float genericTimer;
    int menuSelection;

    [Header("Menus")]
    public MenuItemSelect menuItemSelect;
    public MenuWorldMapConfirm sourceMenu;
    /// <summary>
    /// This is the child menu spawned for editing a set; State_WaitForMenu polls it to know when to
    /// resume.
    /// </summary>
    MenuItemSelect targetMenu;

    [Header("Item Info")]
    public Vector2 itemSlotSpacing = new Vector2(48, 0);

    void Start()
    {
        int itemSlots = FPSaveManager.GetItemSlots();

        for (int i = 0; i < menuOptions.Length; i++)
        {
            // Each option moves left by half the width the slots will add; 3 slots at 48 spacing
            // move it 72 left.
            menuOptions[i].start.x -= (itemSlotSpacing.x * 0.5f) * itemSlots;
        }

        for (int i = 0; i < inventorySet.Length; i++)
        {
            inventorySet[i].itemIcons = new FPHudDigit[itemSlots];
            inventorySet[i].itemSlots = new GameObject[itemSlots];

            // Slots are laid out from the bottle's current position, and the bottle steps one
            // spacing per slot, so each new slot lands after the previous one.
            for (int j = 0; j < inventorySet[i].itemSlots.Length; j++)
            {
                //could do this differently but this works fine
                inventorySet[i].itemSlots[j] = Instantiate(pfItemSlot);
                inventorySet[i].itemSlots[j].GetComponent<SpriteRenderer>().sortingOrder = 9;
                // Inventory set i is parented to menuOptions[i] and reads
                // FPSaveManager.itemSets[i], so these arrays are matched by index.
                inventorySet[i].itemSlots[j].transform.parent = menuOptions[i].transform;
                inventorySet[i].itemSlots[j].transform.localPosition = inventorySet[i].bottle.transform.localPosition;

                inventorySet[i].itemIcons[j] = Instantiate(pfPowerupIcon);
                inventorySet[i].itemIcons[j].GetComponent<SpriteRenderer>().sortingOrder = 9;
                // The icon's digit value is the power-up's numeric value.
                inventorySet[i].itemIcons[j].SetDigitValue((int)FPSaveManager.itemSets[i].powerups[j]);
                inventorySet[i].itemIcons[j].transform.parent = inventorySet[i].itemSlots[j].transform;
                inventorySet[i].itemIcons[j].transform.localPosition = new Vector3(0, 0, -1);


                inventorySet[i].bottle.transform.localPosition += new Vector3(itemSlotSpacing.x, itemSlotSpacing.y, 0);
            }

            // A further three quarters of a spacing separates the bottle from the last slot; with
            // 3 slots at 48, the bottle ends 3*48+36 = 180 from where it began.
            inventorySet[i].bottle.transform.localPosition += new Vector3(itemSlotSpacing.x * 0.75f, itemSlotSpacing.y * 0.75f, 0);
        }

        //start drawing potions
        DrawPotion();

        //write button count
        buttonCount = menuOptions.Length;
        // The cursor starts on the save's active item set.
        menuSelection = FPSaveManager.activeItemSet;

        state = State_Default;
    }

    /// <summary>
    /// Refreshes every icon from the save's power-ups. Slot counts are fixed in Start, and only the
    /// icon values change here.
    /// </summary>
    void UpdateItemSlots()
    {
        for (int i = 0; i < inventorySet.Length; i++)
        {
            for (int j = 0; j < inventorySet[i].itemSlots.Length; j++)
            {
                inventorySet[i].itemIcons[j].SetDigitValue((int)FPSaveManager.itemSets[i].powerups[j]);
            }
        }
    }

    // I DESPISE HAVING TO USE DUPLICATE FUNCTIONS BUT IT WORKS!?!!?
    void DrawPotion()
    {
        // Hands each set's bottle drawing to FPSaveManager.DrawPotion, passing that set's
        // power-ups, active potions and potion slot, the i-th bottle renderer and the shared
        // sprite arrays.
        for (int i = 0; i < inventorySet.Length; i++)
        {
            FPSaveManager.DrawPotion(FPSaveManager.itemSets[i].powerups, FPSaveManager.itemSets[i].activePotions, inventorySet[i].potionSlot, bottle[i], spriteBottle, spriteBottom, spriteMiddle, spriteTop);
        }
    }

    void Update()
    {
        //don't update input if other menus are currently open
        if (FPStage.state != FPStageState.STATE_PAUSED && state != State_WaitForMenu && state != State_Exit)
        {
            FPStage.UpdateMenuInput(false);
        }

        if (FPStage.objectsRegistered && state != null) state.Invoke();
    }

    void UpdateMenuPosition()
    {
        float div = 5;

        div *= FPStage.frameScale;

        // Only the selected option is flagged; every other option is cleared each frame.
        for (int i = 0; i < buttonCount; i++)
        {
            if (i == menuSelection)
            {
                // 32px left of selected option
                cursor.transform.position = new Vector3(menuOptions[i].transform.position.x - 32, menuOptions[i].transform.position.y, menuOptions[i].transform.position.z);
                menuOptions[i].selected = true;
            }
            else
            {
                menuOptions[i].selected = false;
            }
        }

        // At frame scale 1, y eases a fifth of the way toward 0 each frame, so y 100 becomes 80.
        // This brings the menu back after State_WaitForMenu has pushed it up.
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y * (div - 1) / div, transform.localPosition.z);
    }

    void State_Default()
    {
        UpdateMenuPosition();

        // Select a specific itemset (first 3 options or custom itemset
        if (FPStage.menuInput.confirm && menuSelection <= 2)
        {
            FPSaveManager.activeItemSet = menuSelection;
            targetMenu = Instantiate(menuItemSelect);
            // The child receives this object as its source menu.
            targetMenu.sourceMenu = gameObject;
            state = State_WaitForMenu;
        }
        // confirming option "Items" or exiting the menu resumes gameplay
        else if (FPStage.menuInput.confirm || (menuSelection == 4 && FPStage.menuInput.cancel))
        {
            if (menuSelection == 3)
            {
                // Option 3 makes the fourth item set, index 3, active.
                FPSaveManager.activeItemSet = 3;
            }

            if (sourceMenu != null)
            {
                // Clears the opening menu's reference to this one before exiting.
                sourceMenu.targetMenu = null;
            }

            state = State_Exit;
            
            FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
        }
        
        // UP/DOWN inputs
        if (FPStage.menuInput.up)
        {
            menuSelection--;
            // Up and down wrap around; with 5 options, up from 0 lands on 4 and down from 4 lands
            // on 0.
            if (menuSelection < 0) menuSelection += buttonCount;

            FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
        }
        else if (FPStage.menuInput.down)
        {
            menuSelection++;
            if (menuSelection >= buttonCount) menuSelection -= buttonCount;
            FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
        }

        // cancel jumps to last option
        else if (FPStage.menuInput.cancel && menuSelection < (buttonCount - 1))
        {
            menuSelection = buttonCount - 1;
            genericTimer = 10;
            FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
        }
    }

    public void State_Exit()
    {
        float div = 5;

        div *= FPStage.frameScale;

        // At frame scale 1, y eases a fifth of the way toward -360 each frame, sliding the menu
        // off downward while the timer counts to 30.
        transform.localPosition = new Vector3(transform.localPosition.x, (transform.localPosition.y * (div - 1) - 360) / div, transform.localPosition.z);

        genericTimer += FPStage.deltaTime;
        if (genericTimer > 30)
        {
            Destroy(gameObject);
        }
    }

    void State_WaitForMenu()
    {
        float div = 5;

        div *= FPStage.frameScale;

        transform.localPosition = new Vector3(transform.localPosition.x, (transform.localPosition.y * (div - 1) + 360) / div, transform.localPosition.z);

        // The menu resumes as soon as the child enters its exit state, not only once it is
        // destroyed, so the refresh happens while the child is still sliding out.
        if (targetMenu == null || targetMenu.state == targetMenu.State_Exit)
        {
            UpdateItemSlots();
            DrawPotion();

            state = State_Default;
        }
    }
}
