using UnityEngine;
using System.Collections;

//attach with any object of the scene
public class Timer : MonoBehaviour

{
    /// <summary>
    /// GUI rects are laid out for 1024x768; OnGUI scales them to the screen, so at 2048x1536
    /// everything draws twice as large.
    /// </summary>
    private float originalWidth = 1024f; // define here the original resolution 
    private float originalHeight = 768f; // you used to create the GUI contents 
    private Vector3 scale;
    public GUISkin skin;
 	public static int displayMinutes;
  public static int displaySeconds;
 	public static int displayFractionSeconds;
    public string timerText;
    public float timer;
 	public static float playTime;
    public GUIStyle timerStyle;
    public Texture timeTexture;
 	public bool ticTic;
    public AudioClip tik;
 	

    // Use this for initialization
 	void Start()
    {
 		ticTic = false;
        //set timeScale to 1 to make sure the game starts normaly
 		Time.timeScale = 1f;
    }

 	void Update()
    {
        // decrease timer every second
        if (CarMain.startTimer == true && timer >= 0)
        {
            // Counts down only while CarMain.startTimer is set; the >= 0 check stops it one frame
            // after it goes negative.
            timer -= Time.deltaTime;
            playTime += Time.deltaTime;
            Debug.Log(playTime);
        
        }
    }
    void OnGUI()
    {
        scale.x = Screen.width / originalWidth; // calculate hor scale
        scale.y = Screen.height / originalHeight; // this one the vert scale
        scale.z = 1;
 		Matrix4x4 svMat = GUI.matrix; // save current matrix
                                      // substitute matrix - only scale is altered from standard
 		GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, scale);
        GUI.skin = skin;
 		// "{0:00}" rounds to a whole number with two digits, so 4.6 shows as "05".
 		timerText = string.Format("{0:00}",timer); 
        GUI.DrawTexture(new Rect(0, 100, 163, 75), timeTexture);
        GUI.Label(new Rect(80, 127, 200, 64), timerText , timerStyle);
 

 		// ticTic lets only one tick coroutine run at a time; the coroutine clears it after 1
 		// second, giving one tick per second under 5.
 		if (timer < 5 && ticTic == false)
 		{
 			ticTic = true;
 			StartCoroutine (TimeTicToc());
 		}

 		// Raised on every GUI pass once the timer is negative.
 		if (timer < 0)
 			CarMain.missionfailed = true;

        GUI.matrix = svMat; // restore matrix
    }

 	IEnumerator TimeTicToc()
 	{
         // After a success ticTic stays true, so no further ticks start.
         if (CarMain.missionsuccess == false)
         {
            audio.PlayOneShot(tik);
            yield return new WaitForSeconds(1.0f);
            ticTic = false;
        }
 	}

}
