/*
 * Sets one barrier flag on a TutorialManager when any player inside a box centered on this object
 * meets the condition chosen by requiredState. Update waits for stage objects to be registered,
 * then checks each player every frame. Flags are only ever set to true here.
 */
using UnityEngine;

public class TutorialZone : MonoBehaviour 
{
	[Header("Zone Settings")]
	public Vector2 range;
	public int barrierFlag;
	
	public TutorialManager tutMan;
	public PlayerStates requiredState;
	private FPPlayer targetPlayer;
	
	void OnDrawGizmos()
	{
		Gizmos.color = new Color(0f, 0.7f, 0f, 0.4f);
		Gizmos.DrawCube(transform.position, new Vector3(range.x, range.y, 1.2f));
	}
		
	void Start () 
	{
	
	}
	
	void Update() 
	{
		if (!FPStage.objectsRegistered)
			return;
			
		FPBaseObject i = null;
		while (FPStage.ForEach(FPPlayer.classID, ref i))
		{
			FPPlayer p = (FPPlayer) i;
			
			// The box is range wide and tall, with half on each side of the center and the edges
			// excluded.
			if (p.position.x > transform.position.x - range.x / 2f)
			{
				if (p.position.x < transform.position.x + range.x / 2f)
				{
					if (p.position.y > transform.position.y - range.y / 2f)
					{
						if (p.position.y < transform.position.y + range.y / 2f)
						{
							switch (requiredState)
							{
								case PlayerStates.CAROL_HASBIKE:
									if (p.characterID == FPCharacterID.BIKECAROL)
										tutMan.barrierFlags[barrierFlag] = true;						
								break;
								
								case PlayerStates.CAROL_BIKERECALL:
									if (p.characterID == FPCharacterID.BIKECAROL && p.state == p.State_InAir)
									{
										if (p.animator.GetCurrentAnimatorStateInfo(0).IsName("Rolling"))
											tutMan.barrierFlags[barrierFlag] = true;
									}
								break;
								
								case PlayerStates.CAROL_NOBIKE:
									if (p.characterID == FPCharacterID.CAROL)
										tutMan.barrierFlags[barrierFlag] = true;
								break;
								
								// This case and the freeze case look for projectiles or turrets
								// anywhere in the stage, not only inside the zone; only the player
								// needs to be in the box.
								case PlayerStates.MILLA_REFLECT:
									FPBaseObject j = null;
									while (FPStage.ForEach(ProjectileBasic.classID, ref j))
									{
										ProjectileBasic proj = (ProjectileBasic) j;
										if (proj.faction == p.faction)
											tutMan.barrierFlags[barrierFlag] = true;
									}
								break;
								
								case PlayerStates.NEERA_FREEZE:
									// j is declared in the previous case, whose scope spans the
									// whole switch, but it must be assigned again here before use.
									j = null;
									while (FPStage.ForEach(Turretus.classID, ref j))
									{
										Turretus t = (Turretus) j;
										if (t.state == t.State_Frozen)
											tutMan.barrierFlags[barrierFlag] = true;
									}
								break;
								
								case PlayerStates.NEERA_FOCUS:
									if (p.powerupTimer > 0f)
										tutMan.barrierFlags[barrierFlag] = true;
								break;
							}
						}
					}
				}
			}
		}
	}
}
