/*
 * Shows one HUD digit by picking a sprite from digitFrames. SetDigitValue clamps into the array's
 * bounds, so 12 with ten frames shows frame 9. GetRenderer caches the SpriteRenderer and fetches
 * it again when asked.
 */
using UnityEngine;
using System.Timers;

public class FPHudDigit : MonoBehaviour {
	
	[Header("Digit Settings")]
	public int digitValue;
	private SpriteRenderer spriteRenderer;
	
	[Header("Sprite Settings")]
	public Sprite[] digitFrames = {null};
	
	public void SetDigitValue(int value) {
		digitValue = value;
		
		if (digitValue < 0) {digitValue = 0;}
		if (digitValue >= digitFrames.Length) {digitValue = digitFrames.Length - 1;}
		
		if (GetRenderer() != null) {GetRenderer().sprite = digitFrames[digitValue];}
	}
	
	public SpriteRenderer GetRenderer(bool resetRenderer = false) {
		if (spriteRenderer == null || resetRenderer) {
			spriteRenderer = GetComponent<SpriteRenderer>();
		}
		
		return spriteRenderer;
	}
}
