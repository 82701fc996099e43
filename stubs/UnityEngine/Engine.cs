// Stand-in for the Unity engine: the scene, the frame loop, messages, coroutines and box physics.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>What the Unity player does: loads scenes and runs frames of 1/60 s.</summary>
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<Object> doomed = new List<Object>();
        internal static string sceneToLoad;
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        static double fixedTime;

        /// <summary>Starts playing from the scene registered under that name, as a new run.</summary>
        public static void Play(string scene)
        {
            Time.now = fixedTime = 0;
            Time.frameCount = 0;
            Input.Reset();
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            PlayerPrefs.values = null;
            Application.isPlaying = true;
            Load(scene);
        }

        /// <summary>Takes a hierarchy out of the scene, as a prefab asset: no messages, no collisions.</summary>
        public static void Prefab(GameObject root)
        {
            foreach (GameObject g in root.Hierarchy())
            {
                g.scene = false;
                objects.Remove(g);
            }
        }

        /// <summary>Runs frames for that long, or until the game quits.</summary>
        public static void Run(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds * 60) && Application.isPlaying; i++)
                Frame();
        }

        /// <summary>
        /// One frame. Outside play mode only the Update of [ExecuteInEditMode] behaviours runs.
        /// </summary>
        public static void Frame()
        {
            Time.frameCount++;
            Time.now += 1.0 / 60;
            Time.deltaTime = 1f / 60;
            foreach (MonoBehaviour b in Behaviours().Where(b => !b.started && Live(b)))
            {
                b.started = true;
                Invoke(b, "Start");
            }
            while (Application.isPlaying && fixedTime + Time.fixedDeltaTime <= Time.now + 1e-6)
            {
                fixedTime += Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Send("FixedUpdate");
                Physics();
            }
            Time.deltaTime = 1f / 60;
            Send("Update");
            foreach (Coroutine c in coroutines.ToList())
            {
                if (!coroutines.Contains(c) || c.frame == Time.frameCount || Time.now < c.wakeAt - 1e-6)
                    continue;
                if (c.owner && c.owner.gameObject.activeInHierarchy)
                    Resume(c);
                else
                    coroutines.Remove(c);
            }
            // Every live behaviour on an object with an Animator gets OnAnimatorIK with layer 0
            // each frame here; Unity calls it only for animator layers that have IK Pass turned
            // on.
            foreach (MonoBehaviour b in Behaviours().Where(b => b.GetComponent<Animator>()))
                Call(b, "OnAnimatorIK", 0);

            Input.keys.Clear();
            foreach (Object o in doomed)
            {
                if (o is Component c)
                {
                    c.gameObject.components.Remove(c);
                    c.destroyed = true;
                    continue;
                }
                var g = (GameObject)o;
                g.transform.parent = null;
                foreach (GameObject child in g.Hierarchy())
                    Remove(child);
            }
            doomed.Clear();
            if (sceneToLoad != null)
            {
                string scene = sceneToLoad;
                sceneToLoad = null;
                Load(scene);
            }
        }

        internal static void Resume(Coroutine c)
        {
            c.frame = Time.frameCount;
            if (!c.routine.MoveNext())
                coroutines.Remove(c);
            else
                c.wakeAt = c.routine.Current is WaitForSeconds wait ? Time.now + wait.seconds : 0;
        }

        static void Load(string scene)
        {
            foreach (GameObject g in objects.ToList())
                Remove(g);
            coroutines.Clear();
            touching.Clear();
            Application.loadedLevelName = scene;
            SceneManager.scenes[scene]();
            foreach (GameObject root in objects.Where(g => g.transform.parent is null).ToList())
                Awake(root);
        }

        /// <summary>
        /// Removal here sends no OnDisable or OnDestroy, whether an object is destroyed or its
        /// scene is unloaded, unlike Unity, which sends both.
        /// </summary>
        static void Remove(GameObject g)
        {
            coroutines.RemoveAll(c => ReferenceEquals(c.owner.gameObject, g));
            objects.Remove(g);
            g.destroyed = true;
            g.components.ForEach(c => c.destroyed = true);
        }

        /// <summary>Puts a new copy into the scene; its active behaviours wake at once.</summary>
        internal static void Enter(GameObject root)
        {
            foreach (GameObject g in root.Hierarchy())
            {
                g.scene = true;
                objects.Add(g);
            }
            Awake(root);
        }

        /// <summary>Wakes, once, each behaviour in the hierarchy whose object is active.</summary>
        internal static void Awake(GameObject root)
        {
            foreach (GameObject g in root.Hierarchy())
            {
                foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList())
                {
                    // Only Awake is sent here; Unity also calls OnEnable on each enabled behaviour
                    // right after its Awake.
                    if (g.scene && !b.awoken && g.activeInHierarchy)
                    {
                        b.awoken = true;
                        Invoke(b, "Awake");
                    }
                }
            }
        }

        static List<MonoBehaviour> Behaviours() =>
            objects.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();

        static void Send(string message) => Behaviours().ForEach(b => Call(b, message));

        static void Send(GameObject g, string message, object argument) =>
            g.components.OfType<MonoBehaviour>().ToList().ForEach(b => Call(b, message, argument));

        /// <summary>
        /// Messages go only to enabled behaviours on active objects, and outside play mode only to
        /// [ExecuteInEditMode] ones.
        /// </summary>
        static void Call(MonoBehaviour b, string message, params object[] arguments)
        {
            if (Live(b))
                Invoke(b, message, arguments);
        }

        static bool Live(MonoBehaviour b) =>
            b && b.enabled && b.gameObject.scene && b.gameObject.activeInHierarchy
            && (Application.isPlaying || b.GetType().IsDefined(typeof(ExecuteInEditMode)));

        /// <summary>An exception in a message is printed and the frame goes on, as in the engine.</summary>
        static void Invoke(MonoBehaviour b, string message, params object[] arguments)
        {
            try
            {
                b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(b, arguments);
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine($"exception in {b.GetType().Name}.{message}: {e.InnerException.Message}");
            }
        }

        /// <summary>
        /// Moves bodies, then sends enter messages for boxes that begin to overlap and trigger exit
        /// messages for boxes that stop.
        /// </summary>
        static void Physics()
        {
            Array.ForEach(Object.FindObjectsOfType<Rigidbody>(), body => body.Step());
            Collider[] colliders = Object.FindObjectsOfType<Collider>();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Length; i++)
                for (int j = i + 1; j < colliders.Length; j++)
                    if (Overlap(colliders[i], colliders[j]))
                        now.Add((colliders[i], colliders[j]));

            // Any overlapping pair gets enter messages here, with or without a Rigidbody, and
            // solid boxes pass through each other; Unity needs a Rigidbody on at least one side
            // and keeps solid bodies apart.
            foreach ((Collider a, Collider b) in now.Except(touching))
            {
                if (a.isTrigger || b.isTrigger)
                {
                    Send(a.gameObject, "OnTriggerEnter", b);
                    Send(b.gameObject, "OnTriggerEnter", a);
                }
                else
                {
                    Vector3 velocity = Velocity(a) - Velocity(b);
                    Send(a.gameObject, "OnCollisionEnter", new Collision { relativeVelocity = velocity });
                    Send(b.gameObject, "OnCollisionEnter", new Collision { relativeVelocity = -velocity });
                }
            }
            // No OnCollisionExit, OnCollisionStay or OnTriggerStay is sent here, unlike Unity.
            foreach ((Collider a, Collider b) in touching.Except(now).Where(pair => pair.Item1.isTrigger || pair.Item2.isTrigger))
            {
                Send(a.gameObject, "OnTriggerExit", b);
                Send(b.gameObject, "OnTriggerExit", a);
            }
            touching = now;
        }

        static Vector3 Velocity(Collider c) => c.GetComponent<Rigidbody>() is Rigidbody body ? body.velocity : Vector3.zero;

        static bool Overlap(Collider a, Collider b)
        {
            // Rotation and scale are ignored, so boxes stay axis-aligned, unlike Unity's box
            // colliders, which turn with their object.
            Vector3 distance = a.transform.position - b.transform.position;
            Vector3 reach = (a.size + b.size) / 2;
            return Math.Abs(distance.x) < reach.x && Math.Abs(distance.y) < reach.y && Math.Abs(distance.z) < reach.z;
        }
    }
}
