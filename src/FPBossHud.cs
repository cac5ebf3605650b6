/*
 * Drives a boss health bar with a row of petal digits. Start creates the bar at x -320 and one
 * petal object per maxPetals. Each LateUpdate does several things in order: it keeps the petal
 * array in step with maxPetals, freezes and parks the HUD while the stage is paused, and eases a
 * displayed health value toward the boss's real health. It then slides the bar according to state
 * and, when anything changed, redraws petal frames, positions and flash materials. MoveIn and
 * MoveOut only set state; the slide-in ends in STATE_NORMAL and the slide-out in STATE_HIDDEN.
 * When the boss's health reaches zero, one-time death actions run and the bar starts moving out.
 */
using UnityEngine;
#pragma warning disable 219

public class FPBossHud : MonoBehaviour
{
	[Header("Hud Prefabs")]
	public GameObject pfHudBase;
	public GameObject pfHudLifePetal;

	[Header("Boss Properties")]
	public float maxHealth;
	public int maxPetals;
	public bool stopTimerOnDeath;
	/// <summary>
	/// Added to the resting position (320, -342); y is used from Start on, while x is only reached
	/// at the end of a slide-in.
	/// </summary>
	public Vector2 healthBarOffset;
	public Sprite barSprite;

	[Header("Boss Dialog")]
	public PlayerDialogZone[] dialogKO;

	/// <summary>
	/// Filled from targetBoss at Start, or on the first update once targetBoss is set.
	/// </summary>
	FPBaseEnemy[] weakpointCheck;
	GameObject hudBase;
    FPHudDigit[] hudLifePetals;
	SpriteRenderer hudBaseBarSpriteRenderer;
    Renderer hudBaseParentMaterialRenderer;
	/// <summary>
	/// Half of this width is spanned by the petal row, which starts barWidth/4 left of
	/// hudPosition.x.
	/// </summary>
	public float barWidth = 384;
	/// <summary>
	/// The displayed health, lagging behind targetBoss.health. It starts at 0, so a bar that
	/// reaches STATE_NORMAL fills up at 4 per unit of FPStage.deltaTime.
	/// </summary>
	float hudHealth;
	/// <summary>
	/// Records whether the flash material is applied, so materials are swapped once per change of
	/// direction rather than every redraw.
	/// </summary>
	bool isHudPetalFlashing;

	[HideInInspector]
	public bool bossDeathActionsExecuted;

	/// <summary>
	/// Latch for pause: petals and bar are moved away once on entering pause, and a redraw is
	/// forced once on leaving it.
	/// </summary>
	bool isPaused;
	[HideInInspector]
	public Vector2 hudPosition;

	public const int STATE_HIDDEN = -1;
	public const int STATE_NORMAL = 0;
	public const int STATE_MOVE_IN = 1;
	public const int STATE_MOVE_OUT = 2;

	int state = STATE_HIDDEN; //Pops from this state for auto-behavior, normal, transition in, transition out, etc.
	public FPBaseEnemy targetBoss;


	private void Start()
	{
		bossDeathActionsExecuted = false;
		isPaused = false;

		// Only the y part survives; x is replaced with the off-screen start further down.
		hudPosition.x = 320 + healthBarOffset.x;
		hudPosition.y = -342 + healthBarOffset.y;
		hudBase = Instantiate(pfHudBase);
		hudBaseBarSpriteRenderer = hudBase.GetComponent<SpriteRenderer>();
        hudBaseParentMaterialRenderer = hudBase.GetComponentInParent<Renderer>();

		if(hudBaseBarSpriteRenderer != null && barSprite != null)
		{
			hudBaseBarSpriteRenderer.sprite = barSprite;
		}

		GameObject temp;
        float petalStartPos = 227;
		hudLifePetals = new FPHudDigit[maxPetals];
        isHudPetalFlashing = false;

        for (int i = 0; i < hudLifePetals.Length; i++)
        {
            // Example: barWidth 384 and maxPetals 5 give a step of 192/4 = 48, so petals start at
            // x 227, 275, 323, 371, 419. With maxPetals 1, Mathf.Max keeps the divisor at 1.
            temp = Instantiate(pfHudLifePetal, new Vector3(petalStartPos, 331, 0), new Quaternion());
            hudLifePetals[i] = temp.GetComponent<FPHudDigit>();
            // Half the bar worth of health pips, distributed evenly - consider 1 less divider, to throw the last digit against the right wall.
            petalStartPos += barWidth/2 / Mathf.Max(maxPetals-1, 1);
        }

		// If targetBoss is assigned later, LateUpdate does this lookup on its first run with a
		// target.
		if(targetBoss != null)
		{
			weakpointCheck = targetBoss.GetComponentsInChildren<BossWeakpoint>();
		}

		// The slide-in starts here and moves right at 30 per unit of FPStage.deltaTime. With
		// offset 0 it needs 640/30 ≈ 21.3 units to reach 320.
		hudPosition.x = -320;
		hudBase.transform.position = hudPosition;
	}

	/// <summary>
	/// Takes effect on the next LateUpdate. If x is already at or past the resting x, as after a
	/// slide-out to 960, the bar snaps straight to the resting x and becomes STATE_NORMAL.
	/// </summary>
	public void MoveIn()
	{
		state = STATE_MOVE_IN;
	}

	/// <summary>
	/// Slides right to x 960 and then hides; the death actions also enter this state.
	/// </summary>
	public void MoveOut()
	{
		state = STATE_MOVE_OUT;
	}

	/// <summary>
	/// The badge needs badgePacifist on the boss and on every non-null weakpoint. Null entries and
	/// a null array do not block it; one weakpoint without the flag does.
	/// </summary>
	void PacifistCheck()
	{
		bool isPacifist = true;
		if(weakpointCheck != null)
		{
			for(int i=0; i < weakpointCheck.Length; i++)
			{
				if(weakpointCheck[i] != null && !weakpointCheck[i].badgePacifist)
				{
					isPacifist = false;
					break;
				}
			}
		}
		if(!targetBoss.badgePacifist)
		{
			isPacifist = false;
		}

		if(isPacifist && FPSaveManager.character == FPCharacterID.MILLA)
		{
			FPSaveManager.BadgeCheck(FPSaveManager.BADGE_MILLASKILL, 0);
		}
	}

	public int GetState()
	{
		return state;
	}

	/// <summary>
	/// The sprite is stored so that Start applies it when called before Start. Afterwards it is
	/// applied to the existing renderer at once.
	/// </summary>
	public void SetBarSprite(Sprite barSprite)
	{
		this.barSprite = barSprite;
		if(hudBaseBarSpriteRenderer != null)
		{
			hudBaseBarSpriteRenderer.sprite = barSprite;
		}
	}

	/// <summary>
	/// Runs after the frame's Update calls, so it reads boss health after that frame's damage.
	/// </summary>
	void LateUpdate()
	{
		if(targetBoss == null)
		{
			return;
		}
		if(weakpointCheck == null)
		{
			// An empty result is not null, so a boss without weakpoints is searched only once.
			weakpointCheck = targetBoss.GetComponentsInChildren<BossWeakpoint>();
		}
        bool updatePetals = false;

        // Keeps the array non-empty and the per-petal divisions below from dividing by zero.
        if (maxPetals < 1)
        {
            maxPetals = 1;
        }


        // Size check - if we change the number of petals, we'll destroy any existing linked hud petals, and re-create new ones   
        if (maxPetals != hudLifePetals.Length)
        {
            // Shrinking keeps the first maxPetals petals and destroys the game objects of the
            // rest.
            if(maxPetals < hudLifePetals.Length)
            {
                FPHudDigit[] temp = new FPHudDigit[maxPetals];

                System.Array.Copy(hudLifePetals, temp, maxPetals);

                for (int i = maxPetals; i < hudLifePetals.Length; i++)
                {
                    // Clear out stuff we don't need
                    Destroy(hudLifePetals[i].gameObject);
                }

                hudLifePetals = temp;
            }
            else
            {
                FPHudDigit[] temp = new FPHudDigit[maxPetals];

                System.Array.Copy(hudLifePetals, temp, hudLifePetals.Length);

                float petalSpacer;
                GameObject pet;
                // New petals use the same layout as the redraw. For example, growing to 5 with
                // barWidth 384 puts petal 4 at hudPosition.x - 96 + 192, with z -4.
                petalSpacer = barWidth / 2 / Mathf.Max(maxPetals - 1, 1);

                for (int i = hudLifePetals.Length; i < maxPetals; i++)
                {
                    // Add the new ones we need
                    pet = Instantiate(pfHudLifePetal, new Vector3(hudPosition.x - (barWidth / 4) + (i * petalSpacer), hudPosition.y + 10, -i), new Quaternion());
                    temp[i] = pet.GetComponent<FPHudDigit>();
                }

                hudLifePetals = temp;
            }
            // Forces a full redraw so every petal gets a frame and a position this frame.
            updatePetals = true;
        }

//HANDLE GENERAL HUD UPDATES
        if (FPStage.state == FPStageState.STATE_PAUSED)
        {
            if (!isPaused)
            {
                isPaused = true;
                hudBase.transform.position = new Vector2(1000, 1000);
                for (int i = 0; i < maxPetals; i++)
                {
                    hudLifePetals[i].transform.position = new Vector3(1000, 1000, -i);
                }
            }
            // Returning here also skips health easing and the death check, so death actions wait
            // until the pause ends.
            return;
        }
        else
        {
            if (isPaused)
            {
                isPaused = false;
                // The petals were parked at (1000, 1000), so a redraw is needed to bring them
                // back.
                updatePetals = true;
            }
        }

        // Remove or add back their visibility.
        for (int i = 0; i < hudLifePetals.Length; i++)
        {
            if (FPStage.state == FPStageState.STATE_RUNNING)
            {
                hudLifePetals[i].gameObject.SetActive(true);
            }
            else
            {
                hudLifePetals[i].gameObject.SetActive(false);
            }
        }
        switch (state)
        {
            case STATE_NORMAL:
                // Health rises quickly at 4 per unit and is clamped so it never overshoots.
                if (hudHealth < targetBoss.health)
                {
                    hudHealth += 4 * FPStage.deltaTime;

                    if (hudHealth > targetBoss.health)
                    {
                        hudHealth = targetBoss.health;
                    }

                    updatePetals = true;
                }
				else if (hudHealth > targetBoss.health)
                {
                    // Health falls slowly. While the gap is over 1 it drops at 1.2 per unit, then
                    // at 0.2 for the last stretch. Example: showing 15 against real 10, the bar
                    // falls at 1.2 until about 11, then at 0.2.
                    hudHealth -= 0.2f * FPStage.deltaTime;

                    if (hudHealth > targetBoss.health + 1.0f)
                    {
                        hudHealth -= 1.0f * FPStage.deltaTime;
                    }

                    if (hudHealth < targetBoss.health)
                    {
                        hudHealth = targetBoss.health;
                    }

                    updatePetals = true;
                }
                break;
            // No health easing happens here, so hudHealth stays where it was until the bar reaches
            // STATE_NORMAL.
            case STATE_MOVE_IN:
                if (hudPosition.x < 320 + healthBarOffset.x)
                {
                    hudPosition.x += FPStage.deltaTime * 30;
                }

                if (hudPosition.x >= 320 + healthBarOffset.x)
                {
                    state = STATE_NORMAL;
                    hudPosition.x = 320 + healthBarOffset.x;
                }
                updatePetals = true;
                break;
            case STATE_MOVE_OUT:
                // While sliding out, health still settles, but it falls at a flat 1.0 per unit.
                if (hudHealth < targetBoss.health)
                {
                    hudHealth += 4 * FPStage.deltaTime;

                    if (hudHealth > targetBoss.health)
                    {
                        hudHealth = targetBoss.health;
                    }
                }
                else if (hudHealth > targetBoss.health)
                {
                    hudHealth -= 1.0f * FPStage.deltaTime;

                    if (hudHealth < targetBoss.health)
                    {
                        hudHealth = targetBoss.health;
                    }
                }

                if (hudPosition.x < 960)
                {
                    hudPosition.x += FPStage.deltaTime * 30;
                }

                if (hudPosition.x >= 960)
                {
                    state = STATE_HIDDEN;
                    hudPosition.x = 960;
                }

                updatePetals = true;
                break;
            // STATE_HIDDEN does nothing and sets no redraw, so the bar stays where the slide-out
            // left it.
            default:
                break;
        }

        if (updatePetals)
        {
            hudBase.transform.position = hudPosition;

            float petalValue;
            float petalMaxValue;

            // Each petal covers an equal slice of maxHealth, filled from petal 0 upward.
            float valuePerPetal = maxHealth / maxPetals;

            for (int i = 0; i < maxPetals; i++)
            {
                // Example: maxHealth 20 over 4 petals gives a slice of 5, and 6 digitFrames give a
                // step of 1. With hudHealth 12.3, petals 0 and 1 show frame 5, petal 2 gets
                // ceil(2.3) = 3, and petal 3 gets ceil(-2.7) = -2.
                petalValue = hudHealth - (i * valuePerPetal);
                if (petalValue > valuePerPetal)
                {
                    petalValue = valuePerPetal;
                }
                petalMaxValue = valuePerPetal / (hudLifePetals[i].digitFrames.Length - 1);

                hudLifePetals[i].SetDigitValue((int)Mathf.Ceil(petalValue / petalMaxValue));
            }

            float petalSpacer = barWidth / 2 / Mathf.Max(maxPetals - 1, 1);
            // While the shown health still differs from the real value, petals and the bar base
            // use the flash material. The petals also jitter vertically by up to 2 units on every
            // redraw.
            if(hudHealth != targetBoss.health)
            {
                if(!isHudPetalFlashing)
                {

                    isHudPetalFlashing = true;
                    for (int i = 0; i < maxPetals; i++)
                    {
                        hudLifePetals[i].GetRenderer(false).material = FPResources.material[FPResources.MATERIAL_FLASH_UI];
                    }
                    hudBaseParentMaterialRenderer.material = FPResources.material[FPResources.MATERIAL_FLASH_UI];
                }
                for (int i = 0; i < maxPetals; i++)
                {
                    hudLifePetals[i].transform.position = new Vector3(hudPosition.x - (barWidth/4) + (i * petalSpacer), hudPosition.y + 10 + UnityEngine.Random.Range(-2.0f, 2.0f), -i);
                }
            }
            else if(isHudPetalFlashing)
            {
                isHudPetalFlashing = false;
                for (int i = 0; i < maxPetals; i++)
                {
                    hudLifePetals[i].GetRenderer(false).material = FPResources.material[FPResources.MATERIAL_DEFAULT];
                    hudLifePetals[i].transform.position = new Vector3(hudPosition.x - (barWidth/4) + (i * petalSpacer), hudPosition.y + 10, -i);
                }
                hudBaseParentMaterialRenderer.material = FPResources.material[FPResources.MATERIAL_DEFAULT];
            }
            else
            {
                for (int i = 0; i < maxPetals; i++)
                {
                    hudLifePetals[i].transform.position = new Vector3(hudPosition.x - (barWidth / 4) + (i * petalSpacer), hudPosition.y + 10, -i);
                }
            }
        }



//HANDLE BOSS DEATH ACTIONS

        if (!bossDeathActionsExecuted)
        {
            if (targetBoss.health <= 0)
            {
                bossDeathActionsExecuted = true;
                if (stopTimerOnDeath)
                {
                    FPStage.timeEnabled = false;
                }

                if (dialogKO.Length > 0)
                {
                    int dialogRand = Random.Range(0, dialogKO.Length);
                    if (dialogKO[dialogRand] != null)
                    {
                        dialogKO[dialogRand].SetRange(new Vector2(9999, 9999));
                    }
                }

                // weakpointCheck is non-null here because it was filled at the top of this method.
                // Each badge check is called once for the boss and once per non-null weakpoint,
                // with 1 or 0 from that object's flag. Characters not listed get no badge call.
                if(FPStage.currentStage.GetPlayerInstance_FPPlayer() != null)
                {
                    switch (FPStage.currentStage.GetPlayerInstance_FPPlayer().characterID)
                    {
                        case FPCharacterID.LILAC:
                            FPSaveManager.BadgeCheck(FPSaveManager.BADGE_LILACFINISH, targetBoss.badgeLilac ? 1 : 0);
                            if(weakpointCheck.Length > 0)
                            {
                                for (int i = 0; i < weakpointCheck.Length; i++)
                                {
                                    if (weakpointCheck[i] != null)
                                    {
                                        FPSaveManager.BadgeCheck(FPSaveManager.BADGE_LILACFINISH, weakpointCheck[i].badgeLilac ? 1 : 0);
                                    }
                                }
                            }
                        break;
                        case FPCharacterID.CAROL:
                        case FPCharacterID.BIKECAROL:
                            FPSaveManager.BadgeCheck(FPSaveManager.BADGE_CAROLFINISH, targetBoss.badgeCarol ? 1 : 0);
                            if(weakpointCheck.Length > 0)
                            {
                                for (int i = 0; i < weakpointCheck.Length; i++)
                                {
                                    if (weakpointCheck[i] != null)
                                    {
                                        FPSaveManager.BadgeCheck(FPSaveManager.BADGE_CAROLFINISH, weakpointCheck[i].badgeCarol ? 1 : 0);
                                    }
                                }
                            }
                        break;
                        case FPCharacterID.MILLA:
                            FPSaveManager.BadgeCheck(FPSaveManager.BADGE_MILLAFINISH, targetBoss.badgeMilla ? 1 : 0);
                            if(weakpointCheck.Length > 0)
                            {
                                for (int i = 0; i < weakpointCheck.Length; i++)
                                {
                                    if (weakpointCheck[i] != null)
                                    {
                                        FPSaveManager.BadgeCheck(FPSaveManager.BADGE_MILLAFINISH, weakpointCheck[i].badgeMilla ? 1 : 0);
                                    }
                                }
                            }
                            // The Milla pacifist badge is checked only on this path.
                            PacifistCheck();
                        break;               
                        case FPCharacterID.NEERA:
                            FPSaveManager.BadgeCheck(FPSaveManager.BADGE_NEERAFINISH, targetBoss.badgeNeera ? 1 : 0);
                            if(weakpointCheck.Length > 0)
                            {
                                for (int i = 0; i < weakpointCheck.Length; i++)
                                {
                                    if (weakpointCheck[i] != null)
                                    {
                                        FPSaveManager.BadgeCheck(FPSaveManager.BADGE_NEERAFINISH, weakpointCheck[i].badgeNeera ? 1 : 0);
                                    }
                                }
                            }
                        break;
                    }
                }                 
                // Starting the slide-out here means the bar leaves on its own after the death
                // actions.
                state = STATE_MOVE_OUT;
            }
        }
	}
}
