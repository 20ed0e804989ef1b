/*
 * On each left click, casts a 2D ray through the cursor and logs when the first collider hit has
 * the same name as this object.
 */
using UnityEngine;

public class RayCastButton : MonoBehaviour {

	void Update () {

		if (Input.GetMouseButtonDown(0)) 
		{
			CastRay();
		}
	}
	void CastRay()
	{
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit2D hit  = Physics2D.Raycast(ray.origin,ray.direction,Mathf.Infinity);
		if ( hit ) 
		{
			if (hit.collider.gameObject.name == gameObject.name) {
                Debug.Log("Clicked sucessfully !");
			}
		}
	}
}
