/*
 * Turns the object each LateUpdate, and in the editor while gizmos draw, so its forward axis
 * points along -z, using tUp's up direction when set and worldUp otherwise.
 */
using UnityEngine;

public class SpriteBillboard : MonoBehaviour 
{
	public Transform tUp;
	public Vector3 worldUp = new Vector3(0.0f, 1.0f, 0.0f);
	
	void OnDrawGizmos ()
	{
		if (tUp == null)
		{
			transform.LookAt(transform.position + new Vector3(0.0f, 0.0f, -1.0f), worldUp);
		}
		else
		{
			transform.LookAt(transform.position + new Vector3(0.0f, 0.0f, -1.0f), tUp.up);
		}
	}
	
	void Start () 
	{
		
	}
	
	void LateUpdate () 
	{
		if (tUp == null)
		{
			transform.LookAt(transform.position + new Vector3(0.0f, 0.0f, -1.0f), worldUp);
		}
		else
		{
			transform.LookAt(transform.position + new Vector3(0.0f, 0.0f, -1.0f), tUp.up);
		}
	}
}
