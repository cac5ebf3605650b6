/*
 * Declares serializable data classes with no methods. An FPMap holds an array of FPMapLocation,
 * and each location carries an FPMapRequirement and an FPMapPointer. FPMapDialog, FPCutscene and
 * FPMapRequirementChanger keep event data keyed by integer IDs, story flags and map and location
 * indices. Because the classes are [Serializable], Unity can store their public fields with the
 * objects that use them.
 */
using System;
using UnityEngine;
#pragma warning disable 0618

#region World Map Objects

//Locations and players can now stand on a 2D grid within a map
[Serializable]
public class FPMapLocation
{
    public MenuText icon;
    public FPMapLocationType type;

    public FPMapRequirement requirements;

    public FPMapPointer pointers;

    /// <summary>
    /// The four neighbour fields start at -1 instead of the int default of 0.
    /// </summary>
    public int up = -1;
    public int down = -1;
    public int left = -1;
    public int right = -1;
}

[Serializable]
public class FPMapRequirement
{
    public int self;
    public int up;
    public int down;
    public int left;
    public int right;

    public bool skipIfLocked;
    public int skipUp;
    public int skipDown;
    public int skipLeft;
    public int skipRight;

    public bool dontDrawCorners;
}

[Serializable]
public class FPMapPointer
{
    public int stageID;

    public int mapID;

    public int locationID;

    public FPPowerup hudChestItem;

    /// <summary>
    /// Starts at -1, unlike the other integer fields in this class, which default to 0.
    /// </summary>
    public int hudVinylID = -1;
}

[Serializable]
public class FPMapDialog
{
    public int sceneID;

    public int disableAtStoryFlag;

    public int storyFlagValue;

    public DialogCall[] dialogSequence;
}

[Serializable]
public class FPMap
{
    public GameObject mapObj;
    public float mapHeight;
    public AudioClip music;
    public Sprite roadDot;
    public Sprite roadCorner;

    public FPMapLocation[] locations;

    [Header("Map Vehicle")]
    public Sprite[] vehicle;
    public int[] vehicleLocations;  //STORES THE VEHICLE LOCATIONS
    public bool waterVehicle;
    public AudioClip sfxVehicle;

    [Header("Map Scenery")]
    public GameObject[] unparentIfActive;
}

#endregion

#region World Map Events

[Serializable]
public class FPCutscene
{
    public string name;

    public int sceneID;

    public DialogCall[] dialogSequence;

    public int[] requiredStoryFlags;

    public int[] deactivateAtFlag;

    public int requiredMap;

    public int requiredLocation;
}

[Serializable]
public class FPMapRequirementChanger
{
    public string name;

    public int storyFlag;


    public int storyFlagValue;

    public int mapToChange;
    public int locationToChange;

    /// <summary>
    /// A whole FPMapRequirement object, so a changer carries a value for every requirement field,
    /// not just the ones it alters.
    /// </summary>
    public FPMapRequirement newRequirements;
}


#endregion
