// Stand-in for Unity's Animator, AnimatorStateInfo, Animation and AnimationClip: parameters, current state, clips and curves are kept; nothing is animated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        readonly string stateName, layerName, stateTag;
        internal AnimatorStateInfo(string stateName, string layerName, string stateTag)
        {
            this.stateName = stateName; this.layerName = layerName; this.stateTag = stateTag;
        }
        // A state answers to its short name and to its full path "Layer.State".
        public bool IsName(string name) => stateName != null && (name == stateName || name == layerName + "." + stateName);
        public bool IsTag(string tag) => stateTag != null && tag == stateTag;
    }

    public class Animator : Behaviour
    {
        // No controller asset is read here, so every parameter a caller sets exists, and no state carries a tag.
        // Parameters and state are run-time values: a copy of the object starts fresh.
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        [NonSerialized] string currentState = "";

        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0f;

        public void Play(string stateName) => currentState = stateName ?? "";

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            layerIndex == 0 ? new AnimatorStateInfo(currentState, "Base Layer", "") : new AnimatorStateInfo(null, null, null);
    }

    public sealed class AnimationClip : Object
    {
        (string path, Type type, string property, AnimationCurve curve)[] curves = new (string, Type, string, AnimationCurve)[0];

        public bool legacy { get; set; }

        // Replaces the curve animating that property of that object; a null curve removes it.
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            var next = new List<(string, Type, string, AnimationCurve)>();
            foreach (var c in curves)
                if (c.path != relativePath || c.type != type || c.property != propertyName) next.Add(c);
            if (curve != null) next.Add((relativePath, type, propertyName, curve));
            curves = next.ToArray();
        }
    }

    public sealed class Animation : Behaviour
    {
        List<string> clipNames = new List<string>();
        List<AnimationClip> clips = new List<AnimationClip>();
        public AnimationClip clip { get; set; }

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null) return;
            if (!clip.legacy) { Debug.LogError("The AnimationClip '" + clip.name + "' used by the Animation component must be marked as Legacy."); return; }
            int i = clipNames.IndexOf(newName);
            if (i >= 0) clips[i] = clip; else { clipNames.Add(newName); clips.Add(clip); }
        }
        public AnimationClip GetClip(string name) { int i = clipNames.IndexOf(name); return i >= 0 ? clips[i] : null; }

        // Plays the default clip; there is nothing to play without one.
        public bool Play() => clip != null;
    }
}
