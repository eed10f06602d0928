/*
 * Runs one level of a tilt-steered driving game on a phone. It turns on-screen pedal touches and
 * the device's tilt into gear, motor and brake inputs for the selected car, and it draws the
 * mission, pause, completed and failed dialogs. Awake resets the static flags that other scripts
 * share, and Start records the level reached and selects the startup car. Update sends input to
 * the car only while gameover is false, and OnGUI flips the flags when buttons are pressed. Other
 * scripts set missionsuccess or missionfailed, and OnGUI then scores the time into stars; the
 * adstatus flag lets an interstitial ad show, then is cleared.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class CarMain : MonoBehaviour
{
	/// <summary>
	/// Sets the defaults. Values saved on the component in the scene replace them when Unity
	/// deserializes it.
	/// </summary>
	public CarMain()
	{
		originalWidth = 1024.0f;
		originalHeight = 768.0f;
		savedlevel = 1;
		timestauts = true;
		reverseRequiresStop = true;
		slowTime = 0.25f;
		guiEnabled = true;
	}


	/// <summary>
	/// Static, so the value is shared by every instance and survives scene loads. While true,
	/// Update ignores the pedals, and it stays true until the mission start button is pressed.
	/// </summary>
	public static bool gameover = true;
	public static bool vol = true;
	public float originalWidth;	
	public float originalHeight;
	public Vector3 scale;	
	public int savedlevel;
	public int level;
	private float startTime;
	public float twostartime;
	public float threestartime;
	public Texture zeroStarGUI;
	public Texture oneStarGUI;
	public Texture twoStarGUI;
	public Texture threeStarGUI;
	private bool finished;
	public bool timestauts;
	public static bool cammove = false;
	public float elapsedtime;
	public GameObject arrow;
	public static bool start;
	public static bool startTimer = false;
	public static bool pause = false;
	public static bool resume;
	public static bool missionfailed = false;
	public static bool missionsuccess = false;	
	public Texture pausetext;
	public GUIStyle empty;
	public GUIStyle btnstyle;
	/// <summary>
	/// Compared against squared speeds, raw speeds and pedal values in SendInput alike.
	/// </summary>
	private static float GEARSPEEDMIN = 0.2f;
	public AudioClip btnaudio;
	/// <summary>
	/// Holds a boxed bool, so it is tested with object.Equals rather than as a bool.
	/// </summary>
	public static object adstatus;
	public Texture missionhint;   //Mission of each level
	public GUIStyle startbtn;  //Start button - mission
	public Texture pausedtext; //Pause menu
	public Texture completedtext; //Mission Completed
	public Texture failedtext; //Mission Falied
	public GUIStyle homebtn; //Main menu button for all dialogs
	public GUIStyle resumebtn; //Resume button - Pause
	public GUIStyle restartbtn; //Restart button - Pause, complete,falied
	public GUIStyle nextbtn; //Next button - complete
	public bool waiting = false;

	public CarControl[] Cars;
	public int startupCar = 0;
	public CameraControl MainCamera;
	public Light MainLight;
	public bool reverseRequiresStop = true;
	public Rigidbody Payload;
	public float slowTime = 0.25f;
	public bool showHelp = false;
	public bool guiEnabled = true;
	public GUIStyle BigTextStyle;
	public GUIStyle TextStyle;
	public GUIStyle BoxStyle;
	public GUISkin guiSkin;
	
	private int m_currentCar;
	private CarControl m_Car;
	private CarTelemetry m_CarTelemetry;
	private CarSettings m_CarSettings;
	private CarCameras m_CarCameras;
	private CarSound m_CarSound;
	private CarControl m_SecondaryCar;
	
	public Texture2D[] btn_accelerator;
	public Texture2D[] btn_brake;
	public GUITexture accelerator;
	public GUITexture brake;
	
	public static float steerValue = 0;
	public static float forwardValue =0;
	public static float reverseValue = 0;
	public GUIStyle textshown;
	public string s;
	/// <summary>
	/// Carries the gear-change arming state between frames through the return value of SendInput.
	/// </summary>
	private bool m_bBrakeRelease = false;
	public bool horizontalOrientation;
	private GoogleMobileAdsDemoScript GoogleAds;
	
	public CarControl getSelectedCar(){
		return Cars[m_currentCar];
	}
	
	
	public void Awake ()
	{
		HeyzapAds.start("YOUR_HEYZAP_PUBLISHER_ID", HeyzapAds.FLAG_NO_OPTIONS);	
		GoogleAds = (GoogleMobileAdsDemoScript)GetComponent("GoogleMobileAdsDemoScript");
		GoogleMobileAdsDemoScript.RequestInterstitial();
		// Statics keep their values across Application.LoadLevel, so every reload clears the state
		// left by the previous run here.
		forwardValue = 0;
        reverseValue = 0;
		gameover = true;
		startTimer = false;
		timestauts = true;
		cammove = false;
		start = true;
		// The pause menu's restart reloads while the time scale is still 0, so the game would
		// start frozen without this.
		Time.timeScale = 1;
		adstatus = true;
		pause = false;
		resume = true;
		missionfailed = false;
		missionsuccess = false;
		
	}
		
	public void Start(){
		PlayerPrefs.SetInt("missionFailed",0);
		CarMain.cammove = false;
		level = Application.loadedLevel;
		savedlevel = PlayerPrefs.GetInt("LastLevel");
		CheckLevel();
		m_CarTelemetry = GetComponent(typeof(CarTelemetry)) as CarTelemetry;
		
		m_currentCar = startupCar;
		// Clamps only the upper end: with startupCar 3 and two cars, index 1 is selected.
		if (m_currentCar>=Cars.Length) m_currentCar = Cars.Length-1;
		
		SelectCar(Cars[m_currentCar]);		
	}
	
	
	
	
	public void Update ()
	{
		if(!gameover)
		{		
			if(Input.touchCount>0)
			{
				foreach(Touch touch in Input.touches)
				{
					// A pedal latches. A held, motionless touch sets it to 1 and swaps in the
					// pressed texture, and only a touch ending over the same button sets it back
					// to 0.
					if(touch.phase== TouchPhase.Stationary && accelerator.HitTest(touch.position))
					{	
						accelerator.texture = btn_accelerator[1];
               					forwardValue = 1;							
						
					}
					else if(touch.phase== TouchPhase.Ended && accelerator.HitTest(touch.position))
					{
						accelerator.texture = btn_accelerator[0];
               					forwardValue = 0;
					}
										
					if(touch.phase== TouchPhase.Stationary && brake.HitTest(touch.position))
					{	
						brake.texture = btn_brake[1];
               					reverseValue = 1;
					}
					else if(touch.phase== TouchPhase.Ended && brake.HitTest(touch.position))
					{
						brake.texture = btn_brake[0];
               					reverseValue = 0;
					}
					
				}
				
			}
			// Steering comes from sideways tilt in g, roughly -1 to 1 when the phone is turned
			// fully left or right.
			steerValue = Input.acceleration.x;
			
			
			
			
			
			
			// When the car's settings mark input as external, this script leaves the car's
			// controls alone.
			if (!m_CarSettings.externalInput)
				m_bBrakeRelease = SendInput(m_Car, reverseRequiresStop, m_bBrakeRelease);
			}
			
		// Escape, the Android back key, quits even during dialogs or pause.
		if (Input.GetKeyDown(KeyCode.Escape))
		{			
			Application.Quit();
			return;	
		}
	}	
		
	
	public void SelectCar(CarControl Car)
	{
		// On the first call there is no current car, so this block is skipped. After that, the old
		// car becomes the secondary car, and the camera's second target takes the old car's
		// look-at point.
		if (m_Car)
		{		
			MainCamera.Target2 = m_CarCameras.CameraLookAtPoint;
			m_SecondaryCar = m_Car;
		}
		m_Car = Car;
		// The new car must carry CarSettings and CarCameras, because both are used right below
		// without a null check.
		m_CarSettings = (CarSettings)m_Car.GetComponent(typeof(CarSettings));
		m_CarCameras = (CarCameras)m_Car.GetComponent(typeof(CarCameras));	
		m_CarSound = (CarSound)m_Car.GetComponent(typeof(CarSound));
		
		if (MainCamera)
			MainCamera.Target = m_Car.transform;
		m_CarCameras.showFixedCams = true;
		m_CarSettings.bypassABS = false;
		
		if (m_CarTelemetry)
			m_CarTelemetry.Target = Car;
	}
	
	
	
	/// <summary>
	/// Reads the static pedal and steer values and writes the car's inputs. The caller must pass
	/// back the returned arming flag on the next frame.
	/// </summary>
	public static bool SendInput(CarControl Car, bool reverseRequiresStop, bool brakeRelease)
	{
		float handbrake = Mathf.Clamp(Input.GetAxis("Jump"), 0.0f, 1.0f);
		
		// Gearbox traits
		float velocity = Vector3.Dot(Car.rigidbody.velocity, Car.transform.forward);
		float lateralVelocity = Vector3.Dot(Car.rigidbody.velocity, Car.transform.right);
		float angularvelocity = Car.rigidbody.angularVelocity.magnitude;
		float sqrVelocity = velocity * velocity;
		lateralVelocity *= lateralVelocity;
		
		float motor = 0.0f;
		float brake = 0.0f;
		
		if (reverseRequiresStop)
		{
			// Squared speed below 0.2 means under about 0.447 m/s. Stopped with both pedals up,
			// the gearbox drops to neutral and arms the next gear choice.
			if (sqrVelocity<GEARSPEEDMIN && forwardValue ==0 && reverseValue==0)
			{
				brakeRelease = true;
				Car.gearInput = 0;
			}
			
			if (brakeRelease)
				if(sqrVelocity<GEARSPEEDMIN)
				{
					if (reverseValue > 0) 
						Car.gearInput = -1;
					if (forwardValue > 0)
						Car.gearInput = 1;
				}
				else if (lateralVelocity<GEARSPEEDMIN&&angularvelocity<GEARSPEEDMIN)
				{ 
					if(velocity>0 && Car.gearInput <= 0)
					{
						if(forwardValue > 0 || reverseValue > 0) Car.gearInput = 1;
					}
					if (velocity < 0 && Car.gearInput >= 0)
					{
						if(forwardValue > 0 || reverseValue > 0) Car.gearInput = -1;
					}
				}
			
			// In reverse the pedals swap roles: the brake button drives and the accelerator
			// brakes.
			if (Car.gearInput<0)				
			{
				motor = reverseValue;
				brake = forwardValue;
			}
			 else
			 {
			 	motor = forwardValue;
				brake = reverseValue;
			 }
			// Any braking disarms gear changes until the next full stop with both pedals released.
			if (brake > 0) brakeRelease = false;
		}
		
		else
		{
			// Without the stop rule the gear follows speed and pedals every frame. In the last
			// three cases the gear is set, but motor and brake stay 0.
			if (velocity>GEARSPEEDMIN)
			{				
				Car.gearInput = 1;
				motor = forwardValue;
				brake = reverseValue;
			}
			else if(velocity<=GEARSPEEDMIN && reverseValue>GEARSPEEDMIN)
			{
				Car.gearInput = -1;
				motor = reverseValue;
				brake = 0.0f;
			}
			else if(forwardValue>GEARSPEEDMIN && reverseValue <= 0)
			{
				Car.gearInput = 1;
				motor = forwardValue;
				brake = 0.0f;
			}
			else  if(forwardValue > GEARSPEEDMIN) Car.gearInput = 1;
			else if(reverseValue > GEARSPEEDMIN) Car.gearInput = -1;
			else Car.gearInput = 0;
	
		brakeRelease=false;
		
		}
		// Write values to car
		Car.steerInput = steerValue;
		Car.motorInput = motor;
		Car.brakeInput = brake;
		Car.handbrakeInput = handbrake;
				
		return brakeRelease;
	}
	
	/// <summary>
	/// Converts screen fractions to pixels; on a 1024-wide screen, x 0.25 gives 256.
	/// </summary>
	Rect ScrRect(float x, float y, float wd, float ht)
	{
		return new Rect(x*Screen.width, y*Screen.height, wd*Screen.width, ht*Screen.height);
	}
	
	/// <summary>
	/// GUIStyle objects are shared, so the text colour is swapped in only for this label and then
	/// restored.
	/// </summary>
	void GUIBoxedText(Rect pos, string text, GUIStyle textStyle, Color textColor)
	{
		GUI.Box(pos, string.Empty);
		Color col = textStyle.normal.textColor;
		textStyle.normal.textColor = textColor;
		GUI.Label(pos, text, textStyle);
		textStyle.normal.textColor = col;
	}
	
	public void OnGUI ()
	{
		// Every dialog is laid out for 1024x768. On a 2048x1536 screen the scale is 2, so a rect
		// at (170,120) is drawn at (340,240).
		scale.x = Screen.width/originalWidth; // calculate hor scale
		scale.y = Screen.height/originalHeight; // calculate vert scale
		scale.z = 1;
		var svMat = GUI.matrix; // save current matrix
		// substitute matrix - only scale is altered from standard
		GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, scale);
		
		// Started on every GUI event, but the waiting flag lets only the first run hide the
		// briefing.
		StartCoroutine(WaitToShowDialog());
		
		if(start)
		{
			GUI.DrawTexture(new Rect(170,120,690,450),missionhint);
			GUI.Label(new Rect(257,300,100,20),s,textshown);
			if(GUI.Button(new Rect(430,430,200,100),"",startbtn))
			{
				// Clearing gameover lets Update feed input, and startTime is what the star score
				// is measured from.
				gameover = false;
				startTimer=true;
				start = false;
				startTime = Time.time;
				if(PlayerPrefs.GetInt("music") == 1)
					this.audio.PlayOneShot(btnaudio);
			}
		}
		
		else
		{
			GUI.skin = guiSkin;
			
			CarControl m_Car = getSelectedCar();
			Rect gaugeRect = ScrRect(0.25f,0.89f,0.35f,0.2f);
			// Speed in m/s from the forward and sideways velocity components: 10 m/s shows 36
			// (km/h) and 22 mph.
			float vel = new Vector2(Vector3.Dot(m_Car.rigidbody.velocity, m_Car.transform.forward), Vector3.Dot(m_Car.rigidbody.velocity, m_Car.transform.right)).magnitude;
			GUI.Label(new Rect(gaugeRect.x, gaugeRect.y, 70, 40), string.Format("{0:0.}", (vel*3.6f)),BigTextStyle);
			// The gear shown comes from the sound component when present, otherwise from
			// gearInput. Reverse is white, forward grey and neutral green.
			if (m_CarSound)
			{
			int gear = m_CarSound.currentGear;
			string gearText;
			if (gear>0)
				gearText = gear.ToString();
			else if (gear<0)
				gearText = "R";
			else
				gearText = "N";			
			GUI.Label(new Rect(gaugeRect.x, gaugeRect.y+42, 70, 40), string.Format("{0:0.} mph", (vel*2.237f)),TextStyle);
			GUIBoxedText(new Rect(gaugeRect.x-40,gaugeRect.y+6,55, 50),gearText,BoxStyle,(gear<0)?Color.white:((gear>0)?new Color(0.6f,0.6f,0.6f):new Color(0,0.5f,0)));
			}
			else
			{
				int gear = m_Car.gearInput;
				GUI.Label(new Rect(gaugeRect.x, gaugeRect.y+42, 70, 40), string.Format("{0:0.} mph", (vel*2.237f)),TextStyle);
				GUIBoxedText(new Rect(gaugeRect.x-40,gaugeRect.y+6,55, 50),m_Car.getGear(),BoxStyle,(gear<0)?Color.white:((gear>0)?new Color(0.6f,0.6f,0.6f):new Color(0,0.5f,0)));
			}		
			
			// The pause button is shown only while running, with no mission result yet.
			if(resume == true && missionfailed == false && missionsuccess == false)
			if(GUI.Button(new Rect(originalWidth - 150,90,120,120),pausetext,empty))
			{
				if(PlayerPrefs.GetInt("music") == 1)
					this.audio.PlayOneShot(btnaudio);
				gameover = true;
				// A time scale of 0 freezes physics and scaled timers, and gameover stops pedal
				// input.
				Time.timeScale = 0;
				resume = false;
				pause = true;
			}
			
			if(pause)
			{
				GUI.DrawTexture(new Rect(originalWidth/2-414,originalHeight/2-300,828,500),pausedtext);
				
				if(GUI.Button(new Rect(originalWidth/2-170,originalHeight/2-170,370,100),"",resumebtn))
				{
					gameover = false;
					if(PlayerPrefs.GetInt("music") == 1)
						this.audio.PlayOneShot(btnaudio);
					Time.timeScale = 1;
					resume = true;
					pause = false;
				}
				
				if(GUI.Button(new Rect(originalWidth/2-170,originalHeight/2-55,370,100),"",restartbtn))
				{

					if(PlayerPrefs.GetInt("music") == 1)
						this.audio.PlayOneShot(btnaudio);
					Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Large);
					Handheld.StartActivityIndicator();
					
					Application.LoadLevel(Application.loadedLevel);
					
				}
				
				if(GUI.Button(new Rect(originalWidth/2-170,originalHeight/2+60,370,100),"",homebtn))
				{
					if(PlayerPrefs.GetInt("music") == 1)
						this.audio.PlayOneShot(btnaudio);
					Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Large);
					Handheld.StartActivityIndicator();
					Time.timeScale = 1;
					Application.LoadLevel("Menu");
					
					
				}
				// The interstitial shows on the first frame the pause dialog is drawn while
				// adstatus is still true.
				if(object.Equals(CarMain.adstatus, true))
				{
					HZInterstitialAd.show();
					adstatus = false;
				}
			}
			
			
		if(missionsuccess)
		{
			// These run on every frame the dialog is shown, but timestauts lets the elapsed time
			// be taken only once.
			gameover = true;
			Destroy(arrow);
			cammove = true;
			
			finished = true;
			GUI.DrawTexture(new Rect(originalWidth/2-414,originalHeight/2-300,828,500),completedtext);
		if(finished)
		{
			startTimer = false;
			if (timestauts)
			{	
				elapsedtime = Time.time - startTime;
				timestauts = false;
				
			}
			Debug.Log("start time "+startTime);
			Debug.Log("elapsed time "+elapsedtime);
			
			// Fewer seconds earn more stars: with 60 and 90 as thresholds, 75 s gives two stars
			// and 95 s gives one.
			if(elapsedtime < threestartime)
				GUI.DrawTexture(new Rect(originalWidth/2-159,originalHeight/2-190,300,80),threeStarGUI);
			else if(elapsedtime < twostartime && elapsedtime > threestartime)
				GUI.DrawTexture(new Rect(originalWidth/2-159,originalHeight/2-190,300,80),twoStarGUI);
			else
				GUI.DrawTexture(new Rect(originalWidth/2-159,originalHeight/2-190,300,80),oneStarGUI);
			
		}
			
			if(GUI.Button(new Rect(350,310,318,76),"",nextbtn))
			{
				if(PlayerPrefs.GetInt("music") == 1)
					this.audio.PlayOneShot(btnaudio);
				// After Level12 play wraps to Level1; otherwise it loads the next build index.
				if(Application.loadedLevelName == "Level12")
				{
					Time.timeScale = 1;
					Application.LoadLevel("Level1");
					
				}
				else
				{
					Time.timeScale = 1;
					Application.LoadLevel(Application.loadedLevel+1);
				}
				
			}
			
			
			
			if(GUI.Button(new Rect(350,395,318,76),"",restartbtn))
			{
				if(PlayerPrefs.GetInt("music") == 1)
					this.audio.PlayOneShot(btnaudio);
				Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Large);
				Handheld.StartActivityIndicator();
				Time.timeScale = 1;
				Application.LoadLevel(Application.loadedLevel);
			
			}
			
			
			if(GUI.Button(new Rect(350,480,318,76),"",homebtn))
			{
				if(PlayerPrefs.GetInt("music") == 1)
					this.audio.PlayOneShot(btnaudio);
				Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Large);
				Handheld.StartActivityIndicator();
				Time.timeScale = 1;
				Application.LoadLevel("Menu");
			}
			if(object.Equals(CarMain.adstatus, true))
			{
				GoogleMobileAdsDemoScript.ShowInterstitial();
				adstatus = false;
			}
		}
		
		if(missionfailed)
		{
			gameover = true;
			cammove = true;
			Destroy(arrow);
			// Re-set every frame, so play stays frozen until a button reloads a scene.
			Time.timeScale = 0;
			
			GUI.DrawTexture(new Rect(originalWidth/2-414,originalHeight/2-300,828,500),failedtext);
			if(GUI.Button(new Rect(originalWidth/2-140,originalHeight/2-80,318,76),"",restartbtn))
			{
				if(PlayerPrefs.GetInt("music") == 1)
					this.audio.PlayOneShot(btnaudio);
				Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Large);
				Handheld.StartActivityIndicator();
				Time.timeScale = 1;
				Application.LoadLevel(Application.loadedLevel);
				
			}
			
			
			
			
			if(GUI.Button(new Rect(originalWidth/2-140,originalHeight/2+50,318,76),"",homebtn))
			{
				if(PlayerPrefs.GetInt("music") == 1)
					this.audio.PlayOneShot(btnaudio);
				Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Large);
				Handheld.StartActivityIndicator();
				Time.timeScale = 1;
				Application.LoadLevel("Menu");
			}
			// The failure ad appears only once Timer.playTime has reached 15.
			if(Timer.playTime >= 15 && missionfailed == true && object.Equals(adstatus, true))
			{
				GoogleMobileAdsDemoScript.ShowInterstitial();
				adstatus = false;
			}
		}
		
		}
		// Restores the matrix saved at the start of this method, so GUI drawn afterwards is not
		// scaled.
		GUI.matrix = svMat;
	}
	
	/// <summary>
	/// Only raises the stored progress. With LastLevel 5, replaying level 3 keeps 5, and a missing
	/// key reads as 0.
	/// </summary>
	public void CheckLevel()
	{			
		if(level > savedlevel)
			PlayerPrefs.SetInt("LastLevel",level);
	}
	
	/// <summary>
	/// Hides the briefing for two seconds once per component. WaitForSeconds uses scaled time, so
	/// it stalls while the time scale is 0.
	/// </summary>
	public IEnumerator WaitToShowDialog()
	{
		if(!waiting)
		{
			waiting = true;
			start = false;
			yield return new WaitForSeconds(2);
			start = true;
		}
	}
	
}
