/*
 * Runs a turn-based card game on a menu screen. Start builds and shuffles a numbered deck, may
 * seed the center Earth stack, deals equal hands to each CardStack in players and starts a state
 * machine that Update drives. In State_CardSelect the current player moves a highlight through the
 * hand and plays cards that IsValidCard allows; PlayCard puts them on an element stack, and an
 * Earth play that matches board cards switches to State_DrawCard, which takes one match back into
 * the emptied hand slot. State_NextTurn passes the turn, and ShowHand renders faces for the
 * current player and sprite 0 for the rest.
 */
using UnityEngine;

public class MenuCards : MonoBehaviour
{
    public FPObjectState state;

    public GameObject cursor;
    public CardStack[] players;
    public CardStack[] elementStacks;
    public GameObject pfCard;
    public Sprite[] cardSprites;

    /// <summary>
    /// Start fills ids 1 to deckSize and may lower this by one when it seeds the center stack, so
    /// after Start it is the count of shuffled, dealable cards.
    /// </summary>
    public int deckSize = 45;
    /// <summary>
    /// Card ids in deal order; only the first deckSize entries are shuffled and dealt.
    /// </summary>
    private int[] deck;

    /// <summary>
    /// currentPlay counts the cards played this turn, and State_CardSelect ends the turn once it
    /// reaches playsPerTurn.
    /// </summary>
    public int playsPerTurn = 3;
    private int currentTurn = 0;
    private int currentPlay = 0;
    /// <summary>
    /// PlayCard empties the hand slot at selectedCard and State_DrawCard refills the same slot, so
    /// it must not change between an Earth play and its draw.
    /// </summary>
    private int selectedCard = 0;

    /// <summary>
    /// Indices into elementStacks; Earth is the center stack that Earth cards pile onto.
    /// </summary>
    private const int STACK_WOOD = 0;
    private const int STACK_EARTH = 1;
    private const int STACK_WATER = 2;
    private const int STACK_FIRE = 3;
    private const int STACK_METAL = 4;

    /// <summary>
    /// First id of each element's block of nine: Wood 1-9, Earth 10-18, Water 19-27, Fire 28-36,
    /// Metal 37-45. A card's rank in its block is (id - 1) % 9, e.g. Fire 32 has rank 4.
    /// </summary>
    private const int ID_WOOD = 1;
    private const int ID_EARTH = 10;
    private const int ID_WATER = 19;
    private const int ID_FIRE = 28;
    private const int ID_METAL = 37;

    /// <summary>
    /// Index of the top card in the Earth stack's cardID; it starts at 0, where a seeded card goes,
    /// and each Earth play increments it before placing the card.
    /// </summary>
    private int centerStackSize;
    private int selectedBoardCard;
    /// <summary>
    /// Parallel arrays filled during an Earth play and indexed by match number: each match's
    /// object, the stack and slot it sits in, and its resting position so a lifted card can be put
    /// back.
    /// </summary>
    private GameObject[] boardCards = new GameObject[4];
    private int[] boardCardElement = new int[4];
    private int[] boardCardSlot = new int[4];
    private Vector2[] boardCardPosition = new Vector2[4];
    /// <summary>
    /// Number of filled entries in the boardCard arrays.
    /// </summary>
    private int matches;

    // Use this for initialization
    private void Start()
    {
        // Ids start at 1, so an id of 0 can mark an empty slot and cardSprites[0] is left for
        // hidden hands in ShowHand.
        deck = new int[deckSize];
        for (int i = 0; i < deck.Length; i++)
        {
            deck[i] = i + 1;
        }

        // When the deck doesn't split evenly, card 14 (in the Earth range) starts the center
        // stack: the last card is copied over its deck entry and deckSize drops by one. E.g. 45
        // cards and 2 players gives 45 % 2 = 1, leaving 44 cards, 22 each; with 3 players nothing
        // is seeded.
        if (deckSize % players.Length > 0)
        {
            elementStacks[STACK_EARTH].cardID[0] = 14;
            deck[14 - 1] = deck[deck.Length - 1];
            deckSize--;

            // The seeded card's object sits at slot 0 of the Earth stack's layout, its position
            // plus 0 times spacing.
            elementStacks[STACK_EARTH].cardObj[0] = Instantiate(pfCard);
            elementStacks[STACK_EARTH].cardObj[0].transform.localPosition = new Vector3(elementStacks[STACK_EARTH].position.x + 0 * elementStacks[STACK_EARTH].spacing.x, elementStacks[STACK_EARTH].position.y + 0 * elementStacks[STACK_EARTH].spacing.y, 0);
            elementStacks[STACK_EARTH].cardObj[0].GetComponent<SpriteRenderer>().sprite = cardSprites[elementStacks[STACK_EARTH].cardID[0]];
        }

        //randomize the contents of the deck
        for (int t = 0; t < deckSize; t++)
        {
            // Each position swaps with a random one in [0, deckSize); the stale copy of the last
            // card left past deckSize by seeding is never touched.
            int r = Random.Range(0, deckSize);
            int a = deck[t];
            deck[t] = deck[r];
            deck[r] = a;
        }

        for (int p = 0; p < players.Length; p++)
        {
            // Each hand gets deckSize / players.Length cards as a contiguous slice of the shuffled
            // deck; integer division drops any remainder, which stays undealt. Objects are laid
            // out along the stack's spacing and rotation, and their sprites are set by ShowHand.
            players[p].cardID = new int[deckSize / players.Length];
            players[p].cardObj = new GameObject[deckSize / players.Length];
            for (int h = 0; h < players[p].cardID.Length; h++)
            {
                players[p].cardID[h] = deck[p * players[p].cardID.Length + h];
                players[p].cardObj[h] = Instantiate(pfCard);
                players[p].cardObj[h].transform.localPosition = new Vector3(players[p].position.x + h * players[p].spacing.x, players[p].position.y + h * players[p].spacing.y, 0);
                players[p].cardObj[h].transform.localRotation = Quaternion.Euler(new Vector3(0, 0, players[p].rotation));
            }
        }

        // ShowHand runs here so the newly made hand objects get their sprites before the first
        // frame.
        ShowHand(currentTurn);

        state = new FPObjectState(State_CardSelect);
    }

    // Update is called once per frame
    private void Update()
    {
        // Menu input is refreshed only while the stage isn't paused, and the state runs only after
        // FPStage reports objects registered.
        if (FPStage.state != FPStageState.STATE_PAUSED)
            FPStage.UpdateMenuInput(false);

        if (FPStage.objectsRegistered && state != null)
            state();
    }

    /// <summary>
    /// Runs each frame for the current player: lays out and tints the hand, then handles turn end,
    /// navigation and playing the highlighted card.
    /// </summary>
    private void State_CardSelect()
    {
        for (int i = 0; i < players[currentTurn].cardID.Length; i++)
        {
            //handle highlight of the card that is being selected
            if (selectedCard == i)
            {
                // The highlighted card is lifted 16 units along the hand's rotation r by (-16 sin
                // r, 16 cos r): rotation 0 moves it straight up, rotation 90 moves it 16 left.
                players[currentTurn].cardObj[i].transform.localPosition = new Vector3(players[currentTurn].position.x + i * players[currentTurn].spacing.x + Mathf.Sin(Mathf.Deg2Rad * players[currentTurn].rotation) * -16, players[currentTurn].position.y + i * players[currentTurn].spacing.y + Mathf.Cos(Mathf.Deg2Rad * players[currentTurn].rotation) * 16, 0);

                // The cursor sits 16 times |cos r| above the raised card, so for a sideways hand
                // it sits on the card itself.
                cursor.transform.position = players[currentTurn].cardObj[i].transform.position + new Vector3(0, Mathf.Abs(Mathf.Cos(Mathf.Deg2Rad * players[currentTurn].rotation)) * 16, 0);
            }
            else
            {
                // Other cards ease back to their rest spots, closing 1/t of the gap per frame;
                // with t = 5, a card 20 units off comes 4 units closer.
                float t = 5 * FPStage.frameScale;
                players[currentTurn].cardObj[i].transform.localPosition = new Vector3((players[currentTurn].cardObj[i].transform.localPosition.x * (t - 1) + (players[currentTurn].position.x + i * players[currentTurn].spacing.x)) / t, (players[currentTurn].cardObj[i].transform.localPosition.y * (t - 1) + (players[currentTurn].position.y + i * players[currentTurn].spacing.y)) / t, 0);
            }

            //handle selected or unselected color
            bool isValid = IsValidCard(players[currentTurn].cardID[i]);
            // Cards IsValidCard rejects, including emptied slots with id 0, are drawn at half
            // brightness.
            if (isValid)
            {
                players[currentTurn].cardObj[i].GetComponent<SpriteRenderer>().color = new Color(1, 1, 1);
            }
            else
            {
                players[currentTurn].cardObj[i].GetComponent<SpriteRenderer>().color = new Color(0.5f, 0.5f, 0.5f);
            }
        }

        // The turn ends after playsPerTurn plays or on cancel; in that frame the input below is
        // skipped.
        if ((currentPlay >= playsPerTurn) || FPStage.menuInput.cancel)
        {
            state = new FPObjectState(State_NextTurn);
        }
        else
        {
            if (FPStage.menuInput.right)
            {
                selectedCard = (selectedCard + 1) % players[currentTurn].cardID.Length;

            }
            else if (FPStage.menuInput.left)
            {
                // Left wraps around: with 11 cards, index 0 goes to (0 + 11 - 1) % 11 = 10.
                selectedCard = (selectedCard + players[currentTurn].cardID.Length - 1) % players[currentTurn].cardID.Length;
            }

            if (FPStage.menuInput.confirm)
            {
                int playedCardID = players[currentTurn].cardID[selectedCard];

                bool isValid = IsValidCard(playedCardID);

                // Invalid cards are ignored and don't count as a play.
                if (isValid)
                {
                    // The id ranges are disjoint, so one branch runs for ids 1-45. Non-Earth cards
                    // go to their own stack at their rank slot, e.g. Water 23 lands in slot (23 -
                    // 1) % 9 = 4.
                    if (playedCardID >= ID_WOOD && playedCardID < ID_EARTH)
                    {
                        //Move to Wood stack
                        PlayCard(STACK_WOOD, (playedCardID - 1) % 9, playedCardID);

                    }
                    // Earth cards pile on the center stack at the next index, then every other
                    // stack is scanned for cards of the same rank.
                    if (playedCardID >= ID_EARTH && playedCardID < ID_WATER)
                    {
                        //Move to Center stack
                        centerStackSize++;
                        PlayCard(STACK_EARTH, centerStackSize, playedCardID);

                        matches = 0;

                        for (int s = 0; s < elementStacks.Length; s++ )
                        {
                            if (s != STACK_EARTH)
                            {
                                for (int j = 0; j < elementStacks[s].cardID.Length; j++)
                                {
                                    // Board cards match the played earth card by id % 9, which
                                    // equals rank + 1 modulo 9. Slots whose card was already taken
                                    // still hold an object but have id 0, so they never match.
                                    if ((elementStacks[s].cardID[j] > 0) && ((elementStacks[s].cardID[j] % 9) == (playedCardID % 9)) && (elementStacks[s].cardObj[j] != null))
                                    {
                                        // PlayCard puts each card only at slot (id - 1) % 9 of its
                                        // own element's stack, so a stack holds at most one card
                                        // of a given rank; with four non-Earth stacks that keeps
                                        // matches within the four-entry arrays.
                                        boardCards[matches] = elementStacks[s].cardObj[j];
                                        boardCardElement[matches] = s;
                                        boardCardSlot[matches] = j;
                                        boardCardPosition[matches].x = elementStacks[s].cardObj[j].transform.localPosition.x;
                                        boardCardPosition[matches].y = elementStacks[s].cardObj[j].transform.localPosition.y;
                                        matches++;
                                    }
                                }
                            }
                        }

                        // With no match the Earth card is simply placed; with matches the draw
                        // state takes over, and the play is still counted below.
                        if (matches > 0)
                        {
                            selectedBoardCard = 0;
                            state = new FPObjectState(State_DrawCard);
                        }
                    }
                    if (playedCardID >= ID_WATER && playedCardID < ID_FIRE)
                    {
                        //Move to Water stack
                        PlayCard(STACK_WATER, (playedCardID - 1) % 9, playedCardID);
                    }
                    if (playedCardID >= ID_FIRE && playedCardID < ID_METAL)
                    {
                        //Move to Fire stack
                        PlayCard(STACK_FIRE, (playedCardID - 1) % 9, playedCardID);
                    }
                    if (playedCardID >= ID_METAL && playedCardID < 46)
                    {
                        //Move to Metal stack
                        PlayCard(STACK_METAL, (playedCardID - 1) % 9, playedCardID);
                    }

                    // After a switch to State_DrawCard, selectedCard still names the emptied slot
                    // that the draw refills.
                    currentPlay++;
                }
            }
        }
    }

    /// <summary>
    /// Lets the current player take one board card matching the top Earth card into the hand; there
    /// is no cancel here, so a card must be taken.
    /// </summary>
    private void State_DrawCard()
    {
        // This is the Earth card just played, since State_CardSelect increments centerStackSize
        // before placing it.
        int centerCardID = elementStacks[STACK_EARTH].cardID[centerStackSize];

        //handle selected or unselected color
        for (int k = 0; k < elementStacks.Length; k++)
        {
            if (k != STACK_EARTH)
            {
                for (int h = 0; h < elementStacks[k].cardID.Length; h++)
                {
                    // Board cards of the center card's rank are drawn bright and the rest dimmed;
                    // slots without an object are skipped.
                    if (((elementStacks[k].cardID[h] % 9) == (centerCardID % 9)) && (elementStacks[k].cardObj[h] != null))
                    {
                        elementStacks[k].cardObj[h].GetComponent<SpriteRenderer>().color = new Color(1, 1, 1);
                    }
                    else if (elementStacks[k].cardObj[h] != null)
                    {
                        elementStacks[k].cardObj[h].GetComponent<SpriteRenderer>().color = new Color(0.5f, 0.5f, 0.5f);
                    }
                }
            }
        }

        for (int i = 0; i < matches; i++)
        {
            //handle highlight of the card that is being selected
            if (i == selectedBoardCard)
            {
                // The chosen match is raised 16 units above its recorded position with the cursor
                // 16 above that; the others ease back at 1/t per frame as in State_CardSelect.
                boardCards[selectedBoardCard].transform.localPosition = new Vector3(boardCardPosition[selectedBoardCard].x, boardCardPosition[selectedBoardCard].y + 16, 0);

                cursor.transform.position = boardCards[selectedBoardCard].transform.position + new Vector3(0, 16, 0);
            }
            else
            {
                float t = 5 * FPStage.frameScale;
                boardCards[i].transform.localPosition = new Vector3((boardCards[i].transform.localPosition.x * (t - 1) + boardCardPosition[i].x) / t, (boardCards[i].transform.localPosition.y * (t - 1) + boardCardPosition[i].y) / t, 0);
            }
        }

        if (FPStage.menuInput.right)
        {
            // Selection cycles through the matches only, e.g. with 3 matches, right from 2 goes to
            // 0.
            selectedBoardCard = (selectedBoardCard + 1) % matches;
        }
        else if (FPStage.menuInput.left)
        {
            selectedBoardCard = (selectedBoardCard + matches - 1) % matches;
        }

        if (FPStage.menuInput.confirm)
        {
            // Every match snaps back to its recorded position before the arrays are discarded, so
            // none is left raised.
            for (int i = 0; i < matches; i++)
            {
                //release card that was being selected
                boardCards[i].transform.localPosition = new Vector3(boardCardPosition[i].x, boardCardPosition[i].y, 0);
            }

            // The taken id fills the hand slot the Earth card left empty; the board slot gets id 0
            // and no sprite but keeps its object, so later scans must test the id, not only the
            // object.
            players[currentTurn].cardID[selectedCard] = elementStacks[boardCardElement[selectedBoardCard]].cardID[boardCardSlot[selectedBoardCard]];
            elementStacks[boardCardElement[selectedBoardCard]].cardID[boardCardSlot[selectedBoardCard]] = 0;
            elementStacks[boardCardElement[selectedBoardCard]].cardObj[boardCardSlot[selectedBoardCard]].GetComponent<SpriteRenderer>().sprite = null;

            // Fresh arrays and a zero index clear the match set for the next Earth play.
            selectedBoardCard = 0;
            boardCards = new GameObject[4];
            boardCardElement = new int[4];
            boardCardSlot = new int[4];
            boardCardPosition = new Vector2[4];

            // Tints from the highlight step are reset to white on every board card, the Earth
            // stack included.
            for (int j = 0; j < elementStacks.Length; j++)
            {
                for (int k = 0; k < elementStacks[j].cardID.Length; k++)
                {
                    if (elementStacks[j].cardObj[k] != null)
                    {
                        elementStacks[j].cardObj[k].GetComponent<SpriteRenderer>().color = new Color(1, 1, 1);
                    }
                }
            }

            // ShowHand redraws the hand so the taken card shows its face.
            ShowHand(currentTurn);
            state = new FPObjectState(State_CardSelect);
        }
    }

    /// <summary>
    /// Runs for one frame: advances to the next player, wrapping to 0 after the last, resets
    /// selection and play count, and redraws hands before returning to card selection.
    /// </summary>
    private void State_NextTurn()
    {
        currentTurn = ((currentTurn + 1) % players.Length);
        selectedCard = 0;
        currentPlay = 0;

        ShowHand(currentTurn);

        state = new FPObjectState(State_CardSelect);
    }

    /// <summary>
    /// Id 0 is never valid and Earth cards always are. Another card is valid if it has the top
    /// center card's rank (same id % 9) or its own stack holds an id one above or below it. E.g.
    /// Water 23 is valid with 22 or 24 on the Water stack, or with Earth 14 on top, since both give
    /// 5 mod 9.
    /// </summary>
    private bool IsValidCard(int c)
    {
        bool condition = false;

        if (c > 0)
        {
            if ((c >= ID_EARTH) && (c < ID_WATER))
            {
                condition = true;
            }
            else if ((c % 9) == (elementStacks[STACK_EARTH].cardID[centerStackSize] % 9))
            {
                condition = true;
            }
            else if (c >= ID_WOOD && c < ID_EARTH)
            {
                // Is Wood
                for (int i = 0; i < elementStacks[STACK_WOOD].cardID.Length; i++)
                {
                    // Empty slots hold 0 and are skipped; the loop stops at the first neighbour
                    // found.
                    if (elementStacks[STACK_WOOD].cardID[i] > 0)
                    {
                        if (elementStacks[STACK_WOOD].cardID[i] == (c + 1) || elementStacks[STACK_WOOD].cardID[i] == (c - 1))
                        {
                            condition = true;
                            break;
                        }
                    }
                }
            }
            else if (c >= ID_WATER && c < ID_FIRE)
            {
                // Is Water
                for (int i = 0; i < elementStacks[STACK_WATER].cardID.Length; i++)
                {
                    // Same neighbour test against the Water stack; Fire and Metal below follow it
                    // too.
                    if (elementStacks[STACK_WATER].cardID[i] > 0)
                    {
                        if (elementStacks[STACK_WATER].cardID[i] == (c + 1) || elementStacks[STACK_WATER].cardID[i] == (c - 1))
                        {
                            condition = true;
                            break;
                        }
                    }
                }
            }
            else if (c >= ID_FIRE && c < ID_METAL)
            {
                // Is Fire
                for (int i = 0; i < elementStacks[STACK_FIRE].cardID.Length; i++)
                {
                    if (elementStacks[STACK_FIRE].cardID[i] > 0)
                    {
                        if (elementStacks[STACK_FIRE].cardID[i] == (c + 1) || elementStacks[STACK_FIRE].cardID[i] == (c - 1))
                        {
                            condition = true;
                            break;
                        }
                    }
                }
            }
            else if (c >= ID_METAL && c < 46)
            {
                // Is Metal
                for (int i = 0; i < elementStacks[STACK_METAL].cardID.Length; i++)
                {
                    if (elementStacks[STACK_METAL].cardID[i] > 0)
                    {
                        if (elementStacks[STACK_METAL].cardID[i] == (c + 1) || elementStacks[STACK_METAL].cardID[i] == (c - 1))
                        {
                            condition = true;
                            break;
                        }
                    }
                }
            }
        }

        return condition;
    }

    /// <summary>
    /// Places id at the slot of an element stack and removes the played card from the current hand.
    /// It assumes the card came from players[currentTurn] at selectedCard, whose id becomes 0 and
    /// sprite none, while the object stays for a later draw.
    /// </summary>
    private void PlayCard(int stack, int slot, int id)
    {
        elementStacks[stack].cardID[slot] = id;

        // A slot's object is made on first use at position plus slot times spacing and reused
        // afterwards, e.g. when a card taken back by State_DrawCard is played again.
        if (elementStacks[stack].cardObj[slot] == null)
        {
            elementStacks[stack].cardObj[slot] = Instantiate(pfCard);
            elementStacks[stack].cardObj[slot].transform.localPosition = new Vector3(elementStacks[stack].position.x + slot * elementStacks[stack].spacing.x, elementStacks[stack].position.y + slot * elementStacks[stack].spacing.y, 0);
        }

        elementStacks[stack].cardObj[slot].GetComponent<SpriteRenderer>().sprite = cardSprites[elementStacks[stack].cardID[slot]];

        players[currentTurn].cardID[selectedCard] = 0;
        players[currentTurn].cardObj[selectedCard].GetComponent<SpriteRenderer>().sprite = null;
    }

    /// <summary>
    /// For the player whose turn it is, cards show cardSprites[id]; other players' held cards show
    /// cardSprites[0]; slots with id 0 show nothing in either case.
    /// </summary>
    private void ShowHand(int playerID)
    {
        for (int p = 0; p < players.Length; p++)
        {
            if (p == playerID)
            {
                for (int c = 0; c < players[p].cardID.Length; c++)
                {
                    if (players[p].cardID[c] == 0)
                    {
                        players[p].cardObj[c].GetComponent<SpriteRenderer>().sprite = null;
                    }
                    else
                    {
                        players[p].cardObj[c].GetComponent<SpriteRenderer>().sprite = cardSprites[players[p].cardID[c]];
                    }
                }
            }
            else
            {
                for (int c = 0; c < players[p].cardID.Length; c++)
                {
                    if (players[p].cardObj[c] != null)
                    {
                        if (players[p].cardID[c] == 0)
                        {
                            players[p].cardObj[c].GetComponent<SpriteRenderer>().sprite = null;
                        }
                        else
                        {
                            players[p].cardObj[c].GetComponent<SpriteRenderer>().sprite = cardSprites[0];
                        }
                        // Other hands go back to white because State_CardSelect dims invalid cards
                        // of whoever was current before.
                        players[p].cardObj[c].GetComponent<SpriteRenderer>().color = new Color(1, 1, 1);
                    }
                }
            }
        }
    }
}
