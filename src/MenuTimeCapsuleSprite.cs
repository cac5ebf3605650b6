/*
 * Shows the sprite of the capsule whose save value is 1, checking once on the first Update after
 * Start. If no entry is 1, it uses the first sprite.
 */
using UnityEngine;

public class MenuTimeCapsuleSprite : MonoBehaviour
{
	int currentSlot;
	int acquiredCapsuleID;
	
	public Sprite[] capsuleSprites;
	
	SpriteRenderer s;
	
	bool checkComplete;
	
	// Use this for initialization
	void Start () {
		s = GetComponent<SpriteRenderer>();
	}
	
	// Update is called once per frame
	void Update () {
		if (!checkComplete)
		{
			if (s != null)
			{
				for (int i = 0; i < FPSaveManager.timeCapsules.Length; i++)
				{
					if (FPSaveManager.timeCapsules[i] > 1)
					{
						currentSlot++;
					}
					else if (FPSaveManager.timeCapsules[i] == 1)
					{
						acquiredCapsuleID = i;
					}
				}
				s.sprite = capsuleSprites[acquiredCapsuleID];
			
			}
			// Set even when no `SpriteRenderer` is present, so the check is not retried.
			checkComplete = true;
		}
	}
}
