using System;
using UnityEngine;

/// <summary>
/// One row of cards in the card game: where the row starts, how far apart the cards sit and how
/// far they are turned. cardID and cardObj are filled by MenuCards, one entry per card.
/// </summary>
[Serializable]
public class CardStack
{
	public int[] cardID;
	public GameObject[] cardObj;
	public Vector2 position;
	public Vector2 spacing;
	public float rotation;
}
