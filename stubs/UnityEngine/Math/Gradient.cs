// Stand-in for Unity's Gradient: a new gradient is opaque white at every time (nothing sets its keys).
using System;

namespace UnityEngine
{
    [Serializable]
    public class Gradient
    {
        public Color Evaluate(float time) => Color.white;
    }
}
