using System;
using System.Threading;
using ABB.Robotics.Math;
using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Stations;
using RobotStudio.Services.RobApi;
using Xunit;

// StopDistanceSim is a singleton and the host's simulator is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VisualSafeMove2StopDistanceSimulator.Tests
{
    /// <summary>
    /// The station the tests share, made active before the add-in starts, as the host opens it: one
    /// IRC5 controller with one robot, a path with two targets, and a part.
    /// </summary>
    static class TestStation
    {
        public static readonly Station Station = new Station();
        public static readonly Mechanism Robot = new Mechanism { Name = "IRB", MechanismType = MechanismType.Robot };
        public static readonly RsIrc5Controller Controller = new RsIrc5Controller(Guid.NewGuid());
        public static RobRapid Rapid => ((RobControllerConnection)Controller.ControllerConnection.RobConnection).Rapid;

        static TestStation()
        {
            var task = new RsTask { Name = "T_ROB1", Mechanism = Robot, ActiveTool = new RsToolData() };
            Robot.Task = task;
            Controller.Tasks.Add(task);
            Controller.MechanicalUnits.Add(new MechanicalUnit { Name = "ROB_1", SystemName = "System1", MechanicalUnitType = MechanicalUnitType.Robot, Mechanism = Robot });
            var path = new RsPathProcedure { Name = "Path_10" };
            path.Instructions.Add(new RsMoveInstruction(new RsTarget { Name = "Target_10" }));
            path.Instructions.Add(new RsMoveInstruction(new RsTarget { Name = "Target_20" }));
            task.PathProcedures.Add(path);
            Station.Irc5Controllers.Add(Controller);
            Station.ActiveTask = task;
            Station.GraphicComponents.Add(Robot);
            Station.GraphicComponents.Add(new Part("Table", new Vector3(1, -1, 0), new Vector3(2, 1, 1)));
            Project.ActiveProject = Station;
        }

        /// <summary>Stops a simulation left running, puts the robot home and forgets the stops asked for.</summary>
        public static StopDistanceSim Start()
        {
            Project.ActiveProject = Station;
            if (Simulator.State == SimulationState.Running)
            {
                Simulator.Stop();
            }
            Move(0, 0);
            lock (Rapid.StopRequests)
            {
                Rapid.StopRequests.Clear();
            }
            StopDistanceSim.Instance.StopMethod = null;
            StopDistanceSim.Instance.DataRecorderSink.StopSpeed = 1.0;
            return StopDistanceSim.Instance;
        }

        /// <summary>Puts joint 1 at the angle and the TCP at x metres.</summary>
        public static void Move(double joint1Degrees, double tcpX)
        {
            Robot.SetJointValues(new[] { joint1Degrees * Math.PI / 180, 0, 0, 0, 0, 0 }, true);
            Robot.Task.ActiveTool.Frame.GlobalMatrix = new Matrix4 { Translation = new Vector3(tcpX, 0, 0) };
        }

        public static void MoveAndStep(double joint1Degrees, double tcpX, double milliseconds)
        {
            Move(joint1Degrees, tcpX);
            Simulator.Step(milliseconds);
        }

        public static int StopRequests()
        {
            lock (Rapid.StopRequests)
            {
                return Rapid.StopRequests.Count;
            }
        }

        public static void WaitFor(Func<bool> condition)
        {
            Assert.True(SpinWait.SpinUntil(condition, 10000), "timed out");
        }
    }
}
