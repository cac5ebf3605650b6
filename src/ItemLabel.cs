/*
 * Shows an item name in a spawned TextMesh with a scramble-in effect. Slots fill with random
 * capitals, one per time unit, and each slot turns into the real letter letterSpawnTime later.
 * Update rebuilds the text every frame in a reused StringBuilder. After 120 units, or after
 * RequestDestroy, it raises ItemLabelExpired and destroys both the text object and itself.
 */
using System;
using System.Text;
using UnityEngine;

public class ItemLabel : MonoBehaviour
{
	private void Start()
	{
		this.itemTextObj = UnityEngine.Object.Instantiate<GameObject>(this.itemTextPrefab);
		this.itemTextObj.transform.position = base.transform.position;
		this.textMesh = this.itemTextObj.GetComponent<TextMesh>();
		this.sbText = new StringBuilder(100);
		this.ItemLabelExpired += this.OnItemLabelExpired_Self;
	}

	private void Update()
	{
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
			// currentLetter counts the slots shown so far, one for each whole unit of endTimer.
			this.currentLetter = Mathf.Min((int)Mathf.Floor(this.endTimer), this.itemName.Length);
		}
		// Example: a 5-letter name, letterSpawnTime 2 and endTimer 3.5 give currentLetter 3 and 1
		// revealed letter. The text is the first real letter, two random capitals and two spaces.
		int revealedLetters = Mathf.Min(Mathf.Max(0, (int)Mathf.Floor(this.endTimer - this.letterSpawnTime)), this.itemName.Length);
		if (revealedLetters >= this.itemName.Length)
		{
			this.textMesh.text = this.itemName;
			return;
		}
		this.sbText.Remove(0, this.sbText.Length);
		if (revealedLetters > 0)
		{
			this.sbText.Append(this.itemName.Substring(0, revealedLetters));
		}
		for (int i = revealedLetters; i < this.currentLetter; i++)
		{
			this.sbText.Append(this.randomText[UnityEngine.Random.Range(0, this.randomText.Length)]);
		}
		if (this.currentLetter < this.itemName.Length)
		{
			// The space padding keeps the text as long as the full name while it builds.
			this.sbText.Append(new string(' ', this.itemName.Length - this.currentLetter));
		}
		this.textMesh.text = this.sbText.ToString();
	}

	public void RequestDestroy()
	{
		this.destroy = true;
	}

	private void OnItemLabelExpired_Self(ItemLabel itemLabel)
	{
	}

	[field: HideInInspector]
	public event Action<ItemLabel> ItemLabelExpired;

	public GameObject itemTextPrefab;

	[HideInInspector]
	public GameObject itemTextObj;

	private TextMesh textMesh;

	public string itemName;

	public float letterSpawnTime;

	private int currentLetter;

	private string randomText = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";

	private StringBuilder sbText;

	private float endTimer;

	private bool destroy;
}
