/*
 * Selects a dialog line by ID and lists which characters it applies to.
 */
using System;

[Serializable]
public class DialogCall
{
	public int ID;

	public bool[] characters = new bool[4];
}
