// Stand-in for the Unity engine (no engine runs here): logging, time, input, random numbers, maths,
// the application, resources and audio, as far as the scripts use them.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
    }

    /// <summary>
    /// deltaTime here never changes, whereas in Unity it is the measured length of the last frame.
    /// </summary>
    public static class Time
    {
        /// <summary>A fixed step, in seconds.</summary>
        public static float deltaTime => 0.1f;
    }

    public enum KeyCode
    {
        Mouse0
    }

    public static class Input
    {
        /// <summary>
        /// GetKeyDown answers only for Mouse0, from this flag set by the caller, so any other key
        /// always reads as not pressed, unlike Unity, which reports every key.
        /// </summary>
        internal static bool mouseDown;

        /// <summary>True in the frame of a click.</summary>
        public static bool GetKeyDown(KeyCode key) => key == KeyCode.Mouse0 && mouseDown;
    }

    public static class Random
    {
        static System.Random generator = new System.Random();

        public static void InitState(int seed) => generator = new System.Random(seed);

        /// <summary>The upper bound is excluded.</summary>
        public static int Range(int minInclusive, int maxExclusive) =>
            maxExclusive <= minInclusive ? minInclusive : generator.Next(minInclusive, maxExclusive);
    }

    public static class Mathf
    {
        public static int Min(int a, int b) => Math.Min(a, b);
        public static int Max(int a, int b) => Math.Max(a, b);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            float length = MathF.Sqrt(axis.x * axis.x + axis.y * axis.y + axis.z * axis.z);
            float half = angle * MathF.PI / 360f;
            float s = MathF.Sin(half) / length;
            return new Quaternion(axis.x * s, axis.y * s, axis.z * s, MathF.Cos(half));
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
            a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            Quaternion r = q * new Quaternion(v.x, v.y, v.z, 0) * new Quaternion(-q.x, -q.y, -q.z, q.w);
            return new Vector3(r.x, r.y, r.z);
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public static class Application
    {
        static string dataPath;

        /// <summary>A folder that exists; tests may point it at their own.</summary>
        public static string persistentDataPath
        {
            get => dataPath ??= Directory.CreateDirectory(Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "UnityEngineStandIn")).FullName;
            // Unity's persistentDataPath can only be read, but this stub adds a setter that
            // creates the folder and keeps its full path.
            set => dataPath = Directory.CreateDirectory(value).FullName;
        }

        public static event Action quitting;

        /// <summary>Ends the program: whoever runs the frames stops when quitting is raised.</summary>
        public static void Quit() => quitting?.Invoke();
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class Sprite : Object
    {
    }

    public static class Resources
    {
        /// <summary>
        /// The file under the Resources folder beside the program whose path without extension is
        /// path: a TextAsset for a text file, a Sprite for an image; null when there is none.
        /// </summary>
        public static Object Load(string path)
        {
            string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string folder = Path.GetDirectoryName(full);
            if (!Directory.Exists(folder)) return null;
            foreach (string file in Directory.GetFiles(folder, Path.GetFileName(full) + ".*"))
            {
                if (Path.GetFileNameWithoutExtension(file) != Path.GetFileName(full)) continue;
                string ext = Path.GetExtension(file).ToLowerInvariant();
                if (ext == ".png" || ext == ".jpg") return new Sprite { name = Path.GetFileName(full) };
                return new TextAsset { name = Path.GetFileName(full), text = File.ReadAllText(file) };
            }
            return null;
        }

        public static T Load<T>(string path) where T : Object => Load(path) as T;
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool isPlaying { get; private set; }

        /// <summary>Every clip played with PlayOneShot, oldest first, so that it can be shown.</summary>
        public List<AudioClip> playedOneShots = new List<AudioClip>();

        /// <summary>
        /// Play only notes whether a clip is set, and isPlaying stays true until Stop, whereas
        /// Unity sets it false when a clip that doesn't loop ends.
        /// </summary>
        public void Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;
        /// <summary>
        /// PlayOneShot only records the clip and makes no sound, unlike Unity, which plays it.
        /// </summary>
        public void PlayOneShot(AudioClip oneShot) => playedOneShots.Add(oneShot);
    }
}
