using System;
using System.Text;
using UnityEngine;

// Token: 0x020002D1 RID: 721
public class ItemLabel : MonoBehaviour
{
	// Token: 0x06001735 RID: 5941 RVA: 0x00083C80 File Offset: 0x00081E80
	private void Start()
	{
		this.itemTextObj = UnityEngine.Object.Instantiate<GameObject>(this.itemTextPrefab);
		this.itemTextObj.transform.position = base.transform.position;
		this.textMesh = this.itemTextObj.GetComponent<TextMesh>();
		this.sbText = new StringBuilder(100);
		this.ItemLabelExpired += this.OnItemLabelExpired_Self;
	}

	// Token: 0x06001736 RID: 5942 RVA: 0x00083CE8 File Offset: 0x00081EE8
	private void Update()
	{
		// On expiry the object is destroyed but this frame's update still runs, since Destroy
		// takes effect at the end of the frame.
		if (this.endTimer > 120f || this.destroy)
		{
			if (this.ItemLabelExpired != null)
			{
				this.ItemLabelExpired(this);
			}
			UnityEngine.Object.Destroy(this.itemTextObj.gameObject);
			UnityEngine.Object.Destroy(base.gameObject);
		}
		this.endTimer += FPStage.deltaTime;
		if (this.itemName.Length > 0 && this.currentLetter < this.itemName.Length)
		{
			// One letter slot opens per time unit; currentLetter is capped at the name length and
			// never goes back.
			this.currentLetter = Mathf.Min((int)Mathf.Floor(this.endTimer), this.itemName.Length);
		}
		// Real letters trail the opened slots by letterSpawnTime, and the slots in between show
		// random capital letters. Example: at time 5 with a spawn time of 3 there are 2 real and 3
		// random letters.
		int num = Mathf.Min(Mathf.Max(0, (int)Mathf.Floor(this.endTimer - this.letterSpawnTime)), this.itemName.Length);
		// An empty name takes this branch at once, so the display is simply the empty name.
		if (num >= this.itemName.Length)
		{
			this.textMesh.text = this.itemName;
			return;
		}
		this.sbText.Remove(0, this.sbText.Length);
		if (num > 0)
		{
			this.sbText.Append(this.itemName.Substring(0, num));
		}
		for (int i = num; i < this.currentLetter; i++)
		{
			this.sbText.Append(this.randomText[UnityEngine.Random.Range(0, this.randomText.Length)]);
		}
		if (this.currentLetter < this.itemName.Length)
		{
			// Unopened slots are padded with spaces so the text keeps its full width from the
			// start.
			this.sbText.Append(new string(' ', this.itemName.Length - this.currentLetter));
		}
		this.textMesh.text = this.sbText.ToString();
	}

	// Token: 0x06001737 RID: 5943 RVA: 0x00083EC4 File Offset: 0x000820C4
	public void RequestDestroy()
	{
		this.destroy = true;
	}

	// Token: 0x06001738 RID: 5944 RVA: 0x00083ED0 File Offset: 0x000820D0
	private void OnItemLabelExpired_Self(ItemLabel itemLabel)
	{
	}

	// Token: 0x140000B6 RID: 182
	// (add) Token: 0x06001739 RID: 5945 RVA: 0x00083ED4 File Offset: 0x000820D4
	// (remove) Token: 0x0600173A RID: 5946 RVA: 0x00083F0C File Offset: 0x0008210C
	[field: HideInInspector]
	public event Action<ItemLabel> ItemLabelExpired;

	// Token: 0x04000D2F RID: 3375
	public GameObject itemTextPrefab;

	// Token: 0x04000D30 RID: 3376
	[HideInInspector]
	public GameObject itemTextObj;

	// Token: 0x04000D31 RID: 3377
	private TextMesh textMesh;

	// Token: 0x04000D32 RID: 3378
	public string itemName;

	// Token: 0x04000D33 RID: 3379
	public float letterSpawnTime;

	// Token: 0x04000D34 RID: 3380
	private int currentLetter;

	// Token: 0x04000D35 RID: 3381
	private string randomText = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";

	// Token: 0x04000D36 RID: 3382
	private StringBuilder sbText;

	// Token: 0x04000D37 RID: 3383
	private float endTimer;

	// Token: 0x04000D38 RID: 3384
	private bool destroy;
}
