using UnityEngine;
[AddComponentMenu("Camera-Control/Smooth Follow")]
public class SmoothFollow : MonoBehaviour
{
    // The target we are following
    public Transform target;
    // The distance in the x-z plane to the target
    public float distance = 10.0f;
    // the height we want the camera to be above the target
    public float height = 5.0f;
    public float heightDamping = 2.0f;
    public float rotationDamping = 3.0f;
    void Awake()
    {

    }

    public float distancenew = 10.0f;
    public float xSpeed = 250.0f;
    public float ySpeed = 120.0f;
    public int yMinLimit = -20;
    public int yMaxLimit = 80;

    private float x = 0.0f;
    private float y = 0.0f;

    // Update is called once per frame
    void Update()
    {
        // cammove picks the mode: true orbits here in Update, false follows in LateUpdate.
        if (CarMain.cammove)
        {
            // Adds 0.5 degrees per frame, so the orbit speed depends on frame rate: at 60 fps a
            // full circle takes 12 seconds.
            x += 0.5f;

            // Fixed 42-degree pitch; the camera sits distance units back along this rotation.
            Quaternion rotation = Quaternion.Euler(42, x, 0);
            Vector3 position = rotation * new Vector3(0.0f, 0.0f, -distance) + target.position;

            transform.rotation = rotation;
            transform.position = position;
        }




    }
    void LateUpdate()
    {
        if (!CarMain.cammove)
        {

            // Early out if we don't have a target
            if (!target)
                return;

            // Calculate the current rotation angles
            var wantedRotationAngle = target.eulerAngles.y;
            var wantedHeight = target.position.y + height;

            var currentRotationAngle = transform.eulerAngles.y;
            var currentHeight = transform.position.y;

            // Damp the rotation around the y-axis
            currentRotationAngle = Mathf.LerpAngle(currentRotationAngle, wantedRotationAngle, rotationDamping * Time.deltaTime);

            // Damp the height
            currentHeight = Mathf.Lerp(currentHeight, wantedHeight, heightDamping * Time.deltaTime);

            // Convert the angle into a rotation
            var currentRotation = Quaternion.Euler(0, currentRotationAngle, 0);

            // Set the position of the camera on the x-z plane to:
            // distance meters behind the target

            transform.position = target.position;
            // Starts from the target and backs off along the damped heading, so only heading and
            // height lag; the horizontal distance is always exactly distance.
            transform.position -= currentRotation * Vector3.forward * distance;

            // Set the height of the camera

            transform.position = new Vector3(transform.position.x, currentHeight, transform.position.z);

            // Always look at the target
            transform.LookAt(target);
        }
    }
}
