/*
 * Holds serializable settings for one background parallax layer: depth, size, wrapping, scroll
 * factors and automatic movement speed, together with hidden runtime camera and position fields. A
 * separate private pair keeps the original size, set through SetOriginalSize, so that xSize and
 * ySize can change while the starting values stay available.
 */
using UnityEngine;
using System;

[Serializable]
public class ParallaxLayer
{
	[HideInInspector]
	public Camera cam;

	[HideInInspector]
	public Camera cutoutcam;

	[HideInInspector]
	public Camera causticscam;

	[Header("Layer Settings")]
	public float layerDepth;
	public StageLayerIDs layerMask;

	[Header("Size Settings")]
	public float xSize;
	public float ySize;
	private float xSizeOriginal;
	private float ySizeOriginal;
	
	[Header("Wrapping Settings")]
	public bool wrapX;
	public bool wrapY;
	
	[Header("Factor Settings")]
	public float xFactor;
	public float yFactor;
	public float zoomFactor;
	
	[Header("Move Speed Settings")]
	public float xMoveSpeed;
	public float yMoveSpeed;

	[HideInInspector]
	public float xMovePos;

	[HideInInspector]
	public float yMovePos;

	
	[HideInInspector]
	public float xpos;
	
	[HideInInspector]
	public float ypos;

	public float GetOriginalSizeX(){
		return this.xSizeOriginal;
	}
	public float GetOriginalSizeY(){
		return this.ySizeOriginal;
	}
	
	public void SetOriginalSize(float x, float y){
		this.xSizeOriginal = x;
		this.ySizeOriginal = y;
	}
}
