using UnityEngine;

public class camera : MonoBehaviour
{
    public Transform followObj;


    // Update is called once per frame
    void Update()
    {
        // Turns to face followObj every frame without moving.
        transform.LookAt(followObj);
    }
}
