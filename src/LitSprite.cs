using UnityEngine;

/// <summary>
/// Copies the parent sprite onto a child on layer 29 so it is drawn into the lighting pass.
/// </summary>
public class LitSprite : MonoBehaviour {

	//References
	public SpriteRenderer parentSprite;
	public bool useChildSpriteGameObject;
	public SpriteRenderer childSprite;
    
	[Header("Settings for child sprite")]
	public ChildColorSettings childColorSetting = ChildColorSettings.UseChildColor;
	public enum ChildColorSettings{
		UseChildColor,      			//Use the color that the sprite renderer brought
		CopyParentColor,				//Follow parent renderer's color
		OverrideColor,					//Override with a desired color
	}
	public ChildMaterialSettings childMaterialSetting = ChildMaterialSettings.UseChildMaterial;
	public enum ChildMaterialSettings
    {
		UseChildMaterial,				//Use the material that the sprite renderer brought	
		CopyParentMaterial,				//Follow parent renderer's material
		OverrideMaterial,				//Override with a desired material
    }
	public Material childMaterialOverride;
	
	public ChildSortingOrderSettings childSortingOrderSetting = ChildSortingOrderSettings.UseChildSortingOrder;
	public enum ChildSortingOrderSettings
    {
		UseChildSortingOrder,			//Use the sorting order layer that the sprite renderer brought
		CopyParentSortingOrder,			//Follow parent rendere's sorting order
		OverrideSortingOrder,			//Override with a desired sorting order
    }
	public int parentSortingOrderOffset;
	public int childSortingOrderOverride;
	public Color childColorOverride = Color.white;

	void Start()
	{
		// With no lighting target the component removes itself and makes no child.
		if (FPCamera.stageCamera.lightingTarget == null)
		{
			enabled = false;
			Destroy(this);
			return;
		}
		if (parentSprite == null)
		parentSprite = this.GetComponent<SpriteRenderer>();
		// A child is created unless an existing one is both requested and assigned.
		if (!useChildSpriteGameObject || childSprite == null)
        {
			GameObject tempSpriteHolder = new GameObject(gameObject.name + " - LitSprite target");
			tempSpriteHolder.transform.parent = this.transform;
			tempSpriteHolder.transform.localPosition = Vector3.zero;
			tempSpriteHolder.transform.localScale = new Vector3(1,1,1);
			tempSpriteHolder.layer = 29;
			childSprite = tempSpriteHolder.AddComponent<SpriteRenderer>();
		}

		childSprite.sprite = parentSprite.sprite;
		ApplyChildRendererSettings();

	}
	void Update()
	{
		// Only the sprite is synced each frame; colour, material and sorting are applied once in
		// Start.
		childSprite.sprite = parentSprite.sprite;
	}
	void ApplyChildRendererSettings()
    {
		if (childSprite == null)
        {
			return;
        }
        
		//Apply child color
		if (childColorSetting == ChildColorSettings.CopyParentColor)
        {
			childSprite.color = parentSprite.color;
        }
		else if(childColorSetting == ChildColorSettings.OverrideColor)
        {
			childSprite.color = childColorOverride;
        }

		//Apply child material
		if (childMaterialSetting == ChildMaterialSettings.CopyParentMaterial)
        {
			childSprite.material = parentSprite.material;
        }
		else if (childMaterialSetting == ChildMaterialSettings.OverrideMaterial)
        {
			childSprite.material = childMaterialOverride;
        }

		//Apply child sorting order
		if (childSortingOrderSetting == ChildSortingOrderSettings.CopyParentSortingOrder)
        {
			// The offset applies only when copying the parent's order.
			childSprite.sortingOrder = parentSprite.sortingOrder + parentSortingOrderOffset;
        }
		else if (childSortingOrderSetting == ChildSortingOrderSettings.OverrideSortingOrder)
        {
			childSprite.sortingOrder = childSortingOrderOverride;
        }
    }
}
