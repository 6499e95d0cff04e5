// A headless stand-in for the Unity engine: Time, Screen, Input, Camera, Light, renderers,
// Animation, ParticleSystem, PlayerPrefs, Application, SceneManager and the inspector attributes.
// Nothing is drawn or played; each keeps the state the scripts read.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        internal static double now, sinceLoad;

        public static float timeScale = 1;
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time => (float)now;
        public static float timeSinceLevelLoad => (float)sinceLoad;
    }

    public static class Screen
    {
        // stand-in host: settable.
        public static int width = 1920, height = 1080;
    }

    public enum KeyCode { None = 0, Escape = 27, R = 114 }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position, deltaPosition;
        public float deltaTime;
        public TouchPhase phase;
        public int fingerId;
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>();
        static readonly bool[] mouse = new bool[3], mouseDown = new bool[3], mouseUp = new bool[3];
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static Touch[] touches = new Touch[0];

        // stand-in host: settable.
        public static Vector3 mousePosition { get; set; }

        public static bool GetKey(KeyCode key) => keys.Contains(key);
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        public static bool GetMouseButton(int button) => mouse[button];
        public static bool GetMouseButtonDown(int button) => mouseDown[button];
        public static bool GetMouseButtonUp(int button) => mouseUp[button];
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float value) ? value : 0;

        // stand-in host: a key held or let go; going down counts for GetKeyDown in the next frame.
        public static void SetKey(KeyCode key, bool held)
        {
            if (!held) keys.Remove(key);
            else if (keys.Add(key)) keysDown.Add(key);
        }

        // stand-in host: likewise GetMouseButtonDown / GetMouseButtonUp.
        public static void SetMouseButton(int button, bool held)
        {
            if (held && !mouse[button]) mouseDown[button] = true;
            if (!held && mouse[button]) mouseUp[button] = true;
            mouse[button] = held;
        }

        // stand-in host: the fingers on the screen until the next call.
        public static void SetTouches(params Touch[] touches) => Input.touches = touches;

        // stand-in host.
        public static void SetAxis(string name, float value) => axes[name] = value;

        internal static void EndFrame()
        {
            keysDown.Clear();
            Array.Clear(mouseDown);
            Array.Clear(mouseUp);
        }

        internal static void Reset()
        {
            EndFrame();
            keys.Clear();
            Array.Clear(mouse);
            axes.Clear();
            touches = new Touch[0];
            mousePosition = Vector3.zero;
        }
    }

    // Always orthographic, looking along its forward; the screen's middle is the camera's position.
    public class Camera : Behaviour
    {
        public bool orthographic = true;
        // Half the view's height in world units.
        public float orthographicSize = 5;

        public float aspect => (float)Screen.width / Screen.height;

        // The first enabled camera made in the scene.
        public static Camera main
        {
            get
            {
                foreach (Component c in Runtime.components)
                    if (c is Camera camera && !c.destroyed && camera.enabled && c.gameObject.activeInHierarchy) return camera;
                return null;
            }
        }

        public Ray ScreenPointToRay(Vector3 pos)
        {
            Transform t = transform;
            float h = orthographicSize;
            return new Ray(t.position + t.right * ((pos.x / Screen.width - 0.5f) * 2 * h * aspect) + t.up * ((pos.y / Screen.height - 0.5f) * 2 * h), t.forward);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position) => new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 d = position - t.position;
            float h = orthographicSize;
            return new Vector3((Vector3.Dot(d, t.right) / (2 * h * aspect) + 0.5f) * Screen.width,
                (Vector3.Dot(d, t.up) / (2 * h) + 0.5f) * Screen.height, Vector3.Dot(d, t.forward));
        }
    }

    public enum LightShadows { None, Hard, Soft }

    public class Light : Behaviour
    {
        public LightShadows shadows;
    }

    public class Material : Object { }

    public class Sprite : Object { }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;

        public bool isVisible => enabled;

        // From the object's position and lossy scale.
        public Bounds bounds => new Bounds(transform.position, Vector3.Abs(transform.lossyScale));
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    [Serializable]
    public class AnimationState
    {
        public string name;
        public float length;
        public float speed = 1;
        public bool loop;
    }

    public class Animation : Behaviour
    {
        [SerializeField]
        List<AnimationState> clips = new List<AnimationState>();
        AnimationState playing;
        double started;

        public AnimationState this[string name] => clips.Find(c => c.name == name);

        // A clip that does not loop stops after its length divided by its speed (scaled time).
        public bool isPlaying => playing != null && (playing.loop || (Time.now - started) * playing.speed < playing.length);

        // A clip that is playing goes on without starting again.
        public bool Play(string animation)
        {
            AnimationState clip = this[animation];
            if (clip == null) return false;
            if (clip != playing || !isPlaying)
            {
                playing = clip;
                started = Time.now;
            }
            return true;
        }

        public void Stop() => playing = null;

        // stand-in host: a clip of the given length.
        public void AddClip(string name, float length, bool loop = false) =>
            clips.Add(new AnimationState { name = name, length = length, loop = loop });
    }

    public class ParticleSystem : Component
    {
        public float duration = 5;
        public float startLifetime = 5;
        public Color startColor = Color.white;

        // No particles are made, so there is nothing to stop.
        public void Stop() { }
    }

    public static class PlayerPrefs
    {
        // stand-in host: the file that keeps the values between runs, one "key=value" a line.
        public static string path = Path.Combine(AppContext.BaseDirectory, "prefs.txt");

        static Dictionary<string, int> values;
        static string loadedFrom;

        static Dictionary<string, int> Values()
        {
            if (values != null && loadedFrom == path) return values;
            values = new Dictionary<string, int>();
            loadedFrom = path;
            if (File.Exists(path))
                foreach (string line in File.ReadAllLines(path))
                {
                    int i = line.LastIndexOf('=');
                    values[line.Substring(0, i)] = int.Parse(line.Substring(i + 1));
                }
            return values;
        }

        public static int GetInt(string key, int defaultValue = 0) => Values().TryGetValue(key, out int value) ? value : defaultValue;

        public static void SetInt(string key, int value)
        {
            Values()[key] = value;
            File.WriteAllLines(path, values.Select(p => p.Key + "=" + p.Value));
        }
    }

    public static class Application
    {
        public static void Quit() => Runtime.quit = true;

        // Nothing is opened: the address is printed.
        public static void OpenURL(string url) => Console.WriteLine(url);
    }

    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public sealed class HideInInspector : Attribute { }

    public sealed class SerializeField : Attribute { }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Done at the end of the frame: every scene object goes and Runtime.sceneBuilder builds the scene.
        public static void LoadScene(int sceneBuildIndex) => Runtime.sceneToLoad = sceneBuildIndex;
    }
}
