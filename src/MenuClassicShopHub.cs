/*
 * Runs a vertical shop-hub menu whose last option closes it and whose other options each open a
 * shop or exchange submenu. Update polls menu input and calls the current state delegate.
 * State_Main handles navigation and, on confirm, creates a MenuShop filled from parentMenu or a
 * shopkeeper entry, then switches to State_WaitForMenu. That state slides the hub up out of view
 * and hands control back once the submenu has slid below the screen. menuOptions,
 * description.paragraph, shopTypes and shopkeepers are all indexed by the same selection.
 */
using Rewired;
using UnityEngine;

public class MenuClassicShopHub : MonoBehaviour
{
	public FPObjectState state;

	//Prefabs
	[Header("Prefabs")]
	public MenuCursor cursor;
	public MenuOption[] menuOptions;
	public MenuText description;

	//Shop settings
	[Header("Shop Settings")]
	public FPShopType[] shopTypes;
	public FPHubNPC[] shopkeepers;
	public bool carolParusa; //Carol can't buy parusa

	//Shopping menus
	[Header("Menus")]
	public MenuShop shopMenu;
	public MenuExchange exchangeMenu;
	public MenuParts partsMenu;

	/// <summary>
	/// parentMenu must be set by whoever creates the hub before a SHOP_CLASSIC or MUSIC option is
	/// confirmed, since those read their stock from it.
	/// </summary>
	[HideInInspector] public int menuSelection;
	[HideInInspector] public MenuClassic parentMenu;

	private int buttonCount;
	private float genericTimer;
	private GameObject targetMenu;

	void Start()
	{
		buttonCount = menuOptions.Length;

		//Carol can't buy Parusa
		if (carolParusa)
		{
			if (FPSaveManager.character == FPCharacterID.CAROL
				|| FPSaveManager.character == FPCharacterID.BIKECAROL)
			{
				// Option 0 is the one locked here; a locked option still takes the cursor, but
				// confirm does nothing on it.
				menuOptions[0].locked = true;
			}
		}

		state = State_Main;
	}

	public void ResetMenuPosition()
	{
		for (int i = 0; i < buttonCount; i++)
		{
			float x = menuOptions[i].start.x;
			float y = menuOptions[i].start.y;
			float z = menuOptions[i].transform.position.z;
			menuOptions[i].transform.position =
				new Vector3(x, y, z);
		}
	}

	void UpdateMenuPosition()
	{
		float ratio = 5.0f * FPStage.frameScale;
		for (int i = 0; i < buttonCount; i++)
		{
			//Cursor
			if (i == menuSelection)
			{
				// The cursor sits 32 units left of the selected option, at its height.
				cursor.transform.position = 
					new Vector3(menuOptions[i].transform.position.x - 32, 
					menuOptions[i].transform.position.y,
					menuOptions[i].transform.position.z);
				menuOptions[i].selected = true;
			}
			else
			{
				menuOptions[i].selected = false;
			}
		}

		// Eases y toward 0: each frame y is multiplied by (ratio-1)/ratio, so with frameScale 1 a
		// y of 100 becomes 80, then 64. This undoes the offset left by State_WaitForMenu.
		transform.localPosition = new Vector3(transform.localPosition.x,
			transform.localPosition.y * (ratio - 1.0f) / ratio,
			transform.localPosition.z);
	}

	void Update()
	{
		// Input is not polled while a submenu is open, which leaves FPStage.menuInput to the
		// submenu's own Update.
		if (FPStage.state != FPStageState.STATE_PAUSED 
			&& state != State_WaitForMenu)
		{
			FPStage.UpdateMenuInput(false);
		}

		if (FPStage.objectsRegistered && state != null)
		{
			state();
		}
	}

	void State_Main()
	{
		if (FPStage.menuInput.up)
		{
			menuSelection--;
			// With four options, pressing up on 0 gives -1, which wraps to 3.
			if (menuSelection < 0)
			{
				menuSelection += buttonCount;
			}
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		}
		else if (FPStage.menuInput.down)
		{
			menuSelection++;
			if (menuSelection >= buttonCount)
			{
				menuSelection -= buttonCount;
			}
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		}
		else if (FPStage.menuInput.cancel)
		{
			// Cancel only jumps to the last (CLOSE) option. The 10-frame genericTimer then blocks
			// both confirm and the close check below, so the same press cannot also close the hub;
			// a second cancel after the timer closes it.
			if(menuSelection < buttonCount - 1)
			{
				menuSelection = buttonCount - 1;
				genericTimer = 10;
				FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
			}
		}

		description.textMesh.text = FPStage.WrapText(description.paragraph[menuSelection], 40);

		if (genericTimer > 0)
		{
			genericTimer -= FPStage.frame;
		}
		else if (FPStage.menuInput.confirm
			//Not the CLOSE button
			&& menuSelection < buttonCount - 1
			&& !menuOptions[menuSelection].locked)
		{
			// shopTypes and shopkeepers are read at menuSelection, so they need an entry for every
			// option except CLOSE.
			switch(shopTypes[menuSelection])
			{
				case FPShopType.SHOP_CLASSIC:
					FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
					// These fields are filled before MenuShop.Start runs on a later frame, where
					// the shop sorts and displays them.
					MenuShop theShop = Instantiate(shopMenu);
					theShop.itemsForSale = parentMenu.itemsForSale;
					theShop.itemCosts = parentMenu.itemCosts;
					// Classic stock has no music, so musicID is a default-filled array as long as
					// itemCosts, because MenuShop indexes musicID in step with the other arrays.
					theShop.musicID = new FPMusicTrack[theShop.itemCosts.Length];
					theShop.starCardRequirements = parentMenu.starCardRequirements;
					targetMenu = theShop.gameObject;
					state = State_WaitForMenu;
					break;

				case FPShopType.SHOP_NPC:
					FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
					theShop = Instantiate(shopMenu);
					theShop.itemsForSale = shopkeepers[menuSelection].itemsForSale;
					theShop.itemCosts = shopkeepers[menuSelection].itemCosts;
					theShop.musicID = shopkeepers[menuSelection].musicID;
					theShop.starCardRequirements = shopkeepers[menuSelection].starCardRequirements;
					theShop.sellerName.GetComponent<TextMesh>().text = shopkeepers[menuSelection].NPCName;
					theShop.sellerSprite.sprite = shopkeepers[menuSelection].NPCSprite;
					theShop.payWithCrystals = shopkeepers[menuSelection].payWithCrystals;
					targetMenu = theShop.gameObject;
					state = State_WaitForMenu;
					break;

				case FPShopType.MUSIC:
					FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
					theShop = Instantiate(shopMenu);
					theShop.itemsForSale = new FPPowerup[parentMenu.musicForSale.Length];
					theShop.itemCosts = new int[parentMenu.musicForSale.Length];
					theShop.musicID = parentMenu.musicForSale;
					// Every slot becomes FPPowerup.NONE at a cost of 300 crystals, so MenuShop's
					// item-value-0 checks treat each one as the vinyl at the same index of
					// musicID.
					for (int i = 0; i < theShop.itemsForSale.Length; i++)
					{
						theShop.itemsForSale[i] = FPPowerup.NONE;
						theShop.itemCosts[i] = 300;
					}
					theShop.starCardRequirements = parentMenu.musicStarCardRequirements;
					theShop.payWithCrystals = true;
					targetMenu = theShop.gameObject;
					state = State_WaitForMenu;
					break;

				case FPShopType.EXCHANGE:
					FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
					targetMenu = Instantiate(exchangeMenu.gameObject);
					state = State_WaitForMenu;
					break;
			}
		}
		//CLOSE selected
		else if(menuSelection == buttonCount - 1)
		{
			if (FPStage.menuInput.confirm || FPStage.menuInput.cancel)
			{
				Destroy(gameObject);
			}
		}

		UpdateMenuPosition();
	}

	void State_WaitForMenu()
	{
		//Slide into position
		float ratio = 5.0f * FPStage.frameScale;
		// Eases y toward 360: y' = (y*(ratio-1)+360)/ratio, so from 0 with ratio 5 it moves to 72
		// on the first frame.
		transform.localPosition = new Vector3(transform.localPosition.x,
			(transform.localPosition.y * (ratio - 1.0f) + 360) / ratio,
			transform.localPosition.z);

		// Waits at least 20 frames, then returns once the submenu's closing slide has taken it
		// below y -100. genericTimer is cleared so that State_Main's confirm is not blocked.
		if (genericTimer < 20)
		{
			genericTimer += FPStage.frame;
		}
		else
		{
			if (targetMenu.transform.localPosition.y < -100)
			{
				genericTimer = 0;
				state = State_Main;
			}
		}
	}
}
