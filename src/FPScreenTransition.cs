/*
 * Drives a full-screen sprite through fade, diagonal wipe and title-card transitions, and can then
 * load a scene or quit the application. Start calls BeginTransition, which reads transitionType,
 * places the object, copies the renderer's current color into transitionColor and picks a state.
 * The WIPE, LOCAL_WIPE and TITLECARD cases first rewrite transitionType to their _2 variant and
 * then Instantiate a copy of this object, so the copy's own Start runs the _2 branch and becomes a
 * second sprite. Update advances the chosen state by FPStage.frame each frame. Fade-out and wipe
 * end in STATE_LOAD_SCENE; the other states finish by disabling the component and returning to
 * layer 0.
 */
using UnityEngine;

public class FPScreenTransition : MonoBehaviour
{
	/// <summary>
	/// These values select the branch in Update; STATE_LOAD_SCENE is reached only from
	/// STATE_FADE_OUT and STATE_WIPE.
	/// </summary>
	const int		STATE_FADE_IN		= 0;
	const int		STATE_FADE_OUT		= 1;
	const int		STATE_WIPE			= 2;
	const int		STATE_LOAD_SCENE	= 3;
	const int		STATE_TITLECARD		= 4;
	const int		STATE_TITLECARD_2	= 5;
	const int		STATE_LOCALWIPE		= 6;
	const int		STATE_LOCALFADEOUT	= 7;
	const int		STATE_LOCALFADEIN	= 8;

	[Header("Transition Settings")]
	public FPTransitionTypes	transitionType;		//indicates what type of transition will be used
	public float 				transitionSpeed	= 1;//Indicates the speed of the screen transition
	public string 				sceneToLoad;		//this scene will be loaded after the transition

	[Header("Title Card Settings")]
	public Ready 		titleText;
	public GameObject	titleLoadingBar;
	/// <summary>
	/// Same units as FPStage.frame, which accumulates into waitTimer; at 75 the bar is half wide
	/// when waitTimer reaches 37.5.
	/// </summary>
	public float 		loadingBarDuration 	= 75;
	public FPHudMaster 	stageHud;		//hud that is moved offscreen during the title card
	
	[HideInInspector]
	public Ready 		titleTextObj;
	[HideInInspector]
	public GameObject	titleLoadingBarObj;
	
	SpriteRenderer	transitionRenderer;
	Color		transitionColor;
	int			state;
	/// <summary>
	/// Its meaning depends on the state: the delay before a fade-in, the pause before a scene load,
	/// or the fill of the title-card loading bar.
	/// </summary>
	float		waitTimer;
	/// <summary>
	/// The wipe states move this along x, then copy it to transform.position each frame.
	/// </summary>
	Vector3		wipePos;
	/// <summary>
	/// Frames to hold full opacity in a local fade before fading back in.
	/// </summary>
	float 		fadeDelayTimer;


	//called once immediately on game scene load
	void Start()
	{
		BeginTransition();
	}

	public void SetTransitionColor(float r, float g, float b)
	{
		transitionColor.r = r;
		transitionColor.g = g;
		transitionColor.b = b;
	}
	//for init purposes: set to loading stage, overworld, etc state
	public void BeginTransition()
	{
		// Layer 5 is Unity's built-in UI layer; each finishing branch in Update sets the layer
		// back to 0.
		gameObject.layer = 5;

		transitionRenderer = GetComponent<SpriteRenderer>();
		
		switch (transitionType)
		{
			case FPTransitionTypes.FADE_IN:
				transform.position = new Vector3(320, -180, -8);
				transitionColor.r = transitionRenderer.color.r;
				transitionColor.g = transitionRenderer.color.g;
				transitionColor.b = transitionRenderer.color.b;
				// Alpha starts at 1, so the screen begins covered and the fade reveals it.
				transitionColor.a = 1;
				waitTimer = 0;
				state = STATE_FADE_IN;
				break;
				
			case FPTransitionTypes.FADE_OUT:
				transform.position = new Vector3(320, -180, -8);
				transitionColor.r = transitionRenderer.color.r;
				transitionColor.g = transitionRenderer.color.g;
				transitionColor.b = transitionRenderer.color.b;
				transitionColor.a = 0;
				state = STATE_FADE_OUT;
				break;
				
			case FPTransitionTypes.WIPE:
				enabled = true;
				transitionType 		= FPTransitionTypes.WIPE_2;
				// The first wipe sprite starts at x -640 and is half transparent. Its copy starts
				// at -1280, is opaque and moves 1.25 times faster. Both stop at x 320.
				transform.position 	= new Vector3(-640, -180	, -8);
				transform.rotation 	= Quaternion.Euler(0, 0, -12.5f );
				transform.localScale = new Vector3(96, 96, 1);
				transitionColor.r 	= transitionRenderer.color.r;
				transitionColor.g 	= transitionRenderer.color.g;
				transitionColor.b 	= transitionRenderer.color.b;
				transitionColor.a 	= .5f;
				wipePos 			= transform.position;
				state 				= STATE_WIPE;
				// Instantiate copies the rewritten transitionType, so this must stay after the
				// assignment above, or the copy would spawn copies of its own.
				Instantiate(gameObject); //spawn the second transition icon
				
				break;

			case FPTransitionTypes.WIPE_2:
				transform.position 	= new Vector3(-1280, -180	, -8);
				transform.rotation 	= Quaternion.Euler(0, 0, -12.5f );
				transform.localScale = new Vector3(96, 96, 1);
				transitionColor.r 	= transitionRenderer.color.r;
				transitionColor.g 	= transitionRenderer.color.g;
				transitionColor.b 	= transitionRenderer.color.b;
				transitionColor.a 	= 1;
				// Scales the speed value copied from the first sprite.
				transitionSpeed *= 1.25f;
				wipePos 			= transform.position;
				state 				= STATE_WIPE;
				break;

			case FPTransitionTypes.LOCAL_WIPE:
				enabled = true;
				transitionType 		= FPTransitionTypes.LOCAL_WIPE_2;
				transform.position 	= new Vector3(-640, -180	, -8);
				transform.rotation 	= Quaternion.Euler(0, 0, -12.5f );
				// Unlike WIPE, the local wipe travels to x 960 in Update and then stops. It never
				// loads a scene.
				transform.localScale = new Vector3(128, 128, 1);
				transitionColor.r 	= transitionRenderer.color.r;
				transitionColor.g 	= transitionRenderer.color.g;
				transitionColor.b 	= transitionRenderer.color.b;
				transitionColor.a 	= .5f;
				wipePos 			= transform.position;
				state 				= STATE_LOCALWIPE;
				Instantiate(gameObject); //spawn the second transition icon
				
				break;
			case FPTransitionTypes.LOCAL_WIPE_2:
				transform.position 	= new Vector3(-1280, -180	, -8);
				transform.rotation 	= Quaternion.Euler(0, 0, -12.5f );
				transform.localScale = new Vector3(128, 128, 1);
				transitionColor.r 	= transitionRenderer.color.r;
				transitionColor.g 	= transitionRenderer.color.g;
				transitionColor.b 	= transitionRenderer.color.b;
				transitionColor.a 	= 1;
				transitionSpeed *= 1.25f;
				wipePos 			= transform.position;
				state 				= STATE_LOCALWIPE;
				
				break;
				
			case FPTransitionTypes.TITLECARD:
				enabled = true;
				transitionType 		= FPTransitionTypes.TITLECARD_2;
				// The primary title-card sprite starts opaque at x 320. Its copy starts at 0, is
				// half transparent, runs at 0.75 speed, and creates the title text and loading
				// bar.
				transform.position = new Vector3(320, -180, -8);
				transform.rotation = Quaternion.Euler(0, 0, -12.5f );
				transform.localScale = new Vector3(96, 96, 1);
				transitionColor.r = transitionRenderer.color.r;
				transitionColor.g = transitionRenderer.color.g;
				transitionColor.b = transitionRenderer.color.b;
				transitionColor.a = 1;
				wipePos = transform.position;
				state = STATE_TITLECARD;
				//spawn the second transition icon
				Instantiate(gameObject); 
				
				break;
			case FPTransitionTypes.TITLECARD_2:
				transform.position = new Vector3(0, -180, -8);
				transform.rotation = Quaternion.Euler(0, 0, -12.5f );
				transform.localScale = new Vector3(96, 96, 1);
				transitionColor.r = transitionRenderer.color.r;
				transitionColor.g = transitionRenderer.color.g;
				transitionColor.b = transitionRenderer.color.b;
				transitionColor.a = .5f;
				transitionSpeed *= .75f;
				wipePos = transform.position;
				state = STATE_TITLECARD_2;
				titleTextObj = Instantiate(titleText);
				titleTextObj.transform.position = new Vector3(-320, -8, 1);
				titleLoadingBarObj = Instantiate(titleLoadingBar);
				// The copy holds these two instances. The bar is destroyed when loading ends, and
				// the text is told to Go.
				titleLoadingBarObj.transform.position = new Vector3(-320, -8, 1);

				break;
			case FPTransitionTypes.LOCAL_FADE:
				transform.position 	= new Vector3(320, -180, -8);
				transitionColor.r 	= transitionRenderer.color.r;
				transitionColor.g 	= transitionRenderer.color.g;
				transitionColor.b 	= transitionRenderer.color.b;
				transitionColor.a 	= 0;
				// Sets a hold of 5 frames at full opacity, counted down in STATE_LOCALFADEOUT.
				fadeDelayTimer		= 5;
				state 				= STATE_LOCALFADEOUT;
				
				break;
		}
		
		transitionRenderer.color = transitionColor;
		// Re-enables Update, because every finishing state turns the component off.
		enabled = true;
		
		//start the play time once we begin any transition (even for initializing a save file)
		if(FPStage.currentStage.globalTimeEnabled)
			FPSaveManager.playTimeRunning = true;
	}

	public float GetWaitTime()
	{
		return waitTimer;
	}
	
	void Update()
	{
		//don't do anything until the stage objects are finished setting up
		if(!FPStage.objectsRegistered)
		{
			return;
		}
		
		switch(state)
		{
			case STATE_FADE_IN:
				FPPlayer player = FPStage.currentStage.GetPlayerInstance_FPPlayer();
				
				//wait a little bit before beginning transition
				if (waitTimer < 8)
				{
					waitTimer += FPStage.frame;
					
					if(player != null)
						player.inputMethod = null; //clear inputs
				}
				else
				{
					// Alpha drops by speed times frame; at speed 0.05 and frame 1, the fade takes
					// 20 frames.
					transitionColor.a -= transitionSpeed * FPStage.frame;
					transitionRenderer.color = transitionColor;
					
					if(player != null)
						player.invincibilityTime = Mathf.Max(player.invincibilityTime, 5);
					
					if(transitionColor.a <= 0)
					{
						transitionColor.a = 0;
						gameObject.layer = 0;
						if(player != null)
							player.inputMethod = player.GetInputFromPlayer1; //reinit inputs
						enabled = false;	//finished
					}
				}
				break;

			case STATE_FADE_OUT:
				transitionColor.a += transitionSpeed * FPStage.frame;
				transitionRenderer.color = transitionColor;
				if(transitionColor.a >= 1)
				{
					transitionColor.a = 1;
					waitTimer = 0;
					state = STATE_LOAD_SCENE;
				}
				break;
			case STATE_LOCALFADEOUT:
				transitionColor.a += transitionSpeed * FPStage.frame;
				transitionRenderer.color = transitionColor;
				if(transitionColor.a >= 1)
				{
					transitionColor.a = 1;
					// Alpha stays clamped at 1 until the delay runs out.
					if(fadeDelayTimer > 0)
					{
						fadeDelayTimer -= FPStage.frame;	//pause for the gray screen
					}
					else
					{
						state = STATE_LOCALFADEIN;			//fade back in
					}
				}
				break;
			case STATE_LOCALFADEIN:
				transitionColor.a -= transitionSpeed * FPStage.frame;
				transitionRenderer.color = transitionColor;
				if(transitionColor.a <= 0)
				{
					transitionColor.a = 0;
					gameObject.layer = 0;
					enabled = false;
				}
				break;
			case STATE_WIPE:
				if(wipePos.x < 320)
				{
					wipePos.x += transitionSpeed * FPStage.frame;
					// Clamping lands the sprite exactly on 320; the next frame switches to
					// loading.
					if(wipePos.x > 320)
						wipePos.x = 320;
				}
				else
				{
					waitTimer = 0;
					state = STATE_LOAD_SCENE;
				}

				transform.position = wipePos;
				break;
			case STATE_LOCALWIPE:
				if(wipePos.x < 320 + 640)
				{
					wipePos.x += transitionSpeed * FPStage.frame;
					if(wipePos.x > 320 + 640)
						wipePos.x = 320 + 640;
				}
				else
				{
					gameObject.layer = 0;
					enabled = false;	//finished
				}
				
				transform.position = wipePos;
				break;
			case STATE_TITLECARD:

				// There is no clamp here, so x may overshoot 960 before the component disables.
				if(wipePos.x < 320 + 640)
				{
					wipePos.x += transitionSpeed * FPStage.frame;
				}
				else
				{
					gameObject.layer = 0;
					enabled = false; //finished
				}
				
				transform.position = wipePos;
				break;
			case STATE_TITLECARD_2:
				FPPlayer player1 = FPStage.currentStage.GetPlayerInstance_FPPlayer();

				if(FPStage.state != FPStageState.STATE_PAUSED)
				{
					if(waitTimer < loadingBarDuration)
					{
						wipePos.x += transitionSpeed * FPStage.frame;
						// Before x passes 1280, the player is frozen and the text slides in. After
						// that, the bar fills, unless an event is active.
						if(wipePos.x < 320 + 640 + 320)
						{
							if(player1 != null)
							{
								player1.inputMethod = null; //clear inputs
								player1.invincibilityTime = Mathf.Max(player1.invincibilityTime, 5);
								player1.idleTimer = -loadingBarDuration + 15;
							}
							
							//move hud offscreen
							if(stageHud != null)
							{
								stageHud.hudPosition.y = 64;
							}

							if(titleTextObj != null && wipePos.x > 320 + 320 + 160 && !FPStage.eventIsActive)
							{
								// This is an easing divisor. With d 5 and x -320, the new x is
								// (-320*4+320)/5 = -192, so each step covers a fifth of the
								// remaining distance to 320.
								float d = 5 * FPStage.frameScale;
								
								//slowly move text to center, from edge of screen.
								titleTextObj.transform.position = new Vector3((titleTextObj.transform.position.x * (d-1) + 320) / d, -FPCamera.stageCamera.ySize + 40, 1);

								// The bar follows the text's position, one z step in front of it.
								titleLoadingBarObj.transform.position = new Vector3(titleTextObj.transform.position.x, titleTextObj.transform.position.y, 0);
								titleLoadingBarObj.transform.localScale = new Vector3(waitTimer/loadingBarDuration, 1, 1);
							}
						}
						else if(!FPStage.eventIsActive)
						{
							waitTimer += FPStage.frame;
							titleLoadingBarObj.transform.localScale = new Vector3(waitTimer/loadingBarDuration, 1, 1);
						}

					}
					else
					{
						//enable all stage activity after the loading time
						FPStage.timeEnabled = true;
						FPStage.currentStage.disablePausing = false;

						//show player 1 control
						if(player1 != null && player1.name == "Player 1")
						{
							player1.inputMethod = player1.GetInputFromPlayer1; //reinit inputs for player 1 rather than bot player
						}					
						
						gameObject.layer = 0;
						enabled = false; //finished


						// Disabling does not stop this Update call, so these lines still run on
						// the final frame.
						titleTextObj.Go();
						Destroy(titleLoadingBarObj.gameObject);
					}
				}

				transform.position = wipePos;

				break;
				
			case STATE_LOAD_SCENE:
				// Holds the covered screen for 8 frames before loading.
				if(waitTimer < 8)
				{
					waitTimer += FPStage.frame;
				}
				else
				{
					FPSaveManager.playTimeRunning = false;
					FPStage.eventIsActive = false; //for pre-loading

					// Fade-out clamps alpha to exactly 1, so it passes here. The half-transparent
					// first wipe sprite also reaches this state but never loads; only the opaque
					// copy does.
					if(transitionColor.a == 1)
					{
						FPStage.SetTimeScale(1);
						
						if(FPStage.currentStage.isPreloading)
						{
							// When a preload is running, this lets its pending scene activate
							// instead of starting a new load.
							FPStage.currentStage.preload.allowSceneActivation = true;
						}
						else
						{
						
							// The scene name "Quit" tells the code to quit the application instead
							// of loading a scene.
							if(sceneToLoad != "Quit")
							{
								FPStage.LoadScene(sceneToLoad);
							}
							else
							{
								Application.Quit();
							}
						}
					}
				}

				break;
		}
	}
}
