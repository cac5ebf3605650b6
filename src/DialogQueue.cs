using System;
using UnityEngine;

// Token: 0x0200033A RID: 826
[Serializable]
public class DialogQueue
{
	// Token: 0x04000F44 RID: 3908
	public bool active;

	// Token: 0x04000F45 RID: 3909
	public string name;

	// Token: 0x04000F46 RID: 3910
	public string text;

	// Token: 0x04000F47 RID: 3911
	public Sprite portrait;

	// Token: 0x04000F48 RID: 3912
	public AudioClip audio;

	// Token: 0x04000F49 RID: 3913
	public float lengthOffset;
}
