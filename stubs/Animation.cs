// Stand-in for Unity's animation (UnityEngine.Animator, AnimationClip, AnimationEvent). Parameters are kept by
// Animator.StringToHash. The placeholder clips the host gives stand in for the missing animation art: a clip
// plays once when the trigger of its name is set; "Walk", "Run" and "Crouch" loop while Speed is above zero.
// A clip's events call the named method with its int on the object's scripts, as Unity's animation events do.
// Each frame the animator writes its pose, the rest pose of the bones below it, before LateUpdate.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class AnimationEvent
    {
        public string functionName;
        public int intParameter;
        public float time;
    }

    public class AnimationClip : Object
    {
        public float length = 1;
        public AnimationEvent[] events = new AnimationEvent[0];
    }

    public class Animator : Behaviour
    {
        public AnimationClip[] clips = new AnimationClip[0];
        [System.NonSerialized] readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        [System.NonSerialized] readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        [System.NonSerialized] Dictionary<Transform, Quaternion> restPose;
        [System.NonSerialized] AnimationClip oneShot;
        [System.NonSerialized] float oneShotTime;
        [System.NonSerialized] AnimationClip loop;
        [System.NonSerialized] float loopTime;

        public static int StringToHash(string name)
        {
            unchecked
            {
                int hash = (int)2166136261;
                foreach (char c in name)
                {
                    hash = (hash ^ c) * 16777619;
                }
                return hash;
            }
        }

        public void SetBool(int id, bool value) => bools[id] = value;
        public bool GetBool(int id) => bools.TryGetValue(id, out bool value) && value;
        public void SetFloat(int id, float value) => floats[id] = value;
        public float GetFloat(int id) => floats.TryGetValue(id, out float value) ? value : 0;

        public void SetFloat(int id, float value, float dampTime, float deltaTime)
        {
            float current = GetFloat(id);
            floats[id] = dampTime <= 0 ? value : current + (value - current) * Mathf.Clamp01(deltaTime / dampTime);
        }

        /// <summary>
        /// Unlike Unity, no trigger parameter is stored: this restarts at once the clip whose name
        /// hashes to id. An id with no such clip is ignored, where Unity would log a warning.
        /// </summary>
        public void SetTrigger(int id)
        {
            AnimationClip clip = clips.FirstOrDefault(c => c != null && StringToHash(c.name) == id);
            if (clip != null)
            {
                oneShot = clip;
                oneShotTime = 0;
            }
        }

        /// <summary>
        /// Clips move no bones here: each frame every bone below is only reset to the rotation it
        /// first had, and the events passed are fired. Unity would sample the clip's curves
        /// instead.
        /// </summary>
        internal void Evaluate(float deltaTime)
        {
            if (!enabled)
            {
                return;
            }
            if (restPose == null)
            {
                restPose = new Dictionary<Transform, Quaternion>();
                Capture(transform);
            }
            foreach (KeyValuePair<Transform, Quaternion> bone in restPose)
            {
                bone.Key.localRotation = bone.Value;
            }
            string loopName = null;
            if (GetFloat(StringToHash("Speed")) > 0)
            {
                loopName = GetBool(StringToHash("Crouch")) ? "Crouch" : GetFloat(StringToHash("MovementZ")) > 1.5f ? "Run" : "Walk";
            }
            AnimationClip next = clips.FirstOrDefault(c => c != null && c.name == loopName);
            if (next != loop)
            {
                loop = next;
                loopTime = 0;
            }
            if (loop != null)
            {
                loopTime = Play(loop, loopTime, deltaTime);
                if (loopTime >= loop.length)
                {
                    loopTime -= loop.length;
                }
            }
            if (oneShot != null)
            {
                oneShotTime = Play(oneShot, oneShotTime, deltaTime);
                if (oneShotTime >= oneShot.length)
                {
                    oneShot = null;
                }
            }
        }

        void Capture(Transform bone)
        {
            foreach (Transform child in bone.children)
            {
                restPose[child] = child.localRotation;
                Capture(child);
            }
        }

        float Play(AnimationClip clip, float time, float deltaTime)
        {
            float next = time + deltaTime;
            foreach (AnimationEvent animationEvent in clip.events)
            {
                if (animationEvent.time >= time && animationEvent.time < next && enabled)
                {
                    Send(animationEvent);
                }
            }
            return next;
        }

        void Send(AnimationEvent animationEvent)
        {
            foreach (MonoBehaviour behaviour in gameObject.components.OfType<MonoBehaviour>().ToArray())
            {
                MethodInfo method = Engine.FindMethod(behaviour.GetType(), animationEvent.functionName, typeof(int));
                if (method != null)
                {
                    Engine.Call(() => method.Invoke(behaviour, new object[] { animationEvent.intParameter }));
                }
            }
        }
    }
}
