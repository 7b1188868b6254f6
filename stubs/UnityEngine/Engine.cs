// Stand-in of the Unity engine: the player loop, time, input, plain physics, the application, and cameras,
// renderers, textures, shaders, animator and audio. Nothing is drawn or heard: each keeps what the code hands
// it, and the animator and audio say it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using N = System.Numerics;

namespace UnityEngine;

public enum KeyCode { None, Escape }

// Each frame is one fixed step, and the clock counts the frames.
public static class Time
{
    public static float deltaTime => 0.02f;
    public static float realtimeSinceStartup { get; internal set; }
}

// The host sets the axes for the frames to come; a key pressed counts in the next frame only.
public static class Input
{
    public static Dictionary<string, float> axes = new();
    public static HashSet<KeyCode> keysDown = new();
    public static float GetAxis(string axisName) => axes.GetValueOrDefault(axisName);
    public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
}

public static class Application
{
    // The host's loop ends once it is set.
    public static bool quitRequested;
    public static void Quit() => quitRequested = true;
}

// What the host calls to run frames of the scene that SceneManager loaded.
public static class PlayerLoop
{
    static List<(MonoBehaviour target, string method, float due, float rate)> invokes = new();

    // Messages go by name, to private methods too.
    internal static void Send(IEnumerable<Component> components, string message, params object[] args)
    {
        foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToArray())
        {
            if (b) b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(b, args);
        }
    }

    internal static T[] Components<T>() => SceneManager.objects.Where(o => o).SelectMany(o => o.components).OfType<T>().ToArray();
    internal static void SendAll(string message) => Send(Components<Component>(), message);

    internal static void Schedule(MonoBehaviour target, string method, float delay, float rate) =>
        invokes.Add((target, method, Time.realtimeSinceStartup + delay, rate));

    public static void Run(int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            Time.realtimeSinceStartup += Time.deltaTime;
            SendAll("FixedUpdate");
            foreach (Rigidbody body in Components<Rigidbody>()) body.Step();
            SendAll("Update");
            foreach (var v in invokes.Where(v => v.due <= Time.realtimeSinceStartup).OrderBy(v => v.due).ToArray())
            {
                invokes.Remove(v);
                if (!v.target) continue;
                if (v.rate > 0) invokes.Add((v.target, v.method, v.due + v.rate, v.rate));
                Send(new[] { v.target }, v.method);
            }
            RenderPipelineManager.BeginFrame(Components<Camera>());
            SendAll("OnRenderObject");
            Input.keysDown.Clear();
        }
    }
}

// Colliders are boxes of this size around the object's position, along the world axes.
public class Collider : Component
{
    public bool isTrigger;
    public Vector3 size = new Vector3(1, 1, 1);

    internal bool Overlaps(Collider other)
    {
        var d = N.Vector3.Abs((transform.position - other.transform.position).n) * 2 - size.n - other.size.n;
        return d.X < 0 && d.Y < 0 && d.Z < 0;
    }
}

public class BoxCollider : Collider { }

public class Collision { public Vector3 impulse; }

public class Rigidbody : Component
{
    static HashSet<(Collider, Collider)> contacts = new();
    public Vector3 velocity;
    public float drag, angularDrag = 0.05f;
    Vector3 force;
    // About y, in radians.
    float torque, spin;

    public void AddForce(Vector3 force) => this.force += force;
    public void AddTorque(Vector3 torque) => this.torque += torque.y;

    // Its mass is 1. A body that starts to overlap a solid collider stops where it was and loses its momentum.
    internal void Step()
    {
        float dt = Time.deltaTime;
        velocity = (velocity + force * dt) * (1 - drag * dt);
        spin = (spin + torque * dt) * (1 - angularDrag * dt);
        force = default;
        torque = 0;
        transform.rotation = Quaternion.Euler(0, spin * dt * 180 / MathF.PI, 0) * transform.rotation;
        Vector3 from = transform.position;
        transform.position = from + velocity * dt;
        var own = GetComponent<Collider>();
        foreach (Collider other in PlayerLoop.Components<Collider>().Where(c => c != own))
        {
            bool touching = own.Overlaps(other), entered = touching && contacts.Add((own, other));
            if (!touching) contacts.Remove((own, other));
            if (other.isTrigger)
            {
                if (entered) PlayerLoop.Send(other.gameObject.components, "OnTriggerEnter", own);
            }
            else if (touching)
            {
                transform.position = from;
                if (entered) PlayerLoop.Send(gameObject.components, "OnCollisionEnter", new Collision { impulse = velocity });
                velocity = default;
            }
        }
    }
}

public enum DepthTextureMode { None, Depth }
public enum RenderTextureFormat { ARGB32, Depth }
public enum TextureWrapMode { Repeat }
public enum FilterMode { Point }

public class Camera : Component
{
    public static Camera main;
    public bool orthographic;
    public float orthographicSize;
    public DepthTextureMode depthTextureMode;
    public RenderTexture targetTexture;
    Matrix4x4? projection;

    // The screen is 1920 by 1080.
    public int pixelWidth => targetTexture?.width ?? 1920;
    public int pixelHeight => targetTexture?.height ?? 1080;

    // The aspect is always taken from the pixel size.
    public void ResetAspect() { }

    // Camera space looks down -z.
    public Matrix4x4 worldToCameraMatrix
    {
        get
        {
            N.Matrix4x4.Invert(N.Matrix4x4.CreateFromQuaternion(transform.rotation.q) * N.Matrix4x4.CreateTranslation(transform.position.n), out N.Matrix4x4 view);
            return new Matrix4x4(view * N.Matrix4x4.CreateScale(1, 1, -1));
        }
    }

    // Perspective, with a field of view of 60 degrees and clip planes at 0.3 and 1000.
    public Matrix4x4 projectionMatrix
    {
        get
        {
            float f = 1 / MathF.Tan(MathF.PI / 6), n = 0.3f, r = 1000;
            return projection ?? new Matrix4x4(new N.Matrix4x4(
                f * pixelHeight / pixelWidth, 0, 0, 0, 0, f, 0, 0, 0, 0, (n + r) / (n - r), -1, 0, 0, 2 * n * r / (n - r), 0));
        }
        set => projection = value;
    }

    // Puts the camera-space plane in as the near plane of the projection.
    public Matrix4x4 CalculateObliqueMatrix(Vector4 clipPlane)
    {
        N.Matrix4x4 p = projectionMatrix.m;
        N.Matrix4x4.Invert(p, out N.Matrix4x4 inverse);
        var c = new N.Vector4(clipPlane.x, clipPlane.y, clipPlane.z, clipPlane.w);
        c *= 2 / N.Vector4.Dot(c, N.Vector4.Transform(new N.Vector4(MathF.Sign(c.X), MathF.Sign(c.Y), 1, 1), inverse));
        // The third row, for column vectors.
        p.M13 = c.X - p.M14;
        p.M23 = c.Y - p.M24;
        p.M33 = c.Z - p.M34;
        p.M43 = c.W - p.M44;
        return new Matrix4x4(p);
    }
}

public class Renderer : Component
{
    public bool enabled = true;
    public Material sharedMaterial;
}

public class MeshRenderer : Renderer { }

public class Material : Object
{
    public Dictionary<string, object> values = new();
    public void SetTexture(string name, RenderTexture value) => values[name] = value;
    public void SetFloat(string name, float value) => values[name] = value;
}

public class ComputeShader : Object
{
    public Dictionary<string, object> values = new();
    // The thread groups of the last Dispatch.
    public (int x, int y, int z) groups;
    public void SetTexture(int kernelIndex, string name, RenderTexture texture) => values[name] = texture;
    public void SetInt(string name, int value) => values[name] = value;
    public void SetFloat(string name, float value) => values[name] = value;
    public void SetInts(string name, params int[] value) => values[name] = value;
    public void Dispatch(int kernelIndex, int x, int y, int z) => groups = (x, y, z);
}

public class RenderTexture : Object
{
    public static RenderTexture active;
    public int width, height;
    public RenderTextureFormat format;
    public bool enableRandomWrite, isPowerOfTwo, released;
    public TextureWrapMode wrapMode;
    public FilterMode filterMode;
    // The texture that Graphics.CopyTexture last copied in.
    public RenderTexture copyOf;

    public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    public bool Create() => true;
    public void Release() => released = true;
}

public static class Graphics
{
    public static void CopyTexture(RenderTexture src, RenderTexture dst) => dst.copyOf = src;
}

public static class GL
{
    public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
}

public class Animator : Component
{
    // The last trigger set.
    public string trigger;

    public void SetTrigger(string name)
    {
        trigger = name;
        Console.WriteLine($"animator: {name}");
    }
}

public class AudioSource : Component
{
    public float volume = 1;
    public bool isPlaying;

    public void Play()
    {
        isPlaying = true;
        Console.WriteLine($"audio: plays at volume {volume:F2}");
    }
}
