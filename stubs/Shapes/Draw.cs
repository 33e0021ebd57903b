// Stand-in for the Shapes immediate-mode renderer: nothing is drawn; the global draw state is kept and
// each draw call of the current frame is recorded with its arguments, so what a frame would draw can be read.
using System.Collections.Generic;
using UnityEngine;

namespace Shapes
{
    public enum ShapesBlendMode { Opaque, Transparent, Additive, Multiplicative, Screen }
    public enum LineGeometry { Flat2D, Billboard, Volumetric3D }
    public enum DiscGeometry { Flat2D, Billboard }
    public enum LineEndCap { None, Square, Round }

    public class DrawCall
    {
        public string shape;
        public object[] args;
        public ShapesBlendMode blendMode;
        public LineGeometry lineGeometry;
        public DiscGeometry discGeometry;
    }

    public static class Draw
    {
        public static ShapesBlendMode BlendMode = ShapesBlendMode.Opaque;
        public static LineGeometry LineGeometry = LineGeometry.Flat2D;
        public static DiscGeometry DiscGeometry = DiscGeometry.Flat2D;
        /// <summary>
        /// Unlike Shapes, nothing is rendered: each call lands here with the blend mode and
        /// geometry in force when it was made.
        /// </summary>
        public static readonly List<DrawCall> Calls = new List<DrawCall>();
        static int frame = -1;

        static void Record(string shape, params object[] args)
        {
            // The first call of a new frame empties the list, so a frame that draws nothing leaves
            // the previous frame's calls in place.
            if (frame != Time.frameCount) { Calls.Clear(); frame = Time.frameCount; }
            Calls.Add(new DrawCall { shape = shape, args = args, blendMode = BlendMode, lineGeometry = LineGeometry, discGeometry = DiscGeometry });
        }

        public static void Line(Vector3 start, Vector3 end, float thickness, LineEndCap endCaps, Color colorStart, Color colorEnd) => Record("Line", start, end, thickness, endCaps, colorStart, colorEnd);
        public static void LineDashed(Vector3 start, Vector3 end, float thickness, LineEndCap endCaps, Color colorStart, Color colorEnd) => Record("LineDashed", start, end, thickness, endCaps, colorStart, colorEnd);
        public static void Disc(Vector3 pos, Vector3 normal, float radius, Color color) => Record("Disc", pos, Quaternion.LookRotation(normal), radius, color);
        public static void Disc(Vector3 pos, Quaternion rot, float radius, Color color) => Record("Disc", pos, rot, radius, color);
        public static void DiscGradientAngular(Vector3 pos, Vector3 normal, float radius, Color colorStart, Color colorEnd) => Record("DiscGradientAngular", pos, Quaternion.LookRotation(normal), radius, colorStart, colorEnd);
        public static void DiscGradientAngular(Vector3 pos, Quaternion rot, float radius, Color colorStart, Color colorEnd) => Record("DiscGradientAngular", pos, rot, radius, colorStart, colorEnd);
        public static void Ring(Vector3 pos, Vector3 normal, float radius, float thickness, Color color) => Record("Ring", pos, Quaternion.LookRotation(normal), radius, thickness, color);
        public static void Ring(Vector3 pos, Quaternion rot, float radius, float thickness, Color color) => Record("Ring", pos, rot, radius, thickness, color);
        public static void RingDashed(Vector3 pos, Vector3 normal, float radius, float thickness, Color color) => Record("RingDashed", pos, Quaternion.LookRotation(normal), radius, thickness, color);
        public static void RingDashed(Vector3 pos, Quaternion rot, float radius, float thickness, Color color) => Record("RingDashed", pos, rot, radius, thickness, color);
        public static void RingGradientAngular(Vector3 pos, Vector3 normal, float radius, float thickness, Color colorStart, Color colorEnd) => Record("RingGradientAngular", pos, Quaternion.LookRotation(normal), radius, thickness, colorStart, colorEnd);
        public static void RingGradientAngular(Vector3 pos, Quaternion rot, float radius, float thickness, Color colorStart, Color colorEnd) => Record("RingGradientAngular", pos, rot, radius, thickness, colorStart, colorEnd);
        public static void RingGradientAngularDashed(Vector3 pos, Vector3 normal, float radius, float thickness, Color colorStart, Color colorEnd) => Record("RingGradientAngularDashed", pos, Quaternion.LookRotation(normal), radius, thickness, colorStart, colorEnd);
        public static void RingGradientAngularDashed(Vector3 pos, Quaternion rot, float radius, float thickness, Color colorStart, Color colorEnd) => Record("RingGradientAngularDashed", pos, rot, radius, thickness, colorStart, colorEnd);
        public static void Pie(Vector3 pos, Vector3 normal, float radius, float angleStart, float angleEnd, Color color) => Record("Pie", pos, Quaternion.LookRotation(normal), radius, angleStart, angleEnd, color);
        public static void Pie(Vector3 pos, Quaternion rot, float radius, float angleStart, float angleEnd, Color color) => Record("Pie", pos, rot, radius, angleStart, angleEnd, color);
        public static void PieGradientAngular(Vector3 pos, Vector3 normal, float radius, float angleStart, float angleEnd, Color colorStart, Color colorEnd) => Record("PieGradientAngular", pos, Quaternion.LookRotation(normal), radius, angleStart, angleEnd, colorStart, colorEnd);
        public static void PieGradientAngular(Vector3 pos, Quaternion rot, float radius, float angleStart, float angleEnd, Color colorStart, Color colorEnd) => Record("PieGradientAngular", pos, rot, radius, angleStart, angleEnd, colorStart, colorEnd);
        public static void Arc(Vector3 pos, float radius, float thickness, float angleStart, float angleEnd, Color color) => Record("Arc", pos, radius, thickness, angleStart, angleEnd, color);
        public static void ArcDashed(Vector3 pos, float radius, float thickness, float angleStart, float angleEnd, Color color) => Record("ArcDashed", pos, radius, thickness, angleStart, angleEnd, color);
        public static void ArcGradientAngular(Vector3 pos, float radius, float thickness, float angleStart, float angleEnd, Color colorStart, Color colorEnd) => Record("ArcGradientAngular", pos, radius, thickness, angleStart, angleEnd, colorStart, colorEnd);
        public static void ArcGradientAngularDashed(Vector3 pos, float radius, float thickness, float angleStart, float angleEnd, Color colorStart, Color colorEnd) => Record("ArcGradientAngularDashed", pos, radius, thickness, angleStart, angleEnd, colorStart, colorEnd);
        public static void Triangle(Vector3 a, Vector3 b, Vector3 c, Color colorA, Color colorB, Color colorC) => Record("Triangle", a, b, c, colorA, colorB, colorC);
        public static void Quad(Vector3 a, Vector3 b, Vector3 c, Vector3 d, Color colorA, Color colorB, Color colorC, Color colorD) => Record("Quad", a, b, c, d, colorA, colorB, colorC, colorD);
    }
}
