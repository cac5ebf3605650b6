/*
 * Keeps the window at zero scale until stage objects are registered, then grows both axes by 0.035
 * per frame (scaled by stage delta time), capping at 1, and activates the scene object once the
 * window is full size.
 */
using UnityEngine;


public class MenuGlobeCommercial : MonoBehaviour
{
    [Header("Prefabs")]
    public PlayerDialog dialogBox;
    public FPDialog dialogSystem;
    public int dialogOffset;
    public GameObject window;
    public GameObject scene;

    // Use this for initialization
    void Start()
    {
        // Z stays 1 so that only X and Y animate; Update's growth starts from this collapsed size.
        window.transform.localScale = new Vector3(0f, 0f, 1f);
    }

    // Update is called once per frame
    void Update()
    {
        // Can the code run?
        if (!FPStage.objectsRegistered)
        {
            return;
        }

        if (window.transform.localScale.x < 1f)
        {
            window.transform.localScale = new Vector3(Mathf.Min(window.transform.localScale.x + 0.035f * FPStage.deltaTime, 1f),
                                                      Mathf.Min(window.transform.localScale.y + 0.035f * FPStage.deltaTime, 1f),
                                                      1f);
            // This check sits inside the growth branch, so the scene is activated only on the
            // frame the scale reaches 1. At a delta time of 1 that takes 29 frames (29 × 0.035 =
            // 1.015, clamped to 1).
            if (window.transform.localScale.x >= 1f)
            {
                scene.SetActive(true);
            }
        }
    }
}
