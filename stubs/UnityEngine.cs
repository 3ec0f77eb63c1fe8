// A plain stand-in for the Unity engine, written for this project from the game's own calls: only
// the members that src/ and example/ use. It renders and plays nothing; the host in example/ runs
// the frames and sets the input, screen and time for each of them.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        /// <summary>
        /// Removes a component from its object, or a whole object with its children at once.
        /// </summary>
        public static void Destroy(Object target)
        {
            if (target is Component component)
            {
                component.gameObject.components.Remove(component);
                return;
            }
            GameObject.all.RemoveAll(o =>
            {
                for (Transform t = o.transform; t != null; t = t.parent)
                {
                    if (t.gameObject == target) return true;
                }
                return false;
            });
        }

        /// <summary>
        /// The game passes its own game objects; the host keeps them when it loads another scene.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            ((GameObject)target).kept = true;
        }
    }

    public class GameObject : Object
    {
        /// <summary>
        /// Every live object, in the order made: the host runs them and the physics tests them.
        /// </summary>
        public static readonly List<GameObject> all = new List<GameObject>();
        public readonly List<Component> components = new List<Component>();
        public readonly Transform transform;
        public bool activeSelf { get; private set; } = true;
        public bool kept;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            all.Add(this);
        }

        public bool activeInHierarchy =>
            activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            return components.OfType<T>().FirstOrDefault();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
    }

    /// <summary>
    /// Position follows the parent's without its rotation or scale.
    /// </summary>
    public class Transform : Component
    {
        public Transform parent;
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Vector3 eulerAngles;

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public void Translate(float x, float y, float z)
        {
            position += new Vector3(x, y, z);
        }

        public void Rotate(float x, float y, float z)
        {
            eulerAngles += new Vector3(x, y, z);
        }
    }

    public struct Vector2
    {
        public float x, y;
        public static Vector2 zero => new Vector2(0, 0);

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Vector3
    {
        public float x, y, z;
        public static Vector3 one => new Vector3(1, 1, 1);

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
    }

    public struct Color
    {
        public float r, g, b, a;
        public static Color black => new Color(0, 0, 0, 1);

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public struct Bounds
    {
        public Vector3 extents;
    }

    public struct Rect
    {
        public Rect(float x, float y, float width, float height) { }
    }

    public class HeaderAttribute : System.Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class SpaceAttribute : System.Attribute
    {
        public SpaceAttribute(float height) { }
    }

    public enum KeyCode { None, Escape }

    /// <summary>
    /// The pointer and keys of the frame, as the host sets them; there is one pointer button.
    /// </summary>
    public static class Input
    {
        public static Vector3 mousePosition;
        public static bool buttonDown, button, buttonUp;
        public static KeyCode keyDown;

        public static bool GetMouseButtonDown(int button) => buttonDown;
        public static bool GetMouseButton(int button) => Input.button;
        public static bool GetMouseButtonUp(int button) => buttonUp;
        public static bool GetKeyDown(KeyCode key) => keyDown == key;
    }

    public static class Screen
    {
        public static int width, height;
    }

    public static class Time
    {
        public static float deltaTime;
    }

    /// <summary>
    /// An orthographic camera: its size is half the view's height in world units.
    /// </summary>
    public class Camera : Behaviour
    {
        public float orthographicSize;
        public float aspect => (float)Screen.width / Screen.height;

        public static Camera main =>
            GameObject.all.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);

        public Vector3 ScreenToWorldPoint(Vector3 point) => new Vector3(
            transform.position.x + (point.x * 2 / Screen.width - 1) * orthographicSize * aspect,
            transform.position.y + (point.y * 2 / Screen.height - 1) * orthographicSize, point.z);

        public Vector3 WorldToScreenPoint(Vector3 point) => new Vector3(
            ((point.x - transform.position.x) / (orthographicSize * aspect) + 1) * Screen.width / 2,
            ((point.y - transform.position.y) / orthographicSize + 1) * Screen.height / 2, point.z);
    }

    public class Collider2D : Behaviour
    {
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
    }

    public static class Physics2D
    {
        /// <summary>
        /// The game casts with a zero direction only: a point test against the boxes around each
        /// collider's position, the first enabled one on an active object winning.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            foreach (GameObject o in GameObject.all)
            {
                BoxCollider2D box = o.GetComponent<BoxCollider2D>();
                Vector3 at = o.transform.position;
                if (box != null && box.enabled && o.activeInHierarchy &&
                    System.Math.Abs(origin.x - at.x) <= box.size.x / 2 && System.Math.Abs(origin.y - at.y) <= box.size.y / 2)
                {
                    return new RaycastHit2D { collider = box };
                }
            }
            return new RaycastHit2D();
        }
    }

    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        /// <summary>
        /// Set from the art's size, as nothing is drawn here.
        /// </summary>
        public Bounds bounds;
    }

    public class Animator : Behaviour
    {
        public void SetTrigger(string name) { }
    }

    public class AudioSource : Behaviour
    {
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public class Texture2D : Object
    {
        public static readonly Texture2D whiteTexture = new Texture2D();
    }

    /// <summary>
    /// Immediate-mode drawing; nothing is rendered here.
    /// </summary>
    public static class GUI
    {
        public static Color color;

        public static void DrawTexture(Rect position, Texture2D image) { }
    }

    public static class Resources
    {
        /// <summary>
        /// The file Resources/PATH.* beside the program, or null when there is none.
        /// </summary>
        public static T Load<T>(string path) where T : Object, new()
        {
            string folder = Path.Combine(System.AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            string file = Directory.Exists(folder) ? Directory.GetFiles(folder, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            if (file == null) return null;
            T asset = new T { name = Path.GetFileName(path) };
            if (asset is TextAsset textAsset) textAsset.text = File.ReadAllText(file);
            return asset;
        }
    }

    /// <summary>
    /// Settings kept in a file in the working directory, one KEY=value line each.
    /// </summary>
    public static class PlayerPrefs
    {
        private const string file = "PlayerPrefs.txt";

        private static Dictionary<string, string> read() => File.Exists(file)
            ? File.ReadAllLines(file).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1])
            : new Dictionary<string, string>();

        private static void write(string key, string value)
        {
            Dictionary<string, string> values = read();
            values[key] = value;
            File.WriteAllLines(file, values.Select(p => p.Key + "=" + p.Value));
        }

        public static bool HasKey(string key) => read().ContainsKey(key);
        public static string GetString(string key, string defaultValue) => read().GetValueOrDefault(key, defaultValue);
        public static int GetInt(string key, int defaultValue) => HasKey(key) ? int.Parse(read()[key]) : defaultValue;
        public static void SetString(string key, string value) => write(key, value);
        public static void SetInt(string key, int value) => write(key, value.ToString());
        public static void DeleteAll() => File.Delete(file);
    }

    /// <summary>
    /// Records the requests for the host to act on.
    /// </summary>
    public static class Application
    {
        public static bool quitRequested;
        public static int levelRequested = -1;

        public static void Quit() { quitRequested = true; }
        public static void LoadLevel(int index) { levelRequested = index; }
    }
}
