using System;
using System.Collections.Generic;

namespace Wing.Gizmos
{
    // One snap per type, created on first use and kept, so Enable and Precision persist.
    public class SnapFactory
    {
        private readonly Dictionary<ESnapType, ISnap> _snaps = new Dictionary<ESnapType, ISnap>();

        public ISnap Get(ESnapType type)
        {
            ISnap snap;
            if (!_snaps.TryGetValue(type, out snap))
            {
                snap = Create(type);
                _snaps[type] = snap;
            }

            return snap;
        }

        private static ISnap Create(ESnapType type)
        {
            switch (type)
            {
                case ESnapType.Move:
                    return new MoveSnap();
                case ESnapType.Scale:
                    return new ScaleSnap();
                case ESnapType.Rotate:
                    return new RotateSnap();
                case ESnapType.Angle:
                    return new AngleSnap();
                case ESnapType.Grid:
                    return new GridSnap();
                default:
                    throw new ArgumentOutOfRangeException("type", type, "Unknown snap type");
            }
        }
    }
}
