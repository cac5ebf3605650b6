/*
 * Hurts players who touch this terrain in one of two ways: with hbTouch enabled any overlap
 * counts, otherwise the player's nearest collision sensors must hit this collider on a face left
 * armed by noFloorCheck, noWallCheck and noCeilingCheck. For Ferr2D path terrain, Start builds
 * tables linking collider edges to the path's segment directions, so Update can tell which face
 * was hit. With damageDelay above 0, the first touch starts delayTimer, and damage lands only
 * while the timer lies between damageDelay and damageDelay + damageDelayCooldown; after that the
 * cycle resets. DamageState and ForceDelayActivation let other code read or start that cycle.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpikeTerrain : MonoBehaviour {

	private Collider2D collider;
	/// <summary>
	/// When enabled, overlap with the player's hbTouch is the only touch test and the sensor-based
	/// face checks are skipped; its edges are offsets from transform.position.
	/// </summary>
	public FPHitBox hbTouch;
	public float damage = 0.5f;
	public int element = 4;

	public bool noWallCheck;
	public bool noCeilingCheck;
	public bool noFloorCheck;

	/// <summary>
	/// Time from first touch to the opening of the damage window; at 0 or below, every touch
	/// damages a player whose invincibilityTime has run out.
	/// </summary>
	public float damageDelay;
	/// <summary>
	/// Length of the damage window after damageDelay.
	/// </summary>
	public float damageDelayCooldown;
	/// <summary>
	/// Extra wait after the window before the cycle resets; it applies only when
	/// damageDelayCooldown is above 0.
	/// </summary>
	protected static readonly float damageDelayCooldownPeriod = 30.0f;
	[HideInInspector]
	public float delayTimer;
	[HideInInspector]
	public bool isDelayActivated;
	/// <summary>
	/// Raised by Update when a touch starts the delay; ForceDelayActivation does not raise it.
	/// </summary>
	[HideInInspector]
	public event System.Action<SpikeTerrain> DelayActivated;
	public bool disintegratePlayer;

	public bool textureScroll;
	public Vector2 textureScrollSpeed;

	[HideInInspector]
	public Material[] textureMaterial;

	//Audio playback
	public AudioClip sfxTouch;
	public AudioClip sfxDamageStart;

	// INTERNAL

	protected Ferr2DT_PathTerrain ferr2dtPathTerrain;
	/// <summary>
	/// Output of GetSegments; ferr2dtSegDirections is indexed by the run number that Update finds
	/// in ferr2dtLegacyColliderSegments.
	/// </summary>
	protected List<List<int>> ferr2dtSegments;
	protected List<Ferr2DT_TerrainDirection> ferr2dtSegDirections;
	/// <summary>
	/// Vertex loops of the legacy edge collider; each edge runs from vertex j to j+1, and the last
	/// vertex wraps to 0.
	/// </summary>
	protected List<List<Vector2>> ferr2dtLegacyColliderVerts;
	/// <summary>
	/// Runs of (loop, vertex) pairs, split wherever an edge has zero length.
	/// </summary>
	protected List<List<KeyValuePair<int, int>>> ferr2dtLegacyColliderSegments;
	/// <summary>
	/// For each loop and vertex, the direction or directions of the edge that starts there;
	/// zero-length edges get None.
	/// </summary>
	protected List<List<KeyValuePair<int, List<Ferr2DT_TerrainDirection>>>> ferr2dtLegacyColliderNominalDirections;
	/// <summary>
	/// Tolerance in local units, used by CheckPointBelongingToLine for the bounding box and for
	/// endpoint proximity.
	/// </summary>
	protected static readonly float SINGLE_DotEqualityDistanceThreshold = 0.01f;

	private float particleTimer;

	private bool soundPlayed;

	void OnDrawGizmosSelected()
	{
		Vector3 pointA;
		pointA.z = 0;
		Vector3 pointB;
		pointB.z = 0;

		if (hbTouch.visible)
		{
			Gizmos.color = new Color(0.75f, 0, 0, 1);

			pointA.x = transform.position.x + hbTouch.left;
			pointB.x = transform.position.x + hbTouch.right;
			pointA.y = transform.position.y + hbTouch.top;
			pointB.y = transform.position.y + hbTouch.top;
			Gizmos.DrawLine(pointA, pointB);

			pointA.x = transform.position.x + hbTouch.left;
			pointB.x = transform.position.x + hbTouch.right;
			pointA.y = transform.position.y + hbTouch.bottom;
			pointB.y = transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine(pointA, pointB);

			pointA.x = transform.position.x + hbTouch.left;
			pointB.x = transform.position.x + hbTouch.left;
			pointA.y = transform.position.y + hbTouch.top;
			pointB.y = transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine(pointA, pointB);

			pointA.x = transform.position.x + hbTouch.right;
			pointB.x = transform.position.x + hbTouch.right;
			pointA.y = transform.position.y + hbTouch.top;
			pointB.y = transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine(pointA, pointB);
		}
	}

	void Start ()
	{
		collider = GetComponent<Collider2D>();
		MeshRenderer terrainMesh = GetComponent<MeshRenderer> ();
		if (terrainMesh != null) {
			textureMaterial = terrainMesh.materials;
		}

		DelayActivated += OnDelayActivated_Self;

		ferr2dtPathTerrain = GetComponent<Ferr2DT_PathTerrain> ();
		if (ferr2dtPathTerrain != null) {
			ferr2dtSegments = ferr2dtPathTerrain.GetSegments (ferr2dtPathTerrain.Path.GetVertsRaw(), out ferr2dtSegDirections);

			// Changed from Segments mapping functionality to legacy FPT EdgeCollider2D output mapping to account for non-concave poly collider output:
			// Concave polygons are ensured to produce shared hard edges between individually drawn lines - this isn't a problem 
			//   since regardless of these edges being hard or soft, they always map to an array of binary directions;
			// However, this problem does arise with non-concave polygons,
			//   wherein the initial version of this behavior produced segment arrays that wrapped positive compound
			//   direction results back to a singular direction result, in lieu of its respective array of results
			//   – thus, any part of a wrapped line not belonging to the original non-concave segment 
			//     still carried compound direction values, which were treated as 0 afterward;
			// In contrast, the new method maintains compound direction values per internal line produced by the FPT's EdgeCollider2D component,
			//   therefore we need a different mapping between the FPT-produced EdgeCollider2D and the actual FPT paths defined in the inspector

			ferr2dtLegacyColliderVerts = ferr2dtPathTerrain.LegacyGetColliderVerts ();
			Vector2 a, b;
			// Iterate through concave polys that produce unbroken lines
			int currentMappedSegIndex = 0;
			int vertCount = ferr2dtLegacyColliderVerts.Count;
			int localVertCount;
			// map and generate individual concave poly segment arrays
			ferr2dtLegacyColliderSegments = new List<List<KeyValuePair<int,int>>>(ferr2dtSegments.Count);
			// Each loop opens a fresh run, each vertex joins the current run, and a zero-length
			// edge after it opens a new one. E.g. a 5-vertex loop whose edge 2→3 has zero length
			// gives runs [(i,0),(i,1),(i,2)] and [(i,3),(i,4)].
			for (int i = 0; i < vertCount; i++) {
				localVertCount = ferr2dtLegacyColliderVerts [i].Count;
				ferr2dtLegacyColliderSegments.Add (new List<KeyValuePair<int,int>>());
				currentMappedSegIndex = ferr2dtLegacyColliderSegments.Count - 1;
				for (int j = 0; j < localVertCount; j++) {
					ferr2dtLegacyColliderSegments[currentMappedSegIndex].Add (new KeyValuePair<int,int>(i, j));
					a = ferr2dtLegacyColliderVerts [i] [j];
					b = (j < localVertCount - 1) ? ferr2dtLegacyColliderVerts [i] [j + 1] : ferr2dtLegacyColliderVerts [i] [0];
					if (a == b) {
						// if vertex is found to be un-lined, set index of mapped segment arrays to return the next segment
						ferr2dtLegacyColliderSegments.Add (new List<KeyValuePair<int,int>>());
						currentMappedSegIndex = ferr2dtLegacyColliderSegments.Count - 1;
					}
				}
			}
			// Removes runs left empty, such as one opened after a loop's last vertex when its
			// closing edge has zero length.
			currentMappedSegIndex = 0;
			while (currentMappedSegIndex < ferr2dtLegacyColliderSegments.Count) {
				if (ferr2dtLegacyColliderSegments [currentMappedSegIndex].Count <= 0) {
					ferr2dtLegacyColliderSegments.RemoveAt (currentMappedSegIndex);
				} else {
					currentMappedSegIndex++;
				}
			}
		
			// Generate compound directions for all vertices in FPT EdgeCollider2D verts array
			ferr2dtLegacyColliderNominalDirections = new List<List<KeyValuePair<int,List<Ferr2DT_TerrainDirection>>>>(ferr2dtLegacyColliderVerts.Count);
			vertCount = ferr2dtLegacyColliderVerts.Count;
			for (int i = 0; i < vertCount; i++) {
				localVertCount = ferr2dtLegacyColliderVerts [i].Count;
				ferr2dtLegacyColliderNominalDirections.Add (new List<KeyValuePair<int, List<Ferr2DT_TerrainDirection>>>(localVertCount));
				for (int j = 0; j < localVertCount; j++) {
					a = ferr2dtLegacyColliderVerts [i] [j];
					b = (j < localVertCount - 1) ? ferr2dtLegacyColliderVerts [i] [j + 1] : ferr2dtLegacyColliderVerts [i] [0];
					if (a != b) {
						ferr2dtLegacyColliderNominalDirections [i].Add (new KeyValuePair<int,List<Ferr2DT_TerrainDirection>> (j, new List<Ferr2DT_TerrainDirection> () { Ferr2D_Path.GetDirection (b, a) }));
						Vector2 ab = (b - a).normalized;
						// A 45° edge, where |x| and |y| of its direction agree within 0.001, also
						// gets a direction computed from an equal-component vector, so either
						// classification can match; Contains keeps repeats out.
						if (Mathf.Abs(Mathf.Abs (ab.x) - Mathf.Abs (ab.y)) < 0.001f ) {
							Ferr2DT_TerrainDirection nominalNonEdgeDirection = Ferr2D_Path.GetDirection( new Vector2 (ab.x, (Mathf.Sign(ab.y) * Mathf.Abs(ab.x)) ), Vector2.zero);
							if (!ferr2dtLegacyColliderNominalDirections [i] [j].Value.Contains (nominalNonEdgeDirection) ) {
								ferr2dtLegacyColliderNominalDirections [i] [j].Value.Add (nominalNonEdgeDirection);
							}
						}
					} else {
						ferr2dtLegacyColliderNominalDirections [i].Add (new KeyValuePair<int,List<Ferr2DT_TerrainDirection>> (j, new List<Ferr2DT_TerrainDirection> () { Ferr2DT_TerrainDirection.None }));
					}
				}
			}
		}
	}
	
	void Update ()
	{
		// A paused stage freezes scrolling, the delay timer and damage.
		if (FPStage.state == FPStageState.STATE_PAUSED)
		{
			return;
		}

		//Scroll Textures
		if (textureScroll)
		{
			Vector2 offset;
			// Offsets accumulate on each material every frame; textureMaterial is filled in Start
			// only when a MeshRenderer is present.
			for (int i = 0; i < textureMaterial.Length; i++) {
				offset.x = textureMaterial [i].mainTextureOffset.x + textureScrollSpeed.x * FPStage.deltaTime;
				offset.y = textureMaterial [i].mainTextureOffset.y + textureScrollSpeed.y * FPStage.deltaTime;
				textureMaterial [i].SetTextureOffset ("_MainTex", offset);
			}
		}
		// delayTimer runs only after a touch or ForceDelayActivation has started the cycle.
		if (isDelayActivated) {
			delayTimer += FPStage.deltaTime;
		}

		bool damagePlayer = false;

		FPBaseObject obj = null;
		while (FPStage.ForEach(FPPlayer.classID, ref obj))
		{
			damagePlayer = false;
			FPPlayer player = (FPPlayer)obj;

			if (hbTouch.enabled) {
				if (FPCollision.CheckOOBB (obj, player.hbTouch, transform.position, 0.0f, false, transform.localScale, player.collisionLayer, hbTouch, false, false, false)) {
					damagePlayer = true;
				}
			} else {
				// PROCESS PLAYER'S TOUCH STATUS

				bool collisionEvaluationRequired = false;
				// Sensor checks run only when at least one face is armed; with all three flags
				// set, no sensor touch counts.
				if (!noFloorCheck || !noWallCheck || !noCeilingCheck) {
					// Ground sensors are 0–2 in the air or 0–4 on the ground. Wall sensors step by
					// 2 from 5 when facing left or from 6 otherwise, below 11. Roof sensors are
					// 11–13. A group is added only when this collider is its nearest hit.
					List<int> playerSensorIndices = new List<int> (8) ;
					if (player.colliderGround != null) {
						AddPlayerSensorIndicesToCheckedList (player, playerSensorIndices, 0, player.onGround ? 5 : 3, 1, player.onGround);
					}
					if (player.colliderWall != null) {
						AddPlayerSensorIndicesToCheckedList (player, playerSensorIndices, player.direction == FPDirection.FACING_LEFT ? 5 : 6 , 11, 2, player.onGround);
					}
					if (player.colliderRoof != null) {
						AddPlayerSensorIndicesToCheckedList (player, playerSensorIndices, 11, 14, 1, player.onGround);
					}
					RaycastHit2D hitSpike;
					int playerSensorIndicesCount = playerSensorIndices.Count;
					int localEvalLimit;
					Vector2 playerHitPoint;
					Vector2 playerHitNormal;
					Ferr2DT_TerrainDirection comparativePlayerHitDirection;
					Ferr2DT_TerrainDirection spikeHitDirection;
					int vIndexI, vIndexJ, totalTerrainConcaveSegments;
					int totalMappedFpts, segmentsInMappedFpt;
					int mappedFptVertContainI = -1;
					int mappedFptVertContainJ = -1;
					// Stops at the first sensor that lands on an armed face.
					for (int i = 0; !collisionEvaluationRequired && i < playerSensorIndicesCount; i++) {
						spikeHitDirection = Ferr2DT_TerrainDirection.None;
						hitSpike = player.collisionSensors[playerSensorIndices[i]].result [0];
						playerHitPoint = hitSpike.point - (Vector2)transform.position;
						playerHitNormal = hitSpike.normal;
						// With no normal in the hit, one is built from the sensor group:
						// sensorAngle (on ground only, wrapped below 180) plus 270 for ground, 180
						// for odd wall sensors or 90 for roof, then turned by 180°. E.g. on flat
						// ground a ground sensor gives 270 → 90 → normal (0,1), and an even wall
						// sensor gives 180 → (−1,0).
						if (hitSpike.normal == Vector2.zero) {
							float playerSensorAngle = player.onGround ? player.sensorAngle : 0.0f;
							if (playerSensorAngle >= 180) {
								playerSensorAngle -= 360;
							}
							if (0 <= playerSensorIndices [i] && playerSensorIndices [i] < 5) {
								playerSensorAngle += 270;
							} else if (5 <= playerSensorIndices [i] && playerSensorIndices [i] < 11) {
								if ((playerSensorIndices [i] & 1) == 1) {
									playerSensorAngle += 180f;
								}
							} else if (11 <= playerSensorIndices [i] && playerSensorIndices [i] < 14) {
								playerSensorAngle += 90f;
							}
							playerHitNormal = Quaternion.Euler (0,0,playerSensorAngle > 0.0f ? playerSensorAngle - 180f : playerSensorAngle + 180f) * Vector2.right;
						}
						// Rotating the normal 90° counter-clockwise gives the surface tangent,
						// whose direction class is compared with the stored edge directions.
						comparativePlayerHitDirection = Ferr2D_Path.GetDirection (
							Vector2.zero,
							new Vector2 (-playerHitNormal.y, playerHitNormal.x)
						);

						bool vertFound = false;
						bool segmentFound = false;
						// The first pass needs an edge whose stored directions include the hit's
						// direction and which contains the hit point; the second pass accepts any
						// edge containing the point.
						if (ferr2dtPathTerrain != null) {
							// This version now loops through the previously mapped FPT segments
							localEvalLimit = ferr2dtLegacyColliderNominalDirections.Count;
							totalMappedFpts = ferr2dtLegacyColliderVerts.Count;
							for (vIndexI = 0; !vertFound && vIndexI < localEvalLimit; vIndexI++) {
								totalTerrainConcaveSegments = ferr2dtLegacyColliderNominalDirections [vIndexI].Count;
								segmentsInMappedFpt = ferr2dtLegacyColliderVerts [vIndexI].Count;
								for (vIndexJ = 0; !vertFound && vIndexJ < totalTerrainConcaveSegments; vIndexJ++) {
									if (ferr2dtLegacyColliderNominalDirections [vIndexI] [vIndexJ].Value.Contains (comparativePlayerHitDirection)) {
										if (vIndexI < totalMappedFpts && vIndexJ < segmentsInMappedFpt) {
											if (CheckPointBelongingToLine (
												playerHitPoint,
												ferr2dtLegacyColliderVerts [vIndexI] [vIndexJ],
												(vIndexJ + 1 < segmentsInMappedFpt) ? ferr2dtLegacyColliderVerts [vIndexI] [vIndexJ + 1] : ferr2dtLegacyColliderVerts [vIndexI] [0]
							 )) {
												mappedFptVertContainI = vIndexI;
												mappedFptVertContainJ = vIndexJ;
												vertFound = true;
											}
										}
									}
								}
							}
							if (!vertFound) {
								localEvalLimit = ferr2dtLegacyColliderNominalDirections.Count;
								for (vIndexI = 0; !vertFound && vIndexI < localEvalLimit; vIndexI++) {
									totalTerrainConcaveSegments = ferr2dtLegacyColliderNominalDirections [vIndexI].Count;
									segmentsInMappedFpt = ferr2dtLegacyColliderVerts [vIndexI].Count;
									for (vIndexJ = 0; !vertFound && vIndexJ < totalTerrainConcaveSegments; vIndexJ++) {
										if (vIndexI < totalMappedFpts && vIndexJ < segmentsInMappedFpt) {
											if (CheckPointBelongingToLine (
											playerHitPoint,
											ferr2dtLegacyColliderVerts [vIndexI] [vIndexJ],
											(vIndexJ + 1 < segmentsInMappedFpt) ? ferr2dtLegacyColliderVerts [vIndexI] [vIndexJ + 1] : ferr2dtLegacyColliderVerts [vIndexI] [0]
										)) {
												mappedFptVertContainI = vIndexI;
												mappedFptVertContainJ = vIndexJ;
												vertFound = true;
											}
										}
									}
								}
							}
							// Runs are scanned in order, and the first and last Keys of a run
							// bound the loop index before its pairs are searched. The position of
							// the run holding the matched pair then indexes ferr2dtSegDirections,
							// and an out-of-range index falls back below.
							if (vertFound) {
								localEvalLimit = ferr2dtLegacyColliderSegments.Count;
								int vertMatchingMappedSegmentIndex = 0;
								int vertMatchingLegacyColliderFptIndex = 0;
								while (!segmentFound && vertMatchingMappedSegmentIndex < localEvalLimit) {
									totalTerrainConcaveSegments = ferr2dtLegacyColliderSegments [vertMatchingMappedSegmentIndex].Count;
									if (totalTerrainConcaveSegments > 0) {
										if (ferr2dtLegacyColliderSegments [vertMatchingMappedSegmentIndex] [0].Key <= mappedFptVertContainI
										&& mappedFptVertContainI <= ferr2dtLegacyColliderSegments [vertMatchingMappedSegmentIndex] [totalTerrainConcaveSegments - 1].Key
										) {
											for (vIndexJ = 0; !segmentFound && vIndexJ < totalTerrainConcaveSegments; vIndexJ++) {
												if (ferr2dtLegacyColliderSegments [vertMatchingMappedSegmentIndex] [vIndexJ].Key == mappedFptVertContainI) {
													if (ferr2dtLegacyColliderSegments [vertMatchingMappedSegmentIndex] [vIndexJ].Value == mappedFptVertContainJ) {
														segmentFound = true;
														continue;
													}
												}
											}
											if (!segmentFound) {
												vertMatchingLegacyColliderFptIndex++;
												vertMatchingMappedSegmentIndex++;
											}
											continue;
										}
									}
									vertMatchingLegacyColliderFptIndex++;
									vertMatchingMappedSegmentIndex++;
								}
								if (segmentFound) {
									if (0 <= vertMatchingLegacyColliderFptIndex  && vertMatchingLegacyColliderFptIndex < ferr2dtSegDirections.Count) {
										spikeHitDirection = ferr2dtSegDirections [vertMatchingLegacyColliderFptIndex];
									} else {
										segmentFound = false;
									}
								}
							}
							if (!vertFound || ! segmentFound) {
								// At this point, we can simply fallback to using the nominal directions of the spike collider's edge
								spikeHitDirection = comparativePlayerHitDirection;
							}
							// Top arms the floor check, Left or Right the wall check, and Bottom
							// the ceiling check.
							collisionEvaluationRequired = ! noFloorCheck && spikeHitDirection == Ferr2DT_TerrainDirection.Top
                                || ! noWallCheck && ( spikeHitDirection == Ferr2DT_TerrainDirection.Left || spikeHitDirection == Ferr2DT_TerrainDirection.Right )
                                || ! noCeilingCheck && spikeHitDirection == Ferr2DT_TerrainDirection.Bottom;
						} else {
							// Without a Ferr2D path, only the direction derived from the hit
							// normal is available.
							collisionEvaluationRequired = ! noFloorCheck && comparativePlayerHitDirection == Ferr2DT_TerrainDirection.Top
                                || ! noWallCheck && ( comparativePlayerHitDirection == Ferr2DT_TerrainDirection.Left || comparativePlayerHitDirection == Ferr2DT_TerrainDirection.Right )
                                || ! noCeilingCheck && comparativePlayerHitDirection == Ferr2DT_TerrainDirection.Bottom ;
						}
					}
				}
				if (collisionEvaluationRequired) {
					damagePlayer = true;
					// Warning on the touch that will start a delayed cycle: a short blue flash,
					// hitStun of at least 4 and the touch sound. The hbTouch path skips this.
					if (damageDelay > 0) {
						if (!isDelayActivated) {
							player.blueFlashTimer = 6;
							player.hitStun = Mathf.Max(player.hitStun,4);
							FPAudio.PlaySfx(sfxTouch);
						}
					}
				}
			}

			// PROCESS PLAYER'S TOUCH DAMAGE
			if (damagePlayer)
			{
				// With a delay, the first touching frame only starts the cycle and raises
				// DelayActivated. Later touches deal damage while delayTimer is inside the window,
				// with no invincibility check. Without a delay, damage needs invincibilityTime at
				// or below 0.
				if (damageDelay > 0) {
					//Generate Particle while warming up
					ParticleUpdate (player);
					if (isDelayActivated) {
						//Damage player if window opened
						if (damageDelay <= delayTimer && delayTimer <= damageDelay + damageDelayCooldown) {
							Damage (player);
						}
					} else {
						isDelayActivated = true;
						if (DelayActivated != null) {
							DelayActivated (this);
						}
					}
				} else if (player.invincibilityTime <= 0) {
					Damage(player);
				}
			}
		}

		// PROCESS OBJECT'S DELAY SEQUENCE
		if (isDelayActivated) {
			// E.g. damageDelay 60 and damageDelayCooldown 20 give damage from 60 to 80 and a reset
			// once the timer passes 110 (60 + 20 + 30). With a cooldown of 0, the reset comes as
			// soon as delayTimer passes damageDelay.
			if (delayTimer > damageDelay + (damageDelayCooldown > 0 ? damageDelayCooldown + damageDelayCooldownPeriod : 0)) {
				delayTimer = 0;
				soundPlayed = false;
				isDelayActivated = false;
			}
		}

		// AUDIO-VISUAL CLEANUP
		if (!soundPlayed && delayTimer >= damageDelay) {
			soundPlayed = true;
			FPAudio.PlaySfx (sfxDamageStart);
		}
	}

	private void OnDelayActivated_Self(SpikeTerrain spikeTerrain) {
	}

	/// <summary>
	/// Starts the cycle at a chosen timer value without raising DelayActivated; has no effect while
	/// a cycle is already running.
	/// </summary>
	public void ForceDelayActivation(float delayTimerForcedValue) {
		if (!isDelayActivated) {
			isDelayActivated = true;
			delayTimer = delayTimerForcedValue;
		}
	}
	
	/// <summary>
	/// 0 means idle, 1 means counting toward the window or cooling down after it, and 2 means
	/// inside the damage window, using the same bounds as Update.
	/// </summary>
	public byte DamageState()
	{
		if (isDelayActivated) {
			if (damageDelay <= delayTimer && delayTimer <= damageDelay + damageDelayCooldown) {
				return 2;
			} else {
				return 1;
			}
		} else {
			return 0;
		}
	}

	/// <summary>
	/// particleTimer is shared by every player touching this spike; each time it passes 2, one Dust
	/// spawns within ±24 x and ±32 y of the player and drifts upward.
	/// </summary>
	private void ParticleUpdate(FPPlayer playerClassRef) {
		particleTimer += FPStage.deltaTime;
		if (particleTimer > 2f) {
			particleTimer -= 2f;
			Vector2 offset = new Vector2 (UnityEngine.Random.Range (-24f, 24f), UnityEngine.Random.Range (-32f, 32f));
			Dust p = (Dust)FPStage.CreateStageObject (Dust.classID, playerClassRef.position.x + offset.x, playerClassRef.position.y + offset.y);
			p.velocity = new Vector2 (0, 3);
			p.scale = new Vector3 (1, 1, 1);
			p.xOffset = offset.x;
			p.yOffset = offset.y;
		}
	}


	/// <summary>
	/// Queues damage through healthDamage and damageType. With disintegratePlayer, a player with no
	/// shield, health at or below 0 and guardTime at most 15 is crushed.
	/// </summary>
	private void Damage(FPPlayer playerClassRef)
	{
		playerClassRef.damageType = element;
		playerClassRef.healthDamage += damage;
		
		if (disintegratePlayer)
		{
			if (playerClassRef.shieldHealth <= 0 && playerClassRef.health <= 0f && playerClassRef.guardTime <= 15) {
				playerClassRef.Action_Crush();
			}
		}
	}

	/// <summary>
	/// Scans sensors from start to end by increment and skips non-colliding ones, and also hits
	/// with fraction 0 when useCollisionFractionRestriction is set, to find the nearest hit
	/// distance. Only if this collider is among the hits at that distance are all sensors hitting
	/// it at exactly that distance added, and the count is returned. E.g. hits at 3 (this spike)
	/// and 2 (other ground) add nothing.
	/// </summary>
	protected int AddPlayerSensorIndicesToCheckedList(
		FPPlayer playerClassRef,
		List<int> playerSensorIndices,
		int start,
		int end,
		int increment,
		bool useCollisionFractionRestriction
	) {
		float minimumDistance = float.PositiveInfinity;
		bool needsIndividualCheck = false;

		RaycastHit2D sensor;
		int addedSensors = 0;
		for (int i = start; i < end; i+=increment) {
			if (!playerClassRef.collisionSensors [i].collision) {
				continue;
			}
			if (playerClassRef.collisionSensors [i].result.Length > 0) {
				sensor = playerClassRef.collisionSensors [i].result [0];
				if (!useCollisionFractionRestriction || sensor.fraction > 0) {
					if (minimumDistance > sensor.distance) {
						minimumDistance = sensor.distance;
						needsIndividualCheck = sensor.collider == collider;
					} else if (minimumDistance == sensor.distance) {
						needsIndividualCheck = needsIndividualCheck || sensor.collider == collider;
					}
				}
			}
		}
		if (needsIndividualCheck && minimumDistance < float.PositiveInfinity) {
			for (int i = start; i < end; i+=increment) {
				if (!playerClassRef.collisionSensors [i].collision) {
					continue;
				}
				if (playerClassRef.collisionSensors [i].result.Length > 0) {
					sensor = playerClassRef.collisionSensors [i].result [0];
					if (sensor.collider == collider && sensor.distance == minimumDistance) {
						playerSensorIndices.Add (i);
						addedSensors++;
					}
				}
			}
		}
		return addedSensors;
	}

	/// <summary>
	/// Tests whether point lies on the segment line1–line2. It must first fall inside the segment's
	/// bounding box grown by the tolerance. Then both halves must point along the line (normalized
	/// dot above 0.999, about 2.6°), unless the point is within the tolerance of that endpoint.
	/// E.g. line (10,0)–(0,0) accepts point (5,0.01) and rejects (5,0.5) at the box test.
	/// </summary>
	protected bool CheckPointBelongingToLine (Vector2 point, Vector2 line1, Vector2 line2) {
		if (line1 == line2) {
			// if points are equal, return an equality check between the line and point
			return point == line1;
		} else if (point == line1 || point == line2) {
			return true;
		}
		// if not equal, line is a segment
		// and will always contain 3 points
		// within 2 coordinates of 4-coord space:
		// line1.x <= point.x <= line2.x
		// line1.y <= point.y <= line2.y
		if (line1.x < line2.x) {
			if (point.x < line1.x - SINGLE_DotEqualityDistanceThreshold || line2.x + SINGLE_DotEqualityDistanceThreshold < point.x) {
				return false;
			}
		} else {
			if (point.x < line2.x - SINGLE_DotEqualityDistanceThreshold || line1.x + SINGLE_DotEqualityDistanceThreshold < point.x) {
				return false;
			}
		}

		if (line1.y < line2.y) {
			if (point.y < line1.y - SINGLE_DotEqualityDistanceThreshold || line2.y + SINGLE_DotEqualityDistanceThreshold < point.y) {
				return false;
			}
		} else {
			if (point.y < line2.y - SINGLE_DotEqualityDistanceThreshold || line1.y + SINGLE_DotEqualityDistanceThreshold < point.y) {
				return false;
			}
		}
		// lineDirection points from line2 toward line1, so both dots are positive only for a point
		// lying between the two ends.
		Vector2 lineDirection = (line1 - line2).normalized;
		float dot1 = Vector2.Dot (lineDirection, (line1 - point).normalized);
		float dot2 = Vector2.Dot (lineDirection, (point - line2).normalized);

		bool dot1EqualOrChecksOut = (dot1 > 0.999f
			|| dot1 > 0 && (Mathf.Abs (line1.x - point.x) <= SINGLE_DotEqualityDistanceThreshold
				&& Mathf.Abs (line1.y - point.y) <= SINGLE_DotEqualityDistanceThreshold));
		bool dot2EqualOrChecksOut = (dot2 > 0.999f
			|| dot2 > 0 && (Mathf.Abs (point.x - line2.x) <= SINGLE_DotEqualityDistanceThreshold
				&& Mathf.Abs (point.y - line2.y) <= SINGLE_DotEqualityDistanceThreshold));
		if (dot1EqualOrChecksOut && dot2EqualOrChecksOut) {
			return true;
		}
		return false;
	}
}
