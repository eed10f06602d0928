/*
 * Counts this object's collisions in a static counter that Awake and Start reset to zero for each
 * scene.
 */
using UnityEngine;


[System.Serializable]
public class Collision_counter : MonoBehaviour
{
	public static int collidecounter;
	public GUIStyle style;
	
	public void Awake()
	{
		collidecounter = 0;
	}

	
	public void Start ()
	{
		collidecounter = 0;
	}
	
	
	public void OnCollisionEnter (Collision collision)
	{
		collidecounter++;
	}
	
	
	public void OnGUI ()
	{
	}	
}
