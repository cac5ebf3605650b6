using UnityEngine;

/// <summary>
/// Fills static arrays at Awake, so other objects must not read them before this has run in the
/// scene.
/// </summary>
public class FPResources : MonoBehaviour {

	// Indexes for each resource list

	// The materials.
	public const int MATERIAL_DEFAULT = 0;
	public const int MATERIAL_FLASH = 1;
	public const int MATERIAL_PLAYERHIT = 2;
	public const int MATERIAL_PLAYERHIT2 = 3;
	public const int MATERIAL_LOWFLASH = 4;
	public const int MATERIAL_ADD = 5;
	public const int MATERIAL_OUTLINE = 6;
	public const int MATERIAL_STENCIL = 7;
	public const int MATERIAL_FLASH_UI = 8;

	/// <summary>
	/// The length must stay one past the largest MATERIAL_ index; adding an index without growing
	/// the array throws at load.
	/// </summary>
	public static Material[] material = new Material[9];

	// The animator controllers.
	public const int ANIMATOR_CAROL = 0;
	public const int ANIMATOR_BIKECAROL = 1;
	public const int ANIMATOR_BIGWAVE = 2;

	/// <summary>
	/// Three entries, one per ANIMATOR_ index.
	/// </summary>
	public static RuntimeAnimatorController[] animator = new RuntimeAnimatorController[3];

	// The prefabs for each one of the sprite children.
	public const int CHILDSPRITE_ICEBLOCK = 0;
	public const int CHILDSPRITE_ICEBLOCKBACK = 1;
	public const int CHILDSPRITE_RUNE = 2;
	public const int CHILDSPRITE_TALKBUBBLE = 3;
	public const int CHILDSPRITE_TALKNEW = 4;

	/// <summary>
	/// Five entries, one per CHILDSPRITE_ index.
	/// </summary>
	public static FPChildSprite[] childSprite = new FPChildSprite[5];

	// The tags for tile collision.
	public static readonly string STR_TAG_TERRAINSOLID = "Terrain Solid";
	public static readonly string STR_TAG_TERRAINPLATFORM = "Terrain Platform";
	public static readonly string STR_TAG_TERRAINNONE = "Terrain None";

	// Element constants for regular enemies.
	public const int ELEMENT_WOOD = 0;
	public const int ELEMENT_EARTH = 1;
	public const int ELEMENT_WATER = 2;
	public const int ELEMENT_FIRE = 3;
	public const int ELEMENT_METAL = 4;

	// This is used so that objects that are squashed the exact number of (deltaTime * speed)
	// won't be squashed and set back down to normal, if the str value is too low.
	// Also used to check if any sprite's squash is lower than this value and so should reset it completely.
	public const float SINGLE_EPSILON = 0.001f;

	public const int LANGUAGE_NONE = 0;
	public const int LANGUAGE_ENGLISH = 1;


	void Awake() {

		// Resources.Load returns null for an asset missing from a Resources folder, so a wrong
		// name leaves a null entry.
		material[MATERIAL_DEFAULT] = Resources.Load<Material>("MatDefault");
		material[MATERIAL_FLASH] = Resources.Load<Material>("MatFlash");
		material[MATERIAL_PLAYERHIT] = Resources.Load<Material>("MatPlayerHit");
		material[MATERIAL_PLAYERHIT2] = Resources.Load<Material>("MatPlayerHit2");
		material[MATERIAL_LOWFLASH] = Resources.Load<Material>("MatLowFlash");
		material[MATERIAL_ADD] = Resources.Load<Material>("MatAdd");
		material[MATERIAL_OUTLINE] = Resources.Load<Material>("MatOutline");
		material[MATERIAL_STENCIL] = Resources.Load<Material>("MatStencilDraw");
		material[MATERIAL_FLASH_UI] = Resources.Load<Material>("MatFlashUI");

		// The "as" cast leaves the entry null, with no exception, if the asset is missing or has
		// another type.
		animator[ANIMATOR_CAROL] = Resources.Load("Carol Animator") as RuntimeAnimatorController;
		animator[ANIMATOR_BIKECAROL] = Resources.Load("Carol Bike Animator") as RuntimeAnimatorController;
		animator[ANIMATOR_BIGWAVE] = Resources.Load("BigWave") as RuntimeAnimatorController;

		childSprite[CHILDSPRITE_ICEBLOCK] = Resources.Load<FPChildSprite>("IceBlock");
		childSprite[CHILDSPRITE_ICEBLOCKBACK] = Resources.Load<FPChildSprite>("IceBlockBack");
		childSprite[CHILDSPRITE_RUNE] = Resources.Load<FPChildSprite>("Rune");
		childSprite[CHILDSPRITE_TALKBUBBLE] = Resources.Load<FPChildSprite>("TalkBubble");
		childSprite[CHILDSPRITE_TALKNEW] = Resources.Load<FPChildSprite>("TalkNew");
	}

}
