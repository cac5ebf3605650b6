/*
 * Shows the ready sprite until Go swaps in the go sprite and starts a frame timer. After the timer
 * passes 30 the object slides right, and past 50 it destroys itself. It hides while the stage is
 * paused.
 */
using UnityEngine;

public class Ready : MonoBehaviour {

	public Sprite spriteReady;
	public Sprite spriteGo;

	private SpriteRenderer spriteRenderer;
	private float timer;
	private bool isPaused;
	
	void Start () {
		spriteRenderer = GetComponent<SpriteRenderer>();
		spriteRenderer.sprite = spriteReady;
		timer = 0f;
		isPaused = false;
	}

	public void Go()
	{
		spriteRenderer.sprite = spriteGo;
		// Before Go the timer stays at 0 and never counts; adding one frame makes timer > 0, so
		// Update keeps counting from here.
		timer += FPStage.frame;
	}
	
	void Update () {
		if ( FPStage.state != FPStageState.STATE_PAUSED )
		{
			if ( isPaused == true ) {
				isPaused = false;
				spriteRenderer.enabled = true;
			}
			if ( timer > 0f ) timer += FPStage.frame;
			if ( timer > 30f )
			{
				this.transform.position = new Vector3(this.transform.position.x + 24f * FPStage.frame, this.transform.position.y, this.transform.position.z);
			}
			if ( timer > 50f )
			{
				Destroy( gameObject );
			}
		} else {
			if ( isPaused == false )
			{
				isPaused = true;
				spriteRenderer.enabled = false;
			}
		}
	}
}
