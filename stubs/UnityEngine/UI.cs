// Stand-in for the Unity engine: the UI parts and scene loading, only what the game's scripts call.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
    }

    public class Button : Component
    {
        public bool interactable = true;
    }

    public class Image : Component
    {
        public Transform rectTransform => transform;
    }

    public class Slider : Component
    {
        float current;

        // Host side: what the slider's value-changed event calls.
        public Action<float> onValueChanged;

        public float value
        {
            get => current;
            set
            {
                if (current == value) return;
                current = value;
                onValueChanged?.Invoke(value);
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
        public int buildIndex;
        public int handle;
    }

    public static class SceneManager
    {
        static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        static Scene active;

        // Host side: a scene's builder, its build index in the order added.
        public static void AddScene(string name, Action build) => scenes.Add((name, build));

        public static Scene GetActiveScene() => active;

        public static void LoadScene(string sceneName)
        {
            int index = scenes.FindIndex(s => s.name == sceneName);
            if (index < 0) Debug.Log("Scene '" + sceneName + "' couldn't be loaded");
            else LoadScene(index);
        }

        // Takes effect at the end of the frame.
        public static void LoadScene(int sceneBuildIndex) => PlayerLoop.sceneToLoad = sceneBuildIndex;

        internal static void Load(int index)
        {
            active = new Scene { name = scenes[index].name, buildIndex = index, handle = active.handle + 1 };
            PlayerLoop.Build(scenes[index].build);
        }

        internal static void Reset()
        {
            scenes.Clear();
            active = default;
        }
    }
}
