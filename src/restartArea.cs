/*
 * Returns any Player-tagged collider that enters this trigger to the recorded start position.
 */
using UnityEngine;

public class restartArea : MonoBehaviour
{
    void OnTriggerEnter(Collider other)
    {
        if (!other.CompareTag("Player"))
            return;
        // This keeps the body from carrying its old motion.
        other.rigidbody.velocity = Vector3.zero;
        other.transform.position = player.startPos;

    }
}
