using UnityEngine;

/// <summary>
/// Button icon showing the key bound to input. The prefab holds an FPHudDigit with the icon
/// frames (on itself or a child) and a child MenuText with a TextMesh for the key name; both are
/// filled by FPStage.ButtonGraphic from the binding in Controls. The graphic eases its scale toward
/// targetScale.
/// </summary>
public class MenuButtonGraphic : MonoBehaviour
{
	[HideInInspector] public WhichInput input;
	public Color color = Color.white;
	public int sortingOrder;
	public float targetScale = 1f;

	private FPHudDigit icon;
	private MenuText label;
	private TextMesh labelText;
	private Renderer labelRenderer;

	void Start()
	{
		icon = GetComponent<FPHudDigit>();
		if (icon == null)
		{
			icon = GetComponentInChildren<FPHudDigit>();
		}
		label = GetComponentInChildren<MenuText>();
		if (label != null)
		{
			labelText = label.GetComponent<TextMesh>();
			labelRenderer = label.GetComponent<Renderer>();
		}
	}

	void Update()
	{
		if (icon != null && label != null && labelText != null)
		{
			// Redrawn every frame so a binding changed in the controls menu shows at once.
			FPStage.ButtonGraphic(icon, label, labelText, GetBindingName());
		}

		if (icon != null && icon.GetRenderer() != null)
		{
			icon.GetRenderer().color = color;
			icon.GetRenderer().sortingOrder = sortingOrder;
		}
		if (labelRenderer != null)
		{
			// The key name is drawn over the icon.
			labelRenderer.sortingOrder = sortingOrder + 1;
		}

		float scale = (transform.localScale.x * 4f + targetScale) * 0.2f;
		transform.localScale = new Vector3(scale, scale, 1f);
	}

	/// <summary>
	/// Name of the keyboard binding for input, as the controls file stores it; "None" when no
	/// input is set.
	/// </summary>
	private string GetBindingName()
	{
		switch (input)
		{
			case WhichInput.UP: return Controls.buttons.up.primaryInput.ToString();
			case WhichInput.DOWN: return Controls.buttons.down.primaryInput.ToString();
			case WhichInput.LEFT: return Controls.buttons.left.primaryInput.ToString();
			case WhichInput.RIGHT: return Controls.buttons.right.primaryInput.ToString();
			case WhichInput.JUMP: return Controls.buttons.jump.primaryInput.ToString();
			case WhichInput.ATTACK: return Controls.buttons.attack.primaryInput.ToString();
			case WhichInput.SPECIAL: return Controls.buttons.special.primaryInput.ToString();
			case WhichInput.GUARD: return Controls.buttons.guard.primaryInput.ToString();
			case WhichInput.PAUSE: return Controls.buttons.pause.primaryInput.ToString();
		}
		return "None";
	}
}
