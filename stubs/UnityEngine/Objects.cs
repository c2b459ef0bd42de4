// Stand-in for the Unity engine (not available here): game objects, their components, and the
// devices behind them (sound prints the clip's name, rendering is left to the start).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        public override string ToString() => name;
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public readonly Transform transform;
        public bool activeSelf = true;
        internal readonly List<Component> components = new List<Component>();

        /// <summary>
        /// Joins the scene being built; typeof(RectTransform) among the types makes it a UI object.
        /// </summary>
        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            transform = types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            Attach(transform);
            Engine.objects.Add(this);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new() => (T)Attach(new T());

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// Looks in this object and all its children, shown or not.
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

        public static GameObject FindGameObjectWithTag(string tag) => Engine.objects.FirstOrDefault(o => o.tag == tag && o.activeInHierarchy);

        private Component Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            return c;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();

        public bool CompareTag(string tag) => gameObject.tag == tag;
    }

    public class Transform : Component, IEnumerable
    {
        public Vector3 position;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Transform parent { get; private set; }
        private readonly List<Transform> children = new List<Transform>();

        /// <summary>
        /// Positions are kept in world space, so a new parent never moves the object.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            parent?.children.Remove(this);
            parent = newParent;
            newParent.children.Add(this);
        }

        public Transform FindChild(string name) => children.FirstOrDefault(c => c.gameObject.name == name);

        public IEnumerator GetEnumerator() => children.GetEnumerator();
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }

    public class MonoBehaviour : Component
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine(routine);
            c.Advance();
            Engine.coroutines.Add(c);
            return c;
        }

        public void StopCoroutine(Coroutine c) => c.done = true;
    }

    public class Camera : Component
    {
        public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();

        /// <summary>
        /// A plain mapping for a screen of 1600 x 958 pixels, 100 to a unit, centred on the camera.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p) => transform.position + new Vector3((p.x - 800) / 100, (p.y - 479) / 100, p.z);
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// Without a camera the UI is an overlay, whose world positions are screen points.
        /// </summary>
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => worldPoint;
    }

    public class SpriteRenderer : Component
    {
        public bool enabled = true;
    }

    public class Animator : Component
    {
        public void Play(string stateName)
        {
        }
    }

    public class AudioClip : Object
    {
    }

    /// <summary>
    /// The sound device: each clip played prints its name on standard output.
    /// </summary>
    public class AudioSource : Component
    {
        public void PlayOneShot(AudioClip clip) => Console.WriteLine("sound: " + clip.name);

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) => Console.WriteLine("sound: " + clip.name);
    }
}

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Text : Component
    {
        public string text = "";
    }
}
