// Stand-in for the Unity engine: values, time, input, files, sound, sprites and animation, only what the game's scripts call.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new Vector2(0, 0);
        public static Vector2 one => new Vector2(1, 1);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);

        public static Vector2 MoveTowards(Vector2 current, Vector2 target, float maxDistanceDelta)
        {
            float dx = target.x - current.x, dy = target.y - current.y;
            float distance = (float)Math.Sqrt(dx * dx + dy * dy);
            if (distance <= maxDistanceDelta || distance == 0) return target;
            return new Vector2(current.x + dx / distance * maxDistanceDelta, current.y + dy / distance * maxDistanceDelta);
        }

        public override string ToString() => $"({x:0.##}, {y:0.##})";
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        /// <summary>
        /// Shows only x and y, unlike Unity, whose Vector3 text includes z.
        /// </summary>
        public override string ToString() => $"({x:0.##}, {y:0.##})";
    }

    public struct Quaternion
    {
        public static Quaternion identity => new Quaternion();
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public struct Bounds
    {
        public Vector3 size;
        /// <summary>
        /// The centre is dropped in this stub, unlike Unity's Bounds, which keeps it.
        /// </summary>
        public Bounds(Vector3 center, Vector3 size) { this.size = size; }
    }

    public static class Time
    {
        public static float timeScale = 1;
        public static float deltaTime;
    }

    public static class Input
    {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly HashSet<string> down = new HashSet<string>();

        /// <summary>
        /// An axis or button never set gives 0 or false here, while Unity throws for one not
        /// defined in its input settings.
        /// </summary>
        public static float GetAxisRaw(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0;
        public static bool GetButtonDown(string buttonName) => down.Contains(buttonName);

        // Host side: an axis held until set again, a button down for the next frame.
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;
        public static void PressButton(string buttonName) => down.Add(buttonName);
        internal static void EndFrame() => down.Clear();
        internal static void Reset() { axes.Clear(); down.Clear(); }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Random
    {
        static System.Random random = new System.Random();
        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)random.NextDouble() * (maxInclusive - minInclusive);
    }

    public static class Application
    {
        static string dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Assembly-CSharp");

        // Settable on the host side; made when asked for, as the engine does.
        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(dataPath); return dataPath; }
            set => dataPath = value;
        }

        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
    }

    public enum DeviceType { Unknown, Handheld, Console, Desktop }

    public static class SystemInfo
    {
        /// <summary>
        /// Always Desktop here; Unity reports the kind of device the game runs on.
        /// </summary>
        public static DeviceType deviceType => DeviceType.Desktop;
    }

    // Reads a local file at once.
    public class WWW
    {
        public bool isDone => true;
        public byte[] bytes { get; }
        public WWW(string url) { bytes = File.ReadAllBytes(url); }
    }

    // Editor only: draws nothing.
    public static class Gizmos
    {
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public class Sprite : Object { }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public bool flipX;
        public Bounds bounds;
    }

    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                foreach (GameObject go in PlayerLoop.All())
                    if (go.activeInHierarchy && go.CompareTag("MainCamera") && go.GetComponent<Camera>() != null) return go.GetComponent<Camera>();
                return null;
            }
        }
    }

    public class AudioClip : Object { }

    // There is no sound device: a clip played is written to the console.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1)
        {
            Console.WriteLine($"[sound] {clip?.name} at {position} volume {volume}");
        }
    }

    public struct AnimatorStateInfo
    {
        readonly string state;
        internal AnimatorStateInfo(string state) { this.state = state; }
        public bool IsName(string name) => state == name;
    }

    public class Animator : Behaviour
    {
        Dictionary<string, int> integers = new Dictionary<string, int>();
        float stateTime;

        // Host side: the current state, and for a state that ends, as its clip would, its length and the state after it.
        public string state = "";
        public Dictionary<string, (float length, string next)> clips = new Dictionary<string, (float, string)>();

        public void SetInteger(string name, int value) => integers[name] = value;
        public int GetInteger(string name) => integers.TryGetValue(name, out int v) ? v : 0;
        public void Play(string stateName) { state = stateName; stateTime = 0; }
        /// <summary>
        /// The layer index is ignored in this stub; Unity returns the state of the given layer.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(state);

        internal void Tick()
        {
            stateTime += Time.deltaTime;
            if (clips.TryGetValue(state, out var clip) && stateTime >= clip.length) Play(clip.next);
        }

        internal override Component Copy()
        {
            var a = (Animator)base.Copy();
            a.integers = new Dictionary<string, int>(integers);
            return a;
        }
    }
}
