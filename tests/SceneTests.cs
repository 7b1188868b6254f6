/*
 * Tests play the sample scene frame by frame and assert the title and menu timing, restart and
 * quit, driving and bumping, both cameras, the finish, cows, ripple maker and sea textures. The
 * constructor redirects the console into a per-test writer, clears the axes and loads the scene
 * again, so each test starts on new objects in SampleScene's fields. The console, input, quit flag
 * and scene list are shared statics, hence no parallel runs.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;
using static SampleScene;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays a fresh "SampleScene" as the example builds it.
public class SceneTests
{
    readonly StringWriter log = new StringWriter();

    public SceneTests()
    {
        Console.SetOut(log);
        Input.axes.Clear();
        Load();
    }

    /// <summary>
    /// The axes stay set after it returns, so later PlayerLoop.Run calls keep the same input.
    /// </summary>
    static void Hold(float vertical, float horizontal, int frames)
    {
        Input.axes["Vertical"] = vertical;
        Input.axes["Horizontal"] = horizontal;
        PlayerLoop.Run(frames);
    }

    /// <summary>
    /// The key counts only in the first of these frames, since each frame clears keysDown.
    /// </summary>
    static void Escape(int frames)
    {
        Input.keysDown.Add(KeyCode.Escape);
        PlayerLoop.Run(frames);
    }

    [Fact]
    public void ForwardInputLeavesTheTitleAndGivesControlASecondLater()
    {
        // A weak push, then reverse, each with full steering, must leave the title up, no trigger
        // set and the heading unchanged.
        Hold(0.1f, 1, 50);
        Hold(-1, 1, 50);
        Assert.True(ui.inTitle && ui.animator.trigger == null && boat.transform.forward.x == 0);
        // 45 frames are 0.9 s, short of the one second before control; the next 10 pass it.
        Hold(1, 0, 45);
        Assert.True(!ui.inTitle && !boat.controllable && ui.animator.trigger == "FadeOutTitle");
        Hold(1, 0, 10);
        Assert.True(boat.controllable);
    }

    [Fact]
    public void EscapeOpensAndClosesTheMenuAndControlFollowsASecondLater()
    {
        Hold(1, 0, 55);
        Escape(45);
        Assert.True(ui.inMenu && boat.controllable && ui.animator.trigger == "FadeInMenu");
        Escape(10);
        Assert.True(!ui.inMenu && !boat.controllable && ui.animator.trigger == "FadeOutMenu");
        // Vertical stays at 1 from the earlier Hold.
        PlayerLoop.Run(45);
        Assert.True(boat.controllable);
    }

    [Fact]
    public void RestartLogsAndReloadsAFreshScene()
    {
        // Kept to check the old UI is destroyed once the fields point to the reloaded scene.
        var old = ui;
        Hold(1, 0, 100);
        var reflection = mirrorCam.GetComponent<Camera>().targetTexture;
        old.Restart();
        Assert.True(log.ToString().Contains("Restart") && !old && ui.inTitle && reflection.released);
        Assert.Equal(new Vector3(0, 0, 0), boat.transform.position);
    }

    [Fact]
    public void QuitLogsAndEndsTheProgram()
    {
        ui.Quit();
        Assert.True(log.ToString().Contains("Quit") && Application.quitRequested);
        // Cleared so the shared flag does not carry into later tests.
        Application.quitRequested = false;
    }

    [Fact]
    public void ThrottleAndSteeringDriveTurnAndLeanTheBoat()
    {
        var t = boat.transform;
        Hold(1, 0, 55);
        Hold(1, 1, 50);
        Assert.True(t.position.z > 1 && t.forward.x > 0.3f && boat.leanObject.forward.y < 0 && boat.leanObject.right.y > 0);
        Hold(1, 0, 50);
        // Velocity in the boat's own axes: after a second straight, sideways speed must stay under
        // 1% of forward.
        Vector3 v = t.InverseTransformDirection(boat.GetComponent<Rigidbody>().velocity);
        Assert.InRange(v.x, -0.01f * v.z, 0.01f * v.z);
    }

    // Sends the boat into the rock at the given speed.
    static AudioSource Bump(float speed)
    {
        Load();
        // Just short of z 10, where it first overlaps the rock; at speed 5 the first step drags
        // velocity to 4.9 and moves 0.098, so the contact impulse is 4.9 if nothing else pushes,
        // against an expected volume near 0.49.
        boat.transform.position = new Vector3(2, 0, 9.99f);
        boat.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, speed);
        PlayerLoop.Run(20);
        return boat.bumpAudio;
    }

    [Fact]
    public void BumpPlaysTheSoundByImpulseAboveATenthUpToTheMaximum()
    {
        Assert.False(Bump(0.09f).isPlaying);
        Assert.InRange(Bump(5).volume, 0.49f, 0.5f);
        Assert.Equal(1, Bump(20).volume);
    }

    [Fact]
    public void FollowCameraEasesTowardAPointAheadOfTheBoat()
    {
        Hold(1, 0, 100);
        var t = followCam.transform;
        Vector3 from = t.position, to = boat.transform.position + boat.GetComponent<Rigidbody>().velocity * 0.5f + new Vector3(0, 3, -6);
        PlayerLoop.Run(1);
        // One frame must cover exactly a tenth of the way to the target.
        Assert.True((t.position - from - (to - from) * 0.1f).magnitude < 1e-4f && Camera.main.depthTextureMode == DepthTextureMode.Depth);
    }

    [Fact]
    public void AnyColliderEnteringTheFinishOpensTheMenu()
    {
        boat.transform.position = new Vector3(10, 0, 29);
        PlayerLoop.Run(1);
        Assert.Equal("FadeInMenu", ui.animator.trigger);
    }

    [Fact]
    public void CowHerdSpawnsWalksAndRespawns()
    {
        var t = herd.transform;
        PlayerLoop.Run(1);
        var cow = t.GetChild(2);
        float z = cow.position.z;
        PlayerLoop.Run(10);
        Assert.True(t.childCount == 3 && cow.localPosition.x == 10 && cow.position.z > z);
        Assert.InRange(cow.localScale.x, 0.5f, 1);
        Assert.InRange(cow.GetChild(0).localScale.y, 100, 101);
        herd.reset = true;
        PlayerLoop.Run(1);
        Assert.True(!cow.gameObject && t.childCount == 3);
    }

    [Fact]
    public void MirrorCameraMirrorsTheMainCameraAndClipsAtTheRaisedPlane()
    {
        Hold(1, 1, 100);
        var own = mirrorCam.GetComponent<Camera>();
        Vector3 p = Camera.main.transform.position, f = Camera.main.transform.forward;
        Assert.Same(own.targetTexture, mirrorCam.SeaMaterial.values["reflectionTex"]);
        Assert.True((mirrorCam.transform.position - new Vector3(p.x, -p.y, p.z)).magnitude < 1e-4f);
        Assert.True(Vector3.Dot(mirrorCam.transform.forward, new Vector3(f.x, -f.y, f.z)) > 0.9999f);
        Vector3 onPlane = new Vector3(p.x + 1, mirrorCam.heightOffset, p.z + 20);
        // A point at the raised plane's height must land on the near plane, which this projection
        // maps to depth -1.
        Assert.Equal(-1, own.projectionMatrix.MultiplyPoint(own.worldToCameraMatrix.MultiplyPoint(onPlane)).z, 3);
        var first = own.targetTexture;
        mirrorCam.res = 2;
        // With res 2 the texture is replaced by one of half the 1920 width, 960, within 250 frames
        // and kept for the next 250.
        PlayerLoop.Run(250);
        var second = own.targetTexture;
        PlayerLoop.Run(250);
        Assert.True(first.released && second == own.targetTexture && second.width == 960);
    }

    [Fact]
    public void RippleMakerJittersBelowItsStartAndBlinks()
    {
        var t = rippleMaker.transform;
        int shown = 0;
        for (int i = 0; i < 40; i++)
        {
            PlayerLoop.Run(5);
            Vector3 d = t.position - new Vector3(1, 0, 5);
            // Each sample lies 0 to 1 above the start in x and z, 0.5 below it, facing straight
            // up.
            Assert.True(d.x >= 0 && d.x <= 1 && d.z >= 0 && d.z <= 1 && Math.Abs(d.y + 0.5f) < 1e-4f && t.forward.y > 0.9999f);
            shown += rippleMaker.GetComponent<MeshRenderer>().enabled ? 1 : 0;
        }
        Assert.InRange(shown, 1, 39);
    }

    [Fact]
    public void SeaMakesItsTexturesAndStepsTheRipplesOnTheTargetInWholeTexels()
    {
        var cs = water.rippleCS;
        Assert.True(cs.values["normalTex"] == water.rippleNormal && water.seaMat.values["dynamicWaveTex"] == water.rippleTex);
        Assert.Equal(0.5f, cs.values["gradientMult"]);
        // Less than half a 0.25 texel away, so the sea stays at the origin.
        water.target.position = new Vector3(0.12f, 0, -0.12f);
        PlayerLoop.Run(1);
        Assert.Equal(new Vector3(0, 0, 0), water.transform.position);
        water.target.position = new Vector3(1.3f, 0, 2.6f);
        PlayerLoop.Run(1);
        // 1.3 and 2.6 are 5.2 and 10.4 texels, stepped as whole texels 5 and 10.
        Assert.Equal(new Vector3(1.25f, 0, 2.5f), water.transform.position);
        Assert.Equal(new[] { 5, -10, 0, 0 }, (int[])cs.values["deltaOffset"]);
        Assert.True(water.rippleTexRead.copyOf == water.rippleTex && water.bumpToNormalCS.groups == (8, 8, 1));
        var old = water.rippleTex;
        water.reset = true;
        PlayerLoop.Run(1);
        Assert.True(old.released && !water.rippleTex.released);
    }
}
