/*
 * Spawns count copies of the cow prefab as children, placed in a row, each with a random width and
 * a random forward velocity. ExecuteInEditMode lets OnRenderObject move and animate them in the
 * editor as well as in play. Setting reset rebuilds the herd on the next render call.
 */
using UnityEngine;

[ExecuteInEditMode]
public class cow_herd : MonoBehaviour
{
    public bool reset = false;
    public GameObject cow;
    public int count;
    public float speed;
    public float animSpeed;
    public float time;
    GameObject[] instances = { };
    Vector3[] vels = { };
    Material mat;


    // Start is called before the first frame update
    void Start()
    {
        Reset();
    }

    void Reset() {
        mat = cow.transform.GetChild(0).GetComponent<Renderer>().sharedMaterial;
        // Children are destroyed from the last index down, so removing one never shifts an index
        // still to be visited.
        for(int i = transform.childCount-1; i>=0; i--) {
            DestroyImmediate(transform.GetChild(i).gameObject);
            
        }
        instances = new GameObject[count];
        vels = new Vector3[count];
        for(int i = 0;i<count;i++) {
            // The position is local because SetParent keeps local values, so cow 3 sits 15 units
            // along the parent's x.
            GameObject inst = Instantiate(cow, new Vector3(i*5, 0, 0), Quaternion.identity);
            inst.transform.SetParent(transform, false);

            float scaleX = Random.Range(0.5f, 1f);
            inst.transform.localScale = new Vector3(scaleX, 1, 1);

            instances[i] = inst;
            // Velocity is only along z, somewhere from 0 to speed.
            vels[i] = new Vector3(0, 0, Random.value) * speed;
        }
    }

    void OnRenderObject() {
        time = Time.realtimeSinceStartup;
        if (reset) {
            Reset();
            reset = false;
        }
        for(int i = 0; i < instances.Length; ++i) {
            Transform t = instances[i].transform;
            Transform body = t.GetChild(0);

            Vector3 scale = body.localScale;
            // Body y scale cycles within [100, 101) from the fractional part; time 2.3, speed 0.5
            // and animSpeed 1 give 1.15 % 1 = 0.15, so 100.15.
            scale.y = 100 + ((time*vels[i].magnitude * animSpeed)%1);
            body.localScale = scale;
            
            // Displacement is applied once per OnRenderObject call, without a time factor.
            t.position += vels[i];
        }
        
    }
}
