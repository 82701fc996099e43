// Stand-in for the Unity engine: cameras, UI, assets, sound, animation and bodies. Nothing is drawn or
// heard: values are kept so they can be read, and sounds are printed.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour { }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
        public bool blocksRaycasts = true, interactable = true;
    }

    /// <summary>A blank placeholder asset with a name.</summary>
    public class Material : Object { public Material(string name) => this.name = name; }
    public class AudioClip : Object { public AudioClip(string name) => this.name = name; }
    public class AnimationClip : Object { public AnimationClip(string name) => this.name = name; }

    public class Renderer : Component
    {
        Material[] materials = new Material[0];
        /// <summary>Gets and sets a copy of the array.</summary>
        public Material[] sharedMaterials { get => (Material[])materials.Clone(); set => materials = (Material[])value.Clone(); }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1f;
        public void Play() => Print(clip);
        public void PlayOneShot(AudioClip clip) => Print(clip);
        void Print(AudioClip clip) => Console.WriteLine(FormattableString.Invariant($"sound {clip.name} at pitch {pitch:0.00} from {name}"));
    }

    public enum AvatarIKGoal { LeftFoot, RightFoot, LeftHand, RightHand }

    /// <summary>Keeps its parameters, its last CrossFade state and its IK weights and goals.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<object, object> values = new Dictionary<object, object>();
        public string state;

        public void SetBool(string name, bool value) => values[name] = value;
        public bool GetBool(string name) => values.TryGetValue(name, out object v) && (bool)v;
        public void SetFloat(string name, float value) => values[name] = value;
        public float GetFloat(string name) => values.TryGetValue(name, out object v) ? (float)v : 0f;
        public void CrossFade(string stateName, float normalizedTransitionDuration) => state = stateName;

        public void SetIKPositionWeight(AvatarIKGoal goal, float value) => values[(goal, "weight")] = value;
        public float GetIKPositionWeight(AvatarIKGoal goal) => values.TryGetValue((goal, "weight"), out object v) ? (float)v : 0f;
        public void SetIKRotationWeight(AvatarIKGoal goal, float value) => values[(goal, "rotationWeight")] = value;
        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) => values[(goal, "position")] = goalPosition;
        public Vector3 GetIKPosition(AvatarIKGoal goal) => values.TryGetValue((goal, "position"), out object v) ? (Vector3)v : Vector3.zero;
        public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) => values[(goal, "rotation")] = goalRotation;
    }

    /// <summary>Moved only by MovePosition and MoveRotation, in the next physics step. No gravity.</summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        Vector3? nextPosition;
        Quaternion? nextRotation;

        public void Sleep() => velocity = Vector3.zero;
        public void MovePosition(Vector3 position) => nextPosition = position;
        public void MoveRotation(Quaternion rotation) => nextRotation = rotation;

        internal void Step()
        {
            if (nextPosition is Vector3 position)
            {
                velocity = (position - transform.position) / Time.fixedDeltaTime;
                transform.position = position;
            }
            if (nextRotation is Quaternion rotation)
                transform.rotation = rotation;
            nextPosition = null;
            nextRotation = null;
        }
    }

    /// <summary>An axis-aligned box of the given size around its transform's position.</summary>
    public class Collider : Component
    {
        public Vector3 size = Vector3.one;
        public bool isTrigger;
    }

    public class Collision
    {
        public Vector3 relativeVelocity { get; internal set; }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }
}
