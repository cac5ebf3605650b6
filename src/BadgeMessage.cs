using UnityEngine;

/// <summary>
/// Popup announcing an unlocked badge. FPSaveManager starts timer below zero to queue popups that
/// arrive together; the popup stays hidden until timer reaches 0, shows for 300 frames, then raises
/// BadgeTimerExpired once and removes itself.
/// </summary>
public class BadgeMessage : MonoBehaviour
{
	private const float DISPLAY_TIME = 300f;

	[HideInInspector] public int id;
	[HideInInspector] public float timer;
	public event System.Action<BadgeMessage> BadgeTimerExpired;

	private bool expired;
	private Renderer[] renderers;

	void Start()
	{
		renderers = GetComponentsInChildren<Renderer>();
		TextMesh nameText = GetComponentInChildren<TextMesh>();
		if (nameText != null)
		{
			nameText.text = FPSaveManager.GetBadgeName(id);
		}
	}

	void Update()
	{
		if (expired) return;

		timer += FPStage.deltaTime;
		for (int i = 0; i < renderers.Length; i++)
		{
			if (renderers[i] != null) renderers[i].enabled = (timer >= 0f);
		}

		if (timer >= DISPLAY_TIME)
		{
			expired = true;
			if (BadgeTimerExpired != null) BadgeTimerExpired(this);
			Destroy(gameObject);
		}
	}
}
