/*
 * Renders a planar reflection for the sea. Before each frame renders, the camera is mirrored
 * across the plane's height and given an oblique projection that clips at the plane. Its output
 * goes to a render texture sized as the main camera's pixels divided by res, which is handed to
 * SeaMaterial. SlowUpdate recreates that texture when the screen size changes, and OnDestroy
 * unsubscribes and releases it.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class mirror_cam : MonoBehaviour
{
    public Camera mainCam;
    Camera ownCam;
    public Transform mirrorPlane;

    public float heightOffset = 0.05f;
    /// <summary>
    /// Integer divisor of the main camera size: 2 turns 1920x1080 into 960x540. It must be at least
    /// 1.
    /// </summary>
    public int res = 1;
    RenderTexture rt;

    public Material SeaMaterial;
    
    // Start is called before the first frame update
    void Start()
    {
        ownCam = GetComponent<Camera>();

        ownCam.orthographic = mainCam.orthographic;
        if(ownCam.orthographic)
        {
            ownCam.orthographicSize = mainCam.orthographicSize;
        }

        // The render pipeline event is static, so it is removed again in OnDestroy.
        RenderPipelineManager.beginFrameRendering += BFR_Update;
        // Runs at once and then every 5 seconds, so a resized window gets a matching texture
        // within 5 seconds.
        InvokeRepeating("SlowUpdate", 0, 5);


    }

    void SlowUpdate() {
        if (!rt || rt.width != mainCam.pixelWidth / res || rt.height != mainCam.pixelHeight / res) {
            
            ownCam.ResetAspect();
            if (rt) {
                // The texture is unset as the active target before it is released.
                if (RenderTexture.active == rt) RenderTexture.active = null;
                rt.Release();
                rt = null;
            }
            rt = new RenderTexture(mainCam.pixelWidth / res, mainCam.pixelHeight / res, 16);
            rt.wrapMode = TextureWrapMode.Repeat;
            rt.filterMode = FilterMode.Point;
            rt.hideFlags = HideFlags.DontSave;
            rt.isPowerOfTwo = false;
            rt.Create();
            RenderTexture.active = rt;
            GL.Clear(true, true, new Color(0, 0, 0, 0)); // New transparent background
            RenderTexture.active = null;
            ownCam.targetTexture = rt;
            // The sea shader samples the reflection under the name reflectionTex.
            SeaMaterial.SetTexture("reflectionTex", rt);
        }

    }

    void BFR_Update(ScriptableRenderContext ctx, Camera[] cams) {

        
        Vector3 targetPos = mainCam.transform.position;
        // Mirrors the height about the plane: plane y 0 and camera y 10 give -10.
        targetPos.y = mirrorPlane.position.y - (targetPos.y - mirrorPlane.position.y);
        transform.position = targetPos;
        Vector3 targetforward = mainCam.transform.forward;
        // Negating y on both forward and up reflects the view direction across the horizontal
        // plane.
        targetforward.y = -targetforward.y;
        Vector3 targetUp = mainCam.transform.up;
        targetUp.y = -targetUp.y;

        transform.rotation = Quaternion.LookRotation(targetforward,targetUp);

        // The plane point, raised by heightOffset, and its normal go into camera space. Together
        // with the offset -dot(p, n), they form the clip plane that CalculateObliqueMatrix uses in
        // place of the near plane, which cuts off anything below the water.
        Vector3 Cpos = ownCam.worldToCameraMatrix.MultiplyPoint(mirrorPlane.position + new Vector3(0,heightOffset,0));
        Vector3 Cnormal = ownCam.worldToCameraMatrix.MultiplyVector(mirrorPlane.up);
        float Cofs = -Vector3.Dot(Cpos, Cnormal);
        Vector4 reflectionPlane = new Vector4(Cnormal.x, Cnormal.y, Cnormal.z, Cofs);
        ownCam.projectionMatrix = ownCam.CalculateObliqueMatrix(reflectionPlane);
    }

    void OnDestroy()
    {
        RenderPipelineManager.beginFrameRendering -= BFR_Update;
        if (rt) rt.Release();
    }
}
