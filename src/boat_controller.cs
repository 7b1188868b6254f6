using UnityEngine;

public class boat_controller : MonoBehaviour
{
    public float speed = 1;
    public float turnSpeed = 1;
    public float sideFriction = .5f;
    public bool controllable = false;

    public Vector2 leanStrength;
    public Vector2 leanSpring;
    public Vector2 leanFriction;

    Rigidbody rb;
    public Transform leanObject;
    Vector2 lean;
    Vector2 leanVel;

    public AudioSource bumpAudio;

    public float bumpSoundMult = 0.01f;
    public float bumpSoundMax = 1;

    // Start is called before the first frame update
    void Start()
    {
        rb = GetComponent<Rigidbody>();
    }

    // FixedUpdate is called once per physics step
    void FixedUpdate()
    {
        if(controllable) {
            float y = Input.GetAxis("Vertical");
            rb.AddForce(transform.forward * y * speed);

            float x = Input.GetAxis("Horizontal");
            rb.AddTorque(Vector3.up * x * turnSpeed);

            // Pushes against the sideways part of the local velocity so the boat keeps to its
            // heading instead of drifting.
            rb.AddForce(-transform.right * transform.InverseTransformDirection(rb.velocity).x * sideFriction);

            // Spring toward the target lean set by the input. Roll follows steering and pitch
            // follows throttle.
            leanVel.y += (x * leanStrength.y - lean.y) * leanSpring.y * Time.deltaTime;
            leanVel.x += (y * leanStrength.x - lean.x) * leanSpring.x * Time.deltaTime;
            // Scales the lean velocity by leanFriction each step, so components below 1 damp it
            // and 1 or more never settle.
            leanVel = Vector2.Scale(leanVel, leanFriction);

            lean += leanVel;

            leanObject.localRotation = Quaternion.Euler(lean.x, 0, lean.y);
            
        }
    }

    private void OnCollisionEnter(Collision col)
    {
        // Ignores tiny contact impulses so resting contact or scraping stays silent.
        if(col.impulse.magnitude > 0.1f)
        {
            bumpAudio.volume = Mathf.Min(col.impulse.magnitude * bumpSoundMult, bumpSoundMax);
            bumpAudio.Play();
        }
    }
}
