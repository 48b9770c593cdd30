// A plain stand-in for the parts of the Unity engine that src/ and start/ call; Unity itself is not
// rebuilt. Nothing is drawn and no video or sound is decoded: a clip is its file's name and whether
// it plays. The start (start/Program.cs) builds the scene and runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    public class SerializeField : Attribute
    {
    }

    public enum Space
    {
        World,
        Self
    }

    public enum KeyCode
    {
        R
    }

    public enum AudioType
    {
        OGGVORBIS
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public static readonly Vector2 zero = new Vector2(0, 0);

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);

        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public static readonly Vector3 zero = new Vector3(0, 0, 0);
        public static readonly Vector3 one = new Vector3(1, 1, 1);
        public static readonly Vector3 right = new Vector3(1, 0, 0);
        public static readonly Vector3 up = new Vector3(0, 1, 0);

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    }

    // Angles in degrees; the math is System.Numerics'.
    public struct Quaternion
    {
        private const float Deg2Rad = MathF.PI / 180;
        internal System.Numerics.Quaternion q;

        // Turns about z, then x, then y, as Unity's Euler does.
        public static Quaternion Euler(float x, float y, float z) =>
            new Quaternion { q = System.Numerics.Quaternion.CreateFromYawPitchRoll(y * Deg2Rad, x * Deg2Rad, z * Deg2Rad) };

        public static float Angle(Quaternion a, Quaternion b)
        {
            float dot = Math.Min(Math.Abs(System.Numerics.Quaternion.Dot(a.q, b.q)), 1);
            return 2 * MathF.Acos(dot) / Deg2Rad;
        }

        public static Quaternion Slerp(Quaternion a, Quaternion b, float t) =>
            new Quaternion { q = System.Numerics.Quaternion.Slerp(a.q, b.q, Math.Clamp(t, 0, 1)) };
    }

    public struct Rect
    {
        public float width;
        public float height;
    }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);
    }

    public static class Time
    {
        // The start runs 60 frames a second.
        public static float deltaTime = 1f / 60;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogWarning(object message) => Console.WriteLine(message);
    }

    public static class Application
    {
        public static string dataPath;
        public static event Action quitting;

        /// <summary>
        /// Only the quitting event is raised and the process carries on, unlike Unity's player,
        /// which exits.
        /// </summary>
        public static void Quit() => quitting?.Invoke();
    }

    // The start sets the left mouse button's and the keyboard's state before each frame.
    public static class Input
    {
        public static Vector3 mousePosition;
        public static bool mouseHeld;
        public static bool mouseWentDown;
        public static bool mouseWentUp;
        public static KeyCode? keyWentDown;

        public static bool GetKeyDown(KeyCode key) => keyWentDown == key;

        /// <summary>
        /// Only button 0 is kept, so buttons 1 and 2 always give false in this stub, unlike Unity.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && mouseHeld;

        public static bool GetMouseButtonDown(int button) => button == 0 && mouseWentDown;

        public static bool GetMouseButtonUp(int button) => button == 0 && mouseWentUp;
    }

    public class Object
    {
        public string name;

        // Copies the object's components and children; a copied Button has its own onClick.
        public static GameObject Instantiate(GameObject original)
        {
            // The copy starts active whatever the original's state, unlike Unity's Instantiate,
            // which keeps that state.
            GameObject copy = new GameObject(original.name);
            copy.components.Clear();
            foreach (Component component in original.components)
            {
                Component clone = component.Copy();
                clone.gameObject = copy;
                copy.components.Add(clone);
                if (clone is Transform transform)
                {
                    copy.transform = transform;
                }
            }
            foreach (Transform child in original.transform)
            {
                Instantiate(child.gameObject).transform.SetParent(copy.transform);
            }
            return copy;
        }
    }

    public class GameObject : Object
    {
        private static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();

        public Transform transform { get; internal set; }
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            all.Add(this);
        }

        // The newest object of that name: each start builds its scene anew.
        public static GameObject Find(string name) => all.FindLast(o => o.name == name);

        // A RectTransform takes the place of the object's Transform.
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            if (component is Transform t)
            {
                components.Remove(transform);
                transform = t;
            }
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// Inactive children are searched too, unlike Unity's default, which skips inactive
        /// objects.
        /// </summary>
        public T GetComponentInChildren<T>()
        {
            T found = GetComponent<T>();
            foreach (Transform child in transform)
            {
                if (found == null)
                {
                    found = child.gameObject.GetComponentInChildren<T>();
                }
            }
            return found;
        }

        /// <summary>
        /// Only the flag changes and the object's scripts still get messages, whereas Unity stops
        /// Update on an inactive object.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal virtual Component Copy() => (Component)MemberwiseClone();
    }

    public class MonoBehaviour : Component
    {
        // Runs the routine to its end at once: the local file that it waits on is read at once.
        public void StartCoroutine(IEnumerator routine)
        {
            while (routine.MoveNext())
            {
            }
        }
    }

    // Positions are kept as they are set: no parent's transform is applied.
    public class Transform : Component, IEnumerable
    {
        private List<Transform> children = new List<Transform>();

        public Vector3 position;
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion rotation = Quaternion.Euler(0, 0, 0);
        public Transform parent { get; private set; }

        public void SetParent(Transform newParent)
        {
            parent?.children.Remove(this);
            parent = newParent;
            newParent.children.Add(this);
        }

        // Every caller turns the object about its own position, so only the rotation changes.
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            System.Numerics.Quaternion turn = System.Numerics.Quaternion.CreateFromAxisAngle(
                new System.Numerics.Vector3(axis.x, axis.y, axis.z), angle * MathF.PI / 180);
            rotation.q = System.Numerics.Quaternion.Normalize(turn * rotation.q);
        }

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        internal override Component Copy()
        {
            Transform copy = (Transform)base.Copy();
            copy.children = new List<Transform>();
            copy.parent = null;
            return copy;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Rect rect => new Rect { width = sizeDelta.x, height = sizeDelta.y };
    }

    public class Texture : Object
    {
    }

    public class MovieTexture : Texture
    {
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;

        public void Pause() => isPlaying = false;

        public void Stop() => isPlaying = false;
    }

    public class AudioClip : Object
    {
    }

    public class Material
    {
        public Texture mainTexture;
    }

    public class Renderer : Component
    {
        public Material material = new Material();
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;

        public void Pause() => isPlaying = false;

        public void Stop() => isPlaying = false;
    }

    // Reads the local file that a file:// address names, at once.
    public class WWW
    {
        private readonly string path;

        public bool isDone { get; private set; }

        public WWW(string url)
        {
            path = url.Substring("file://".Length);
            // A missing file throws here, unlike Unity's WWW, which reports the failure in its
            // error string.
            File.ReadAllBytes(path);
            isDone = true;
        }

        public MovieTexture GetMovieTexture() => new MovieTexture { name = Path.GetFileName(path) };

        public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType) =>
            new AudioClip { name = Path.GetFileName(path) };
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);

        public void RemoveAllListeners() => listeners.Clear();

        // Calls the listeners as they stood when it began, so a listener may change them.
        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray())
            {
                call();
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Button : Component
    {
        public bool interactable = true;
        public UnityEvent onClick = new UnityEvent();

        internal override Component Copy()
        {
            Button copy = (Button)base.Copy();
            copy.onClick = new UnityEvent();
            return copy;
        }
    }

    public class Text : Component
    {
        public string text;
    }
}
