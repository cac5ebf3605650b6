/*
 * Component holding only data: a parent world-map menu, an integer ID and the FPMap shown.
 */
using UnityEngine;
#pragma warning disable 0618

public class FPMapScreen : MonoBehaviour
{
    public MenuWorldMap parentMenu;
    public int parentID;
    public FPMap map;
}
