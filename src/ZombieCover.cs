using UnityEngine;

/// <summary>
/// Empty component; all of its behaviour comes from other scripts.
/// </summary>
public class ZombieCover : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
}
