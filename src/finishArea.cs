using UnityEngine;

public class finishArea : MonoBehaviour
{
    void OnTriggerEnter(Collider other)
    {
        // Reaching the end of the route completes the mission.
        if (other.CompareTag("Player"))
            CarMain.missionsuccess = true;
    }
}
