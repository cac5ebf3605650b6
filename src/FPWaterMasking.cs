/*
 * Works in edit mode as well as play mode, driven by inspector checkboxes: each Update acts on any
 * flag that is set and clears it. Mask creation scans the scene for objects whose name contains
 * any listed substring, that sit no higher than maxDistanceAboveWaterLine above this object, and
 * that carry a SpriteRenderer. It pushes each one back along z, shifts its sorting order, and
 * parents to it a copy of its sprite drawn with a stencil material. Mask destruction undoes this
 * through the sprites, orderStorage and objCount fields, which must stay index-aligned.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class FPWaterMasking : MonoBehaviour
{
    [Header("MASKED OBJECTS")]
    public List<string> objects;

    public bool createMasks = false;
    public bool destroyMasks = false;

    [Header("SHADOW EFFECT")]
    public GameObject shadow;

    private bool spawnedShadowTexture = false;
    private GameObject shadowObj = null;
    public bool spawnShadowTexture = false;
    public bool destroyShadowTexture = false;

    private Material mat;
    private int objCount = 0;

    public int orderLayerShift = -5;
    public int maxDistanceAboveWaterLine = 128;

    List<GameObject> sprites = new List<GameObject>();
    public List<GameObject> masks = new List<GameObject>();
    List<int> orderStorage = new List<int>();

    private void Update()
    {
        // Creation runs only while no masks exist; if masks are present, createMasks stays set
        // until they are destroyed.
        if (createMasks == true && masks.Count == 0)
        {
            this.AddMasks();
            createMasks = false;
        }

        if (destroyMasks == true && masks.Count != 0)
        {
            this.DestroyMasks();
            destroyMasks = false;
        }

        if (spawnShadowTexture == true && spawnedShadowTexture == false)
        {
            this.SpawnShadowTexture();
            spawnShadowTexture = false;
        }
        if (destroyShadowTexture == true && spawnedShadowTexture == true)
        {
            this.DestroyShadowTexture();
            destroyShadowTexture = false;
        }
    }

    private void AddMasks()
    {
        // Earlier masks are removed and their sprites restored before rescanning, so a sprite is
        // never pushed back or re-sorted twice.
        DestroyMasks();

        mat = (Material)Resources.Load("MatStencilMask", typeof(Material));

        GameObject[] allObjects = FindObjectsOfType<GameObject>();
        // Example: with this object at y = 100 and the default 128, only objects with y at or
        // below 228 qualify.
        float objectLimit = transform.position.y + maxDistanceAboveWaterLine;
        objCount = 0;
        foreach (GameObject go in allObjects)
        {
            foreach (string str in objects)
            {
                if (go.name.Contains(str))
                {
                    // The Contains check stops an object that matches two listed substrings from
                    // being added twice, which would apply its z and order shift twice.
                    if (go.transform.position.y <= objectLimit && sprites.Contains(go) == false && go.GetComponent<SpriteRenderer>() != null)
                    {
                        sprites.Add(go);
                        objCount++;
                    }
                }
            }
        }
        foreach (GameObject spr in sprites)
        {
            //Move Object to The Water Surface Level
            spr.transform.Translate(new Vector3(0, 0, 1f));

            SpriteRenderer srnd = spr.GetComponent<SpriteRenderer>();
            // The original order is stored at the same index as the sprite in sprites, so
            // DestroyMasks can restore it by position.
            orderStorage.Add(srnd.sortingOrder);
            srnd.sortingOrder += orderLayerShift;

            //Create Mask GameObject
            GameObject mask = new GameObject();
            mask.transform.position = spr.transform.position;
            mask.transform.rotation = spr.transform.rotation;
            mask.layer = spr.layer;
            mask.transform.parent = spr.transform;
            // The mask is parented first and then moved -0.5 along its own z. That places it half
            // a unit in front of the sprite, which was itself pushed +1.
            mask.transform.Translate(new Vector3(0, 0, -.5f));
            mask.tag = "WaterMask";

            //Add SpriteRenderer to Mask Object
            SpriteRenderer mr = mask.AddComponent<SpriteRenderer>();
            mr.material = mat;
            mr.sprite = srnd.sprite;
            // The mask copies the already shifted order, so it sorts level with its sprite.
            mr.sortingOrder = srnd.sortingOrder;

            masks.Add(mask);
        }
        Debug.Log("Generated " + sprites.Count + " Masks");
    }

    private void DestroyMasks()
    {
        if (masks.Count > 0)
        {
            foreach (GameObject mask in masks)
            {
                DestroyImmediate(mask);
            }
        }
        masks.Clear();
        // Each sprite is moved -1 in z to undo the +1 from AddMasks, and its stored sortingOrder
        // is restored from the entry at the same index.
        if (objCount > 0)
        {
            for (int i = 0; i < objCount; i++)
            {
                sprites[i].transform.Translate(new Vector3(0, 0, -1f));
                SpriteRenderer srnd = sprites[i].GetComponent<SpriteRenderer>();
                srnd.sortingOrder = orderStorage[i];
            }
        }
        sprites.Clear();
        orderStorage.Clear();
        objCount = 0;
    }

    private void SpawnShadowTexture()
    {
        //Move Shadow to the surface level
        FPWaterSurface surf = GetComponent<FPWaterSurface>();
        shadowObj = Instantiate(shadow, transform.position, transform.rotation);
        shadowObj.transform.parent = transform;
        // Requires an FPWaterSurface on this object. With the default surfaceSize of 12, the
        // shadow moves 6 units down in local space.
        shadowObj.transform.Translate(new Vector3(0, -surf.surfaceSize / 2));

        spawnedShadowTexture = true;
    }

    private void DestroyShadowTexture()
    {
        DestroyImmediate(shadowObj);
        spawnedShadowTexture = false;
    }

    /// <summary>
    /// Walks obj's descendants depth-first and appends each one that has a SpriteRenderer to
    /// sprites. Nested children are added before their parent.
    /// </summary>
    private void GetChildren(GameObject obj)
    {
        if (transform.childCount == 0)
            return;

        foreach (Transform child in obj.transform)
        {
            if (child.childCount > 0)
            {
                GetChildren(child.gameObject);
            }
            if (child.GetComponent<SpriteRenderer>() != null)
            {
                sprites.Add(child.gameObject);
            }
        }
    }
}
