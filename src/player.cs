/*
 * Moves the player's rigidbody from input and keeps the ordered checkpoint list, with the static
 * current checkpoint, lap and start position read by the checkpoint and restart scripts. Awake and
 * Start both reset the checkpoint alpha and record the start position.
 */
using UnityEngine;

public class player : MonoBehaviour
{
    public Transform[] checkPointArray;
    public static int currentCheckpoint;
    public static int currentLap;
    public static Vector3 startPos;

    private int moveMultiplier = 8;


    //*** AWAKE METHOD ***
    void Awake()
    {
        currentCheckpoint = 0;
        currentLap = 0;

        foreach (Transform obj in checkPointArray)
        { var newColor = obj.renderer.material.color; newColor.a = 0.2f; obj.renderer.material.color = newColor;
        
        }




        // An empty checkPointArray makes this index throw.
        var newColor1 = checkPointArray[0].renderer.material.color;
        newColor1.a = 0.8f;
        checkPointArray[0].renderer.material.color = newColor1;

        startPos = transform.position;
    }


    void Start()
    {

        foreach (Transform obj in checkPointArray)
        { var newColor = obj.renderer.material.color; newColor.a = 0.2f; obj.renderer.material.color = newColor;
       
        }



    
        var newColor1 = checkPointArray[0].renderer.material.color;
        newColor1.a = 0.8f;
        checkPointArray[0].renderer.material.color = newColor1;

        startPos = transform.position;
    }

    void FixedUpdate()
    {
        // Each axis runs from -1 to 1 and is scaled by 8, so full right input pushes 8 along x
        // every physics step.
        rigidbody.AddForce(Input.GetAxis("Horizontal") * moveMultiplier, 0, Input.GetAxis("Vertical") * moveMultiplier);
    }




}
