using UnityEngine;
using System.Collections;

public class checkpoints : MonoBehaviour
{
    public float originalWidth = 1024f; // define here the original resolution 
    public float originalHeight = 768f; // you used to create the GUI contents 
    public Vector3 scale;

    public Transform playerTransform;

    public GUIStyle style;
    public bool text = false;
    public float xpos = 0;

    void Start()
    {
        style.fontSize = 40;
        style.normal.textColor = Color.red;
    }

    void OnTriggerEnter(Collider other)
    {
        // Both the entering collider and playerTransform must carry the Player tag, and this gate
        // must be the current checkpoint.
        if (other.CompareTag("Player") && playerTransform.tag == "Player" && transform == playerTransform.GetComponent<player>().checkPointArray[player.currentCheckpoint])
        {

            text = true;
            xpos = 0;

            // Steps the shared index and wraps to 0 after the last gate; with 3 gates it runs
            // 0,1,2,0 and currentLap rises on each step from 0 to 1.
            if (player.currentCheckpoint + 1 < playerTransform.GetComponent<player>().checkPointArray.Length)
            {
                if (player.currentCheckpoint == 0)
                    player.currentLap++;
                player.currentCheckpoint++;

            }
            else
                player.currentCheckpoint = 0;

            visualAid();
        }
    }

    /// <summary>
    /// Dims every gate to alpha 0.2 first, then raises the current one to 0.8; in the other order
    /// the current gate would end up dimmed.
    /// </summary>
    public virtual void visualAid()
    {
        foreach (Transform obj in playerTransform.GetComponent<player>().checkPointArray)
        { var newColor = obj.renderer.material.color; newColor.a = 0.2f; obj.renderer.material.color = newColor;

        }
        {
            var newColor = playerTransform.GetComponent<player>().checkPointArray[player.currentCheckpoint].renderer.material.color;
            newColor.a = 0.8f;
            playerTransform.GetComponent<player>().checkPointArray[player.currentCheckpoint].renderer.material.color = newColor;
        }
    }



    //Show on screen that you reached a checkpoint
    void OnGUI()
    {
        scale.x = Screen.width / originalWidth; // calculate hor scale 
        scale.y = Screen.height / originalHeight; // this one the vert scale
        scale.z = 1;
        var svMat = GUI.matrix; // save current matrix
        // substitute matrix - only scale is altered from standard
        GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, scale);
        if (text)
        {
            // Grows 2 design pixels per GUI call, so the label slides down while shown.
            xpos += 2;
            GUI.Label(new Rect((originalWidth / 2) - 150, (originalHeight / 2) - 100 + xpos, 300, 200), "Checkpoint Cleared", style);
            // A new coroutine starts on every GUI call while text is true; the first one to
            // finish, 3 seconds later, hides the label.
            StartCoroutine(FadeOutAfterTime(3));
        }
        GUI.matrix = svMat; // restore matrix
    }

    IEnumerator FadeOutAfterTime(float time)
    {
        yield return new WaitForSeconds(time);
        text = false;
    }

}
