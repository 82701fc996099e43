// Stand-in for the Unity engine: objects, components and the transform hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }
        internal bool destroyed;

        public static implicit operator bool(Object o) => o is not null && !o.destroyed;
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a ? a : null, b ? b : null);
        public static bool operator !=(Object a, Object b) => !(a == b);

        /// <summary>
        /// Copies a GameObject, or a component's GameObject, with its children and components.
        /// References into the copied hierarchy point at the copies; the copy joins the scene.
        /// </summary>
        public static Object Instantiate(Object original)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = Clone(source, map);
            copy.name = source.name + "(Clone)";
            foreach (Component c in map.Values.OfType<Component>())
            {
                for (Type t = c.GetType(); t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object value = f.GetValue(c);
                        if (value is Object o && map.TryGetValue(o, out Object mapped))
                            f.SetValue(c, mapped);
                        else if (value is Object[] array)
                            f.SetValue(c, Remap(array, map));
                        else if (value is List<Transform> list)
                            f.SetValue(c, list.Select(child => (Transform)map[child]).ToList());
                    }
                }
            }
            copy.transform.parent = null;
            Engine.Enter(copy);
            return map[original];
        }

        static GameObject Clone(GameObject source, Dictionary<Object, Object> map)
        {
            // MemberwiseClone copies every field, private and non-serialized ones included, and
            // the loop above remaps references held in private fields as well, whereas Unity's
            // Instantiate copies only serialized fields and leaves the others at their initial
            // values.
            var copy = (GameObject)source.MemberwiseClone();
            map[source] = copy;
            copy.components = source.components.Select(c => (Component)(map[c] = (Object)c.MemberwiseClone())).ToList();
            copy.transform = (Transform)map[source.transform];
            foreach (MonoBehaviour b in copy.components.OfType<MonoBehaviour>())
                b.awoken = b.started = false;
            foreach (Transform child in source.transform.children)
                Clone(child.gameObject, map);
            return copy;
        }

        static Array Remap(Object[] array, Dictionary<Object, Object> map)
        {
            var copy = (Object[])array.Clone();
            for (int i = 0; i < copy.Length; i++)
                if (copy[i] is not null && map.TryGetValue(copy[i], out Object mapped))
                    copy[i] = mapped;
            return copy;
        }

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj) => Engine.doomed.Add(obj);

        /// <summary>Every live component of that type in the scene.</summary>
        public static T[] FindObjectsOfType<T>() where T : Component =>
            Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
    }

    public class GameObject : Object
    {
        public int layer;
        public Transform transform;
        internal List<Component> components = new List<Component>();
        internal bool scene = true;

        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        /// <summary>A Transform subclass, such as RectTransform, replaces the object's transform.</summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            if (component is Transform t)
            {
                components.Remove(transform);
                transform = t;
            }
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public void SetActive(bool value)
        {
            activeSelf = value;
            if (value)
                Engine.Awake(this);
            else
                Engine.coroutines.RemoveAll(c => !c.owner.gameObject.activeInHierarchy);
        }

        internal IEnumerable<GameObject> Hierarchy() =>
            transform.children.SelectMany(child => child.gameObject.Hierarchy()).Prepend(this);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        /// <summary>Runs the routine to its first yield at once.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = this, routine = routine };
            Engine.coroutines.Add(coroutine);
            Engine.Resume(coroutine);
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine) => Engine.coroutines.Remove(routine);
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal int frame;
        internal double wakeAt;
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    /// <summary>Setting parent keeps the world pose. localScale is kept but does not scale children.</summary>
    public class Transform : Component
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        Transform parentTransform;
        internal List<Transform> children = new List<Transform>();

        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 worldPosition = position;
                Quaternion worldRotation = rotation;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = worldPosition;
                rotation = worldRotation;
            }
        }

        public Vector3 position
        {
            get => parentTransform is null ? localPosition : parentTransform.position + parentTransform.rotation * localPosition;
            set => localPosition = parentTransform is null ? value : Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position);
        }

        public Quaternion rotation
        {
            get => parentTransform is null ? localRotation : parentTransform.rotation * localRotation;
            set => localRotation = parentTransform is null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public Vector3 right => rotation * Vector3.right;
        public Vector3 forward => rotation * Vector3.forward;
    }

    public class RectTransform : Transform
    {
        public Vector2 offsetMin, offsetMax;
    }
}
