using UnityEngine;

public class busCollider : MonoBehaviour {

	public AudioClip bussound;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	void OnCollisionEnter(Collision col){

		
		// Only objects tagged exactly "Obstecle" fail the mission.
		if(col.gameObject.tag == "Obstecle"){

			CarMain.missionfailed = true;
            audio.PlayOneShot(bussound);
            Debug.Log ("MAMMAMA");

        }
	}
    
	
}
