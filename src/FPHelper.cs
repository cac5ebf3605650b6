/*
 * Draws a hit box as four gizmo lines around the object's transform position, using the box's
 * left, right, top and bottom as offsets. A disabled box draws nothing.
 */
using UnityEngine;
using System.Timers;

public static class FPHelper {
	public static void DrawFPHitBox(FPBaseObject obj, FPHitBox box) {
		if (!box.enabled) {return;}
		
		Vector2 position = obj.transform.position;
		Vector2 dColli1 = new Vector2(position.x + box.left, position.y + box.top);
		Vector2 dColli2 = new Vector2(position.x + box.right, position.y + box.top);
		Vector2 dColli3 = new Vector2(position.x + box.left, position.y + box.bottom);
		Vector2 dColli4 = new Vector2(position.x + box.right, position.y + box.bottom);
		
		Gizmos.DrawLine(dColli1, dColli2);
		Gizmos.DrawLine(dColli2, dColli4);
		Gizmos.DrawLine(dColli4, dColli3);
		Gizmos.DrawLine(dColli3, dColli1);
	}
}
