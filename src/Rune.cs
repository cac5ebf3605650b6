using UnityEngine;

/// <summary>
/// Rotating rune attached to a sprite. It expires once its player starts recovering energy with no
/// powerup timer running, and can fade in and out over a set number of frames.
/// </summary>
public class Rune : FPChildSprite
{
	FPPlayer targetPlayer;
	SpriteRenderer spriteRenderer;
	SpriteRenderer parentRenderer;

	float lifetime;
	bool smoothFade;
	bool hasStarted;
	bool isExpired;
	bool destroy;
	float fadeInTimelimit = -1;
	float fadeOutTimelimit = -1;
	float fadeTargetAlpha = 1;
	
	/// <summary>
	/// Use this for initialization
	/// </summary>
	void Start()
	{
		spriteRenderer = GetComponent<SpriteRenderer>();

		if (spriteRenderer != null)
		{
			// The alpha set on the sprite at start becomes the full brightness that both fades aim
			// for.
			fadeTargetAlpha = spriteRenderer.color.a;
		}

		isExpired = false;
		lifetime = 0;

		hasStarted = true;
	}

	/// <summary>
	/// Update is called once per frame.
	/// </summary>
	void Update()
	{
		// Returns before the destroy checks, so a rune asked to go away while the stage is paused
		// stays until play resumes.
		if (FPStage.state == FPStageState.STATE_PAUSED) return;

		// null check
		if (spriteRenderer == null)
		{
			isExpired = true;
			Destroy(gameObject);
			return;
		}

		// destroy if requested
		if (destroy)
		{
			isExpired = true;
			// Does not return, so the rest of this update still runs on an object Unity destroys
			// at the end of the frame.
			Destroy(gameObject);
		}

		// rotate counterclockwise
		angle -= 180.0f /60 * FPStage.deltaTime;
		
		// fade on and off
		if (smoothFade) {
			if (isExpired) {
				// increment if fadeout timelimit not set or lifetime is less than fadeout timelimit
				if (fadeOutTimelimit < 0 || (fadeOutTimelimit >= 0 && lifetime <= fadeOutTimelimit)) {
					lifetime += FPStage.deltaTime;
				}

				// set alpha for smooth fade out effect
				if (fadeOutTimelimit > 0 && lifetime < fadeOutTimelimit) {
					spriteRenderer.color = new Color(spriteRenderer.color.r
						, spriteRenderer.color.g
						, spriteRenderer.color.b
						, fadeTargetAlpha * (fadeOutTimelimit - lifetime) / fadeOutTimelimit);
				}
				
				// kill after set number of frames
				else {
					spriteRenderer.color = new Color(spriteRenderer.color.r
						, spriteRenderer.color.g
						, spriteRenderer.color.b
						, 0.0f);
					Destroy(gameObject);
					return;
				}
			} else {
				// increment if fadein timelimit not set or lifetime is less than fadein timelimit
				if (fadeInTimelimit < 0 || (fadeInTimelimit >= 0 && lifetime <= fadeInTimelimit)) {
					lifetime += FPStage.deltaTime;
				}

				// set alpha for smooth fade in effect
				if (fadeInTimelimit > 0 && lifetime < fadeInTimelimit) {
					spriteRenderer.color = new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, fadeTargetAlpha * lifetime / fadeInTimelimit);
				}

				// set alpha for normal look
				else {
					spriteRenderer.color = new Color(spriteRenderer.color.r
						, spriteRenderer.color.g
						, spriteRenderer.color.b
						, fadeTargetAlpha);
				}
			}
		}
		
		// match spriteRenderer's sorting order to that of the parentObject's renderer
		if (parentObject != null) {
			if (targetPlayer == null) {
				targetPlayer = parentObject as FPPlayer;
			}
			if (parentRenderer == null) {
				parentRenderer = parentObject.GetComponent<SpriteRenderer>();
			}
			if (parentRenderer != null) {
				spriteRenderer.sortingOrder = parentRenderer.sortingOrder;
			}
		}

		// check for movesets
		if (!isExpired
			&& targetPlayer != null
			&& targetPlayer.energyRecoverRateCurrent > 0
			&& targetPlayer.powerupTimer <= 0)
		{
			isExpired = true;
			if (smoothFade) {
				// Starting a fade-out partway through the fade-in keeps the current brightness.
				// Example: fade-in 15, fade-out 30, lifetime 5 gives a start of (1 - 5/15) * 30 =
				// 20, so alpha starts at 10/30, matching the 5/15 it had reached.
				if (lifetime >= fadeInTimelimit) {
					lifetime = 0;
				}

				// equally portion the fadeInTimelimit to fadeOutTimelimit
				else {
					lifetime = (1 - lifetime / fadeInTimelimit) * fadeOutTimelimit;
				}
			} else {
				Destroy(gameObject);
				return;
			}
		}
	}

	/// <summary>
	/// Requests the destroy.
	/// </summary>
	/// <returns>void</returns>
	public void RequestDestroy()
	{
		destroy = true;
	}

	/// <summary>
	/// Gets the expiration flag.
	/// </summary>
	/// <returns><c>true</c>, if expiration flag was gotten, <c>false</c> otherwise.</returns>
	public bool GetExpirationFlag()
	{
		return isExpired;
	}

	/// <summary>
	/// Turns the on smooth fade.
	/// </summary>
	/// <returns>void</returns>
	public void TurnOnSmoothFade()
	{
		TurnOnSmoothFade(15f);
	}

	/// <summary>
	/// Turns the on smooth fade.
	/// </summary>
	/// <returns>void</returns>
	/// <param name="fadeTimelimit">Fade timelimit.</param>
	public void TurnOnSmoothFade(float fadeTimelimit)
	{
		TurnOnSmoothFade(fadeTimelimit, fadeTimelimit);
	}

	/// <summary>
	/// Turns the on smooth fade.
	/// </summary>
	/// <returns>void</returns>
	/// <param name="fadeInTimelimit">Fade in timelimit.</param>
	/// <param name="fadeOutTimelimit">Fade out timelimit.</param>
	public void TurnOnSmoothFade(float fadeInTimelimit, float fadeOutTimelimit)
	{
		// Fade settings only take effect if set before Start runs, such as right after the rune is
		// spawned.
		if (hasStarted) return;
		smoothFade = true;
		this.fadeInTimelimit = fadeInTimelimit;
		this.fadeOutTimelimit = fadeOutTimelimit;
	}

	/// <summary>
	/// Turns the off smooth fade.
	/// </summary>
	/// <returns>void</returns>
	public void TurnOffSmoothFade()
	{
		if (hasStarted) return;
		smoothFade = false;
	}
}
