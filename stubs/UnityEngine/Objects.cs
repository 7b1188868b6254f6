// Stand-in of the Unity engine: the math types, handed on to System.Numerics, objects, components and the
// transform hierarchy.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;
using N = System.Numerics;

namespace UnityEngine;

public struct Vector2
{
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
    public static Vector2 Scale(Vector2 a, Vector2 b) => new Vector2(a.x * b.x, a.y * b.y);
    public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
}

public struct Vector2Int
{
    public int x, y;
    public Vector2Int(int x, int y) { this.x = x; this.y = y; }
    public static Vector2Int operator -(Vector2Int a, Vector2Int b) => new Vector2Int(a.x - b.x, a.y - b.y);
}

public struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    internal N.Vector3 n => new N.Vector3(x, y, z);
    public static Vector3 up => new Vector3(0, 1, 0);
    public float magnitude => n.Length();
    public static float Dot(Vector3 a, Vector3 b) => N.Vector3.Dot(a.n, b.n);
    public static Vector3 operator +(Vector3 a, Vector3 b) => a.n + b.n;
    public static Vector3 operator -(Vector3 a, Vector3 b) => a.n - b.n;
    public static Vector3 operator -(Vector3 a) => -a.n;
    public static Vector3 operator *(Vector3 a, float f) => a.n * f;
    public static implicit operator Vector3(N.Vector3 v) => new Vector3(v.X, v.Y, v.Z);
    public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
}

public struct Vector4
{
    public float x, y, z, w;
    public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
}

public struct Quaternion
{
    internal N.Quaternion q;
    public static implicit operator Quaternion(N.Quaternion q) => new Quaternion { q = q };
    public static Quaternion identity => N.Quaternion.Identity;

    // Rotates about z, then x, then y, as the engine does.
    public static Quaternion Euler(float x, float y, float z) =>
        N.Quaternion.CreateFromYawPitchRoll(y * MathF.PI / 180, x * MathF.PI / 180, z * MathF.PI / 180);

    // Turns +z to forward, with y as near to upwards as it can be.
    public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
    {
        N.Vector3 f = N.Vector3.Normalize(forward.n), r = N.Vector3.Normalize(N.Vector3.Cross(upwards.n, f)), u = N.Vector3.Cross(f, r);
        return N.Quaternion.CreateFromRotationMatrix(new N.Matrix4x4(r.X, r.Y, r.Z, 0, u.X, u.Y, u.Z, 0, f.X, f.Y, f.Z, 0, 0, 0, 0, 1));
    }

    public static Quaternion Inverse(Quaternion a) => N.Quaternion.Inverse(a.q);
    public static Quaternion operator *(Quaternion a, Quaternion b) => a.q * b.q;
    public static Vector3 operator *(Quaternion a, Vector3 v) => N.Vector3.Transform(v.n, a.q);
}

// Held as System.Numerics holds it, for row vectors: the engine's matrix transposed.
public struct Matrix4x4
{
    internal N.Matrix4x4 m;
    internal Matrix4x4(N.Matrix4x4 m) { this.m = m; }

    public Vector3 MultiplyPoint(Vector3 point)
    {
        N.Vector4 v = N.Vector4.Transform(point.n, m);
        return new N.Vector3(v.X, v.Y, v.Z) / v.W;
    }

    public Vector3 MultiplyVector(Vector3 vector) => N.Vector3.TransformNormal(vector.n, m);
}

public static class Mathf
{
    public static float Min(float a, float b) => Math.Min(a, b);
    public static int RoundToInt(float f) => (int)Math.Round(f);
}

public static class Random
{
    static readonly System.Random random = new System.Random();
    public static float value => random.NextSingle();
    /// <summary>
    /// Unity's float Range and value can return the maximum; here NextSingle keeps the result below
    /// it.
    /// </summary>
    public static float Range(float min, float max) => min + value * (max - min);
}

// Nothing is drawn, so a colour keeps nothing.
public struct Color
{
    public Color(float r, float g, float b, float a) { }
}

public enum HideFlags { None, DontSave }

public class ExecuteInEditMode : Attribute { }

public class Object
{
    public string name;
    public HideFlags hideFlags;
    internal bool destroyed;

    // Tests false when null or destroyed, as in the engine.
    public static implicit operator bool(Object o) => o is not null && !o.destroyed;

    /// <summary>
    /// Unlike Unity, the copy keeps the original's name without "(Clone)", gets no Awake, OnEnable
    /// or Start, and anything but a GameObject fails the cast.
    /// </summary>
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
    {
        var o = original as GameObject;
        var copy = (GameObject)o.MemberwiseClone();
        copy.components = o.components.Select(c => (Component)c.MemberwiseClone()).ToList();
        copy.components.ForEach(c => c.gameObject = copy);
        copy.transform.parent = null;
        copy.transform.children = new();
        copy.transform.position = position;
        copy.transform.rotation = rotation;
        SceneManager.objects.Add(copy);
        foreach (Transform child in o.transform.children)
        {
            Instantiate(child.gameObject, child.localPosition, child.localRotation).transform.SetParent(copy.transform, false);
        }
        return copy as T;
    }

    /// <summary>
    /// Only a GameObject may be passed here; Unity's also destroys a single component.
    /// </summary>
    public static void DestroyImmediate(Object obj)
    {
        var o = (GameObject)obj;
        o.transform.SetParent(null, true);
        o.Destroy();
    }
}

public class GameObject : Object
{
    internal List<Component> components = new();

    public GameObject(string name = "GameObject")
    {
        this.name = name;
        AddComponent<Transform>();
        SceneManager.objects.Add(this);
    }

    public Transform transform => (Transform)components[0];
    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    public T AddComponent<T>() where T : Component, new()
    {
        // Unity runs Awake and OnEnable on a new component of an active object at once; here
        // nothing is sent, so a scene's OnEnable and Start come only from LoadScene after the
        // whole build.
        var component = new T { gameObject = this };
        components.Add(component);
        return component;
    }

    internal void Destroy()
    {
        PlayerLoop.Send(components, "OnDestroy");
        destroyed = true;
        components.ForEach(c => c.destroyed = true);
        foreach (Transform child in transform.children) child.gameObject.Destroy();
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public T GetComponent<T>() => gameObject.GetComponent<T>();
}

public class MonoBehaviour : Component
{
    public void Invoke(string methodName, float time) => PlayerLoop.Schedule(this, methodName, time, 0);
    public void InvokeRepeating(string methodName, float time, float repeatRate) => PlayerLoop.Schedule(this, methodName, time, repeatRate);
}

public class Transform : Component
{
    internal Transform parent;
    internal List<Transform> children = new();
    public Vector3 localPosition;
    public Quaternion localRotation = Quaternion.identity;
    public Vector3 localScale = new Vector3(1, 1, 1);

    // The parents' scale does not reach the children.
    public Vector3 position
    {
        get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
        set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
    }

    public Quaternion rotation
    {
        get => parent == null ? localRotation : parent.rotation * localRotation;
        set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
    }

    public Vector3 forward => rotation * new Vector3(0, 0, 1);
    public Vector3 right => rotation * new Vector3(1, 0, 0);
    public Vector3 up => rotation * Vector3.up;
    public Vector3 InverseTransformDirection(Vector3 direction) => Quaternion.Inverse(rotation) * direction;

    public int childCount => children.Count;
    public Transform GetChild(int index) => children[index];

    public void SetParent(Transform parent, bool worldPositionStays)
    {
        Vector3 p = position;
        Quaternion r = rotation;
        this.parent?.children.Remove(this);
        this.parent = parent;
        parent?.children.Add(this);
        if (worldPositionStays)
        {
            position = p;
            rotation = r;
        }
    }
}
