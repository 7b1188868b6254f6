// Builds "SampleScene" in code, as the engine would load it, and registers it under that name.
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.VFX;

/// <summary>
/// Build sets every field anew, so after a reload they point to the new scene's objects and a
/// reference kept from before names a destroyed one.
/// </summary>
public static class SampleScene
{
    public static UI_Manager ui;
    public static boat_controller boat;
    public static camera_controller followCam;
    public static mirror_cam mirrorCam;
    public static sea water;
    public static cow_herd herd;
    public static ripplemaker rippleMaker;

    public static void Load()
    {
        // Registered first because LoadScene builds only names found in SceneManager.scenes;
        // registering again just replaces the builder.
        SceneManager.scenes["SampleScene"] = Build;
        // LoadScene destroys the old objects, runs Build, then sends OnEnable and Start to every
        // component, so all fields set in Build are in place before any Start.
        SceneManager.LoadScene("SampleScene", LoadSceneMode.Single);
    }

    static void Build()
    {
        var boatObject = new GameObject("Boat");
        var body = boatObject.AddComponent<Rigidbody>();
        // With a mass of 1, drag 1 keeps 0.98 of the velocity each 0.02 s step.
        body.drag = 1;
        body.angularDrag = 5;
        boatObject.AddComponent<BoxCollider>().size = new Vector3(1, 1, 2);
        var hull = new GameObject("Hull");
        // Kept with no local offset or turn; the host reads pitch and roll from this child, given
        // as leanObject.
        hull.transform.SetParent(boatObject.transform, false);
        boat = boatObject.AddComponent<boat_controller>();
        boat.speed = 10;
        boat.turnSpeed = 5;
        boat.sideFriction = 5;
        boat.leanStrength = new Vector2(5, 10);
        boat.leanSpring = new Vector2(10, 10);
        boat.leanFriction = new Vector2(0.9f, 0.9f);
        boat.leanObject = hull.transform;
        boat.bumpAudio = boatObject.AddComponent<AudioSource>();
        boat.bumpSoundMult = 0.1f;

        var uiObject = new GameObject("UI");
        ui = uiObject.AddComponent<UI_Manager>();
        ui.animator = uiObject.AddComponent<Animator>();
        ui.boat = boatObject;

        var mainCam = new GameObject("Main Camera").AddComponent<Camera>();
        Camera.main = mainCam;
        mainCam.transform.position = new Vector3(0, 3, -6);
        mainCam.transform.rotation = Quaternion.Euler(20, 0, 0);
        followCam = mainCam.gameObject.AddComponent<camera_controller>();
        followCam.targetRb = body;
        // The follow test expects the camera to head for the boat's position plus velocity times
        // this 0.5 plus (0, 3, -6), the offset set above.
        followCam.velLook = 0.5f;

        var seaObject = new GameObject("Sea");
        var seaMat = new Material();
        seaObject.AddComponent<MeshRenderer>().sharedMaterial = seaMat;
        var collisionCam = new GameObject("Collision Camera").AddComponent<Camera>();
        collisionCam.orthographic = true;
        collisionCam.transform.SetParent(seaObject.transform, false);
        water = seaObject.AddComponent<sea>();
        water.collisionCam = collisionCam;
        water.target = boatObject.transform;
        water.seaMat = seaMat;
        water.rippleCS = new ComputeShader();
        water.bumpToNormalCS = new ComputeShader();
        // 64 texels over 16 units make a texel 0.25 wide: the tests expect the sea snapped to
        // multiples of it, (1.3, 2.6) becoming (1.25, 2.5), and 8 by 8 dispatch groups.
        water.resolution = 64;
        water.rippleArea = 16;
        water.seaQuadScale = 100;
        water.gradientTweak = 0.5f;
        water.bubbleVFX = seaObject.AddComponent<VisualEffect>();

        var mirrorObject = new GameObject("Mirror Camera");
        mirrorObject.AddComponent<Camera>();
        mirrorCam = mirrorObject.AddComponent<mirror_cam>();
        mirrorCam.mainCam = mainCam;
        mirrorCam.mirrorPlane = seaObject.transform;
        mirrorCam.SeaMaterial = seaMat;

        var cow = new GameObject("Cow");
        var cowBody = new GameObject("Body");
        cowBody.AddComponent<MeshRenderer>();
        cowBody.transform.localScale = new Vector3(100, 100, 100);
        cowBody.transform.SetParent(cow.transform, false);
        herd = new GameObject("Cows").AddComponent<cow_herd>();
        herd.transform.position = new Vector3(-20, 0, 15);
        herd.cow = cow;
        herd.count = 3;
        herd.speed = 0.05f;
        herd.animSpeed = 1;

        var rippleObject = new GameObject("Ripple");
        rippleObject.transform.position = new Vector3(1, 0, 5);
        rippleObject.AddComponent<MeshRenderer>();
        rippleMaker = rippleObject.AddComponent<ripplemaker>();

        var rock = new GameObject("Rock");
        rock.transform.position = new Vector3(2, 0, 12);
        // Boxes touch when the gap between centres is under half their summed sizes: along z (2 +
        // 2) / 2 = 2, so the boat meets this rock once its z passes 10.
        rock.AddComponent<BoxCollider>().size = new Vector3(2, 2, 2);

        var finish = new GameObject("Finish");
        finish.transform.position = new Vector3(0, 0, 30);
        var line = finish.AddComponent<BoxCollider>();
        // A boat at (10, 0, 29) is inside this trigger, since 10 < (1 + 40) / 2 and 1 < (2 + 1) /
        // 2.
        line.size = new Vector3(40, 2, 1);
        line.isTrigger = true;
        finish.AddComponent<finishTrigger>().UIManager = uiObject;
    }
}
