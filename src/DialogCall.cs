using System;

// Token: 0x02000331 RID: 817
[Serializable]
public class DialogCall
{
	// Token: 0x04000F2F RID: 3887
	public int ID;

	// Token: 0x04000F30 RID: 3888
	public bool[] characters = new bool[4];
}
