// Stand-in for the vehicle physics package that CarMain drives: only the members CarMain uses.
// The car moves through its own Rigidbody at plain constant rates; no wheels, tyres or engine model.
using UnityEngine;

public class CarControl : MonoBehaviour
{
	const float Acceleration = 4, Braking = 8, TopSpeed = 25, TurnPerSpeed = 3;

	/// <summary>1 forward, 0 neutral, -1 reverse.</summary>
	public int gearInput;
	public float steerInput, motorInput, brakeInput, handbrakeInput;

	public string getGear() => gearInput > 0 ? "D" : gearInput < 0 ? "R" : "N";

	void FixedUpdate()
	{
		float dt = Time.deltaTime;
		float speed = Mathf.Clamp(Vector3.Dot(rigidbody.velocity, transform.forward) + gearInput * motorInput * Acceleration * dt, -TopSpeed, TopSpeed);
		float slow = (brakeInput + handbrakeInput) * Braking * dt;
		speed = speed > 0 ? Mathf.Clamp(speed - slow, 0, speed) : Mathf.Clamp(speed + slow, speed, 0);
		// Degrees a second, in proportion to speed: a car at rest does not turn.
		float turn = steerInput * speed * TurnPerSpeed;
		transform.rotation = Quaternion.Euler(0, transform.eulerAngles.y + turn * dt, 0);
		rigidbody.angularVelocity = new Vector3(0, turn * Mathf.Deg2Rad, 0);
		rigidbody.velocity = transform.forward * speed;
	}
}

public class CarSettings : MonoBehaviour
{
	public bool externalInput, bypassABS;
}

public class CarCameras : MonoBehaviour
{
	public Transform CameraLookAtPoint;
	public bool showFixedCams;
}

/// <summary>Plays no sound; only follows the gear of its car.</summary>
public class CarSound : MonoBehaviour
{
	public int currentGear;
	void Update() { currentGear = GetComponent<CarControl>().gearInput; }
}

public class CarTelemetry : MonoBehaviour
{
	public CarControl Target;
}

public class CameraControl : MonoBehaviour
{
	public Transform Target, Target2;
}
