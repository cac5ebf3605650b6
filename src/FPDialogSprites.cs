/*
 * Holds four talk sprites and one transition sprite, set in the inspector.
 */
using UnityEngine;

public class FPDialogSprites : MonoBehaviour {
	public Sprite		talkSprite1;
	public Sprite		talkSprite2;
	public Sprite		talkSprite3;
	public Sprite		talkSprite4;
	public Sprite		transitionSprite;
}
