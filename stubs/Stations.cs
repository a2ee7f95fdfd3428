// Stand-in for the host program's station model (not the real host): a station that a test builds
// with IRC5 controllers, robots whose joint values and tool frame it sets, paths, and box-shaped parts.
using System;
using System.Collections.Generic;
using System.Linq;
using ABB.Robotics.Math;
using RobotStudio.Services.RobApi;

namespace ABB.Robotics.RobotStudio.Stations
{
    public class Station : Project
    {
        public static Station ActiveStation => ActiveProject as Station;

        public List<RsIrc5Controller> Irc5Controllers { get; } = new List<RsIrc5Controller>();
        public List<GraphicComponent> GraphicComponents { get; } = new List<GraphicComponent>();
        public RsTask ActiveTask { get; set; }
        public BuiltInDataRecorderSignals BuiltInDataRecorderSignals => new BuiltInDataRecorderSignals(this);

        public GraphicComponent[] FindGraphicComponentsByType(Type type) => GraphicComponents.Where(type.IsInstanceOfType).ToArray();
    }

    public class BuiltInDataRecorderSignals
    {
        internal BuiltInDataRecorderSignals(Station station)
        {
            ControllerSignals = new ControllerSignals(station);
        }

        public ControllerSignals ControllerSignals { get; }
    }

    public class ControllerSignals
    {
        private readonly Station station;

        internal ControllerSignals(Station station)
        {
            this.station = station;
        }

        /// <summary>ToolTcpSpeed: the TCP's move over the step, as float m/s.</summary>
        public DataRecorderSignal GetMotionSignal(Guid systemId, string mechanicalUnit, BuiltInDataRecorderMotionSignal signal)
        {
            var mechanism = FindMechanism(systemId, mechanicalUnit);
            Vector3? last = null;
            return new DataRecorderSignal(stepSeconds =>
            {
                var tcp = mechanism.Task.ActiveTool.Frame.GlobalMatrix.Translation;
                float speed = last.HasValue && stepSeconds > 0 ? (float)((tcp - last.Value).Length() / stepSeconds) : 0f;
                last = tcp;
                return speed;
            });
        }

        /// <summary>The joint value of the axis (from 1), as double radians.</summary>
        public DataRecorderSignal GetJointSignalByMechanicalUnit(Guid systemId, string mechanicalUnit, int axis)
        {
            var mechanism = FindMechanism(systemId, mechanicalUnit);
            return new DataRecorderSignal(stepSeconds => mechanism.GetJointValues()[axis - 1]);
        }

        private Mechanism FindMechanism(Guid systemId, string mechanicalUnit) =>
            station.Irc5Controllers.First(c => Guid.Parse(c.SystemId) == systemId).MechanicalUnits.First(u => u.Name == mechanicalUnit).Mechanism;
    }

    public class RsIrc5Controller
    {
        public RsIrc5Controller(Guid systemId)
        {
            SystemId = systemId.ToString();
            ControllerConnection = new ControllerConnection { RobConnection = new RobControllerConnection(this) };
        }

        public string SystemId { get; }
        public List<RsTask> Tasks { get; } = new List<RsTask>();
        public List<MechanicalUnit> MechanicalUnits { get; } = new List<MechanicalUnit>();
        public ControllerConnection ControllerConnection { get; }
    }

    public class ControllerConnection
    {
        public object RobConnection { get; internal set; }
    }

    public enum MechanicalUnitType { Robot, External }

    public class MechanicalUnit
    {
        public string Name { get; set; }
        public string SystemName { get; set; }
        public MechanicalUnitType MechanicalUnitType { get; set; }
        public Mechanism Mechanism { get; set; }
    }

    public class GraphicComponent
    {
        public string Name { get; set; }
    }

    public enum MechanismType { Robot }

    public class Mechanism : GraphicComponent
    {
        private double[] jointValues = new double[6];

        public MechanismType MechanismType { get; set; }
        public RsTask Task { get; set; }

        public double[] GetJointValues() => (double[])jointValues.Clone();

        public void SetJointValues(double[] values, bool notifyChange)
        {
            jointValues = (double[])values.Clone();
        }
    }

    public class RsTask
    {
        public string Name { get; set; }
        public Mechanism Mechanism { get; set; }
        public RsToolData ActiveTool { get; set; }
        public List<RsPathProcedure> PathProcedures { get; } = new List<RsPathProcedure>();
    }

    public class RsToolData
    {
        public Transform Frame { get; } = new Transform();
    }

    public class Transform
    {
        public Matrix4 GlobalMatrix { get; set; }
    }

    public class RsPathProcedure
    {
        public string Name { get; set; }
        public List<RsInstruction> Instructions { get; } = new List<RsInstruction>();
    }

    public class RsInstruction
    {
    }

    public class RsMoveInstruction : RsInstruction
    {
        private readonly RsTarget toTarget;

        public RsMoveInstruction(RsTarget toTarget)
        {
            this.toTarget = toTarget;
        }

        public RsTarget GetToTarget() => toTarget;
    }

    public class RsTarget
    {
        public string Name { get; set; }
        public Transform Transform { get; } = new Transform();
    }

    public class Face
    {
    }

    /// <summary>A part whose geometry is the box between two corners.</summary>
    public class Part : GraphicComponent
    {
        private readonly double[] min, max;

        public Part(string name, Vector3 min, Vector3 max)
        {
            Name = name;
            this.min = new[] { min.x, min.y, min.z };
            this.max = new[] { max.x, max.y, max.z };
        }

        public string UniqueId { get; } = Guid.NewGuid().ToString();

        /// <summary>The first point where the ray from origin along direction meets the box.</summary>
        public bool IntersectRay(Vector3 origin, Vector3 direction, out Vector3 hitPoint, out Face face)
        {
            double[] o = { origin.x, origin.y, origin.z }, d = { direction.x, direction.y, direction.z };
            double near = 0, far = double.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                double t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
                near = System.Math.Max(near, System.Math.Min(t1, t2));
                far = System.Math.Min(far, System.Math.Max(t1, t2));
            }
            bool hit = near <= far;
            hitPoint = new Vector3(o[0] + d[0] * near, o[1] + d[1] * near, o[2] + d[2] * near);
            face = hit ? new Face() : null;
            return hit;
        }
    }
}
