/*
 * Every 0.1 seconds shows or hides its mesh at even odds and turns it to a random heading about
 * the vertical.
 */
using UnityEngine;

public class ripplemaker : MonoBehaviour
{
    MeshRenderer rc;
    Vector3 startPos;
    // Start is called before the first frame update
    void Start()
    {
        rc = GetComponent<MeshRenderer>();
        InvokeRepeating("SlowUpdate", 0, 0.1f);
        startPos = transform.position;
    }

    void SlowUpdate() {
        rc.enabled = Random.value < 0.5f;
        transform.rotation = Quaternion.LookRotation(Vector3.up, 
            new Vector3(Random.value, 0, Random.value));

        // Jitters by 0 to 1 on x and z, half a unit below the start position.
        transform.position = startPos + new Vector3(Random.value, 0, Random.value) -Vector3.up*0.5f;
    }
}
