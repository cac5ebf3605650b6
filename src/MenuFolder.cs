/*
 * Serializable folder data: an icon renderer with off and on sprites, tab renderers, content
 * objects and a current index.
 */
using UnityEngine;
using System;

[Serializable]
public class MenuFolder {

    public SpriteRenderer icon;
    public Sprite         iconOff;
    public Sprite         iconOn;
    public SpriteRenderer[] folderTabs;
    public GameObject[]      content;

    [HideInInspector]
    public byte currentFolder;
}
