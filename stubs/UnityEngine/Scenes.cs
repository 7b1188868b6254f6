// Stand-in of the Unity engine: scenes, the render pipeline's frame event and visual effects.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public static class SceneManager
    {
        internal static List<GameObject> objects = new();
        // The scenes the host can load, each built in code under its name.
        public static Dictionary<string, Action> scenes = new();

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (!scenes.TryGetValue(sceneName, out Action build))
            {
                Console.WriteLine($"Scene '{sceneName}' was never registered, so it is not loaded.");
                return;
            }
            foreach (GameObject o in objects.ToArray()) if (o) o.Destroy();
            objects.Clear();
            build();
            PlayerLoop.SendAll("OnEnable");
            PlayerLoop.SendAll("Start");
        }
    }
}

namespace UnityEngine.Rendering
{
    public struct ScriptableRenderContext { }

    public static class RenderPipelineManager
    {
        public static event Action<ScriptableRenderContext, Camera[]> beginFrameRendering;
        internal static void BeginFrame(Camera[] cameras) => beginFrameRendering?.Invoke(default, cameras);
    }
}

namespace UnityEngine.VFX
{
    public class VisualEffect : Component { }
}
