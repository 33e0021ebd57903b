// Stand-in for the Oculus integration's input and player controller: no headset is present, so
// nothing is pressed and the axes read 0 unless a test sets a state (as a player would press).
using System.Collections.Generic;
using UnityEngine;

public static class OVRInput
{
    public enum Button { None, One, Two, Three, Four, Start, PrimaryThumbstick, SecondaryThumbstick, Any }
    public enum Touch { None, PrimaryThumbRest, SecondaryThumbRest, Any }
    public enum Axis1D { None, PrimaryIndexTrigger, PrimaryHandTrigger, SecondaryIndexTrigger, SecondaryHandTrigger, Any }
    public enum Axis2D { None, PrimaryThumbstick, SecondaryThumbstick, Any }
    public enum Controller { None, LTouch, RTouch, Touch, Remote, Gamepad, Active, All }

    static readonly Dictionary<object, int> pressedAt = new Dictionary<object, int>();
    static readonly Dictionary<object, object> values = new Dictionary<object, object>();

    // Set while no frame runs: a press reads as GetDown during the next frame only.
    public static void Set(Button button, bool down) => SetPressed(button, down);
    public static void Set(Touch touch, bool down) => SetPressed(touch, down);
    public static void Set(Axis1D axis, float value) => values[axis] = value;
    public static void Set(Axis2D axis, Vector2 value) => values[axis] = value;
    public static void Reset() { pressedAt.Clear(); values.Clear(); }

    static void SetPressed(object key, bool down)
    {
        if (!down) pressedAt.Remove(key);
        else if (!pressedAt.ContainsKey(key)) pressedAt[key] = Time.frameCount;
    }

    static bool Held(object key, object any)
    {
        if (pressedAt.ContainsKey(key)) return true;
        if (!key.Equals(any)) return false;
        foreach (object k in pressedAt.Keys) if (k.GetType() == key.GetType()) return true;
        return false;
    }

    static bool Down(object key, object any)
    {
        foreach (KeyValuePair<object, int> p in pressedAt)
            if ((p.Key.Equals(key) || (key.Equals(any) && p.Key.GetType() == key.GetType())) && p.Value + 1 == Time.frameCount) return true;
        return false;
    }

    /// <summary>
    /// The controller argument is ignored: a state set here reads the same whichever controller is
    /// asked for, whereas OVRInput reads the state of the controller named.
    /// </summary>
    public static bool Get(Button button, Controller controller = Controller.Active) => Held(button, Button.Any);
    public static bool Get(Touch touch, Controller controller = Controller.Active) => Held(touch, Touch.Any);
    public static bool GetDown(Button button, Controller controller = Controller.Active) => Down(button, Button.Any);
    public static bool GetDown(Touch touch, Controller controller = Controller.Active) => Down(touch, Touch.Any);
    public static float Get(Axis1D axis, Controller controller = Controller.Active) => values.TryGetValue(axis, out object v) ? (float)v : 0f;
    public static Vector2 Get(Axis2D axis, Controller controller = Controller.Active) => values.TryGetValue(axis, out object v) ? (Vector2)v : Vector2.zero;
}

public class OVRPlayerController : MonoBehaviour
{
    public bool flipHands;
    public bool EnableRotation = true;
    public bool SnapRotation = true;
    public bool HaltUpdateMovement;

    public void SetHaltUpdateMovement(bool haltUpdateMovement) { HaltUpdateMovement = haltUpdateMovement; }
}
