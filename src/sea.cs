/*
 * Runs an interactive ripple simulation on the GPU in a square window that follows a target. An
 * orthographic collision camera renders depth into collisionTex. rippleCS steps the height field
 * in rippleTex from a copy of the previous step and the collisions, and bumpToNormalCS turns those
 * heights into rippleNormal. Both results are bound to the sea material. The window snaps to whole
 * texels as the target moves, and the texel step is passed to the shader as deltaOffset. Setting
 * reset reallocates and rebinds everything on the next physics step.
 */
using UnityEngine;
using UnityEngine.VFX;

public class sea : MonoBehaviour
{
    public bool reset = false;

    public Camera collisionCam;
    /// <summary>
    /// Texture edge in texels; dispatches use groups of 8, so 256 gives 32x32 groups.
    /// </summary>
    public int resolution = 256;
    public float collisionForce = 1;
    /// <summary>
    /// World width covered by the simulation; the collision camera's orthographic size is half of
    /// it.
    /// </summary>
    public int rippleArea;
    public int seaQuadScale;
    public Transform target;
    public Vector2Int deltaPos;
    public float propagation = 1f;
    public float gravity = 0.1f;
    public float friction = 0.99f;
    public Material seaMat;

    public RenderTexture collisionTex;
    public ComputeShader rippleCS;
    public RenderTexture rippleTex;
    public RenderTexture rippleTexRead;
    public ComputeShader bumpToNormalCS;
    public RenderTexture rippleNormal;
    /// <summary>
    /// Target position on the texel grid at the previous step.
    /// </summary>
    Vector2Int lastPos = new Vector2Int(0, 0);
    public float gradientTweak;

    public float heightVelMult = 0.1f;
    public int normalExp = 1;
    public int normalScale = 1;

    public VisualEffect bubbleVFX;

    /// <summary>
    /// World size of one texel: rippleArea 64 and resolution 256 give 0.25.
    /// </summary>
    float snapDist = 1;

    // Start is called before the first frame update
    void Start()
    {
        Reset();
    }

    void Reset() {
        // Old textures are released only on a rebuild requested through reset, not on Start.
        if(reset) {
            collisionTex.Release();
            rippleTex.Release();
            rippleTexRead.Release();
            rippleNormal.Release();
        }

        collisionTex = new RenderTexture(resolution, resolution, 24);
        collisionTex.format = RenderTextureFormat.Depth;
        collisionCam.targetTexture = collisionTex;
        collisionCam.orthographicSize = rippleArea / 2f;

        rippleTex = new RenderTexture(resolution, resolution, 24);
        // Random write is set before Create so the compute shader can write Result.
        rippleTex.enableRandomWrite = true;
        rippleTex.Create();

        rippleTexRead = new RenderTexture(resolution, resolution, 24);
        rippleTexRead.Create();


        rippleCS.SetTexture(0, "collisionTex", collisionTex);
        rippleCS.SetTexture(0, "Result", rippleTex);
        rippleCS.SetTexture(0, "Read", rippleTexRead);
        rippleCS.SetInt("halfResolution", resolution / 2);
        rippleCS.SetFloat("gradientMult", gradientTweak);


        rippleNormal = new RenderTexture(resolution, resolution, 24);
        rippleNormal.enableRandomWrite = true;
        rippleNormal.Create();

        bumpToNormalCS.SetInt("res", resolution);
        bumpToNormalCS.SetTexture(0, "bump", rippleTex);

        bumpToNormalCS.SetTexture(0, "Result", rippleNormal);

        rippleCS.SetTexture(0, "normalTex", rippleNormal);

        seaMat.SetTexture("dynamicWaveTex", rippleTex);
        seaMat.SetTexture("dynamicWaveNormal", rippleNormal);
        // The cast avoids integer division: seaQuadScale 128 over rippleArea 64 gives 2.
        seaMat.SetFloat("dynamicWavePlaneSize", (float)seaQuadScale/ rippleArea);

        rippleCS.SetFloat("propagation", propagation);
        rippleCS.SetFloat("collisionForce", collisionForce);
        rippleCS.SetFloat("gravity", gravity);
        rippleCS.SetFloat("friction", friction);
        rippleCS.SetFloat("invResolution", 1f/ resolution);
        rippleCS.SetInt("halfResolution", resolution / 2);
        rippleCS.SetFloat("invHalfResolution", 2f / resolution);

        bumpToNormalCS.SetInt("scale", normalScale);

        rippleCS.SetFloat("heightVelMult", heightVelMult);

        
        snapDist = (float)rippleArea / resolution;

    }

    void FixedUpdate()
    {
        if (reset) {
            Reset();
            reset = false;
        }

        // Quantises the target to texels: x 10.3 over 0.25 is 41.2, rounded to 41.
        Vector2Int pos = new Vector2Int(Mathf.RoundToInt(target.position.x / snapDist), Mathf.RoundToInt(target.position.z / snapDist));
        deltaPos = pos - lastPos;
        // The sea moves only when the cell changes, staying on the grid: cell 41 puts it at 10.25.
        if (deltaPos.x != 0 || deltaPos.y != 0) {
            transform.position = new Vector3(pos.x * snapDist, transform.position.y, pos.y * snapDist);

        }
        // The world z step is passed negated as the second component, padded to four ints.
        rippleCS.SetInts("deltaOffset", new int[] { deltaPos.x, -deltaPos.y,0,0});
        rippleCS.SetFloat("deltaTime", Time.deltaTime);
        // Copies the current heights first so the shader reads the previous step while writing
        // rippleTex; both textures are created with the same size and depth.
        Graphics.CopyTexture(rippleTex, rippleTexRead);
        // Integer division means a resolution that is not a multiple of 8 leaves edge texels out
        // of the dispatch.
        rippleCS.Dispatch(0, rippleTex.width / 8, rippleTex.height / 8, 1);


        // Runs after the ripple step so the normals match this step's heights.
        bumpToNormalCS.Dispatch(0, rippleNormal.width / 8, rippleNormal.height / 8, 1);
        lastPos = pos;

    }
}
