/*
 * Follows the target rigidbody with the offset it had on enable, leading it by velLook times its
 * velocity.
 */
using UnityEngine;

public class camera_controller : MonoBehaviour
{
    public Rigidbody targetRb;
    Vector3 offset;
    public float velLook;
    public float speedFac = 0.1f;


    private void OnEnable()
    {
        Camera.main.depthTextureMode = DepthTextureMode.Depth;

        offset = transform.position - targetRb.transform.position;
    }

    void FixedUpdate()
    {
        // Closes the fraction speedFac of the remaining gap each physics step; with 0.1, a 10 m
        // gap shrinks by 1 m.
        transform.position += (targetRb.transform.position + targetRb.velocity * velLook + offset - transform.position) * speedFac;
    }
}
