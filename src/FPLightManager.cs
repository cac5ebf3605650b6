/*
 * Plain serializable holders for light settings: a colour, a radius range and pulse speed paired
 * with an animator controller, plus lighting colours with subR, subG and subB values.
 */
using UnityEngine;

[System.Serializable]
public class FPProjectileLight{
	public RuntimeAnimatorController animator;
	public FPLightData data;
}

[System.Serializable]
public class FPLightData{
	public Color colour = Color.white;
	public float minRadius = 64;
	public float maxRadius = 72;
	public float pulseSpeed = 1;
}

public class FPLightingState{
	public Color lightingColour;
	public Color shadowColour;
	public float subR;
	public float subG;
	public float subB;
}
