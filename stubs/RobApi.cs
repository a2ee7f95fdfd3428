// Stand-in for the host program's robot controller API (not the real host): it keeps the RAPID stops
// asked for and the RAPID data set, and answers from the station's controller.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ABB.Robotics.RobotStudio.Stations;

namespace RobotStudio.Services.RobApi
{
    public enum RobStopMode { Quick }

    public enum RobMastershipResource { Rapid }

    public enum RobMechUnitType { ROBOT_MEC_UNIT, SINGLE_MEC_UNIT }

    public class RobApiException : Exception
    {
        public RobApiException(string message) : base(message) { }
    }

    public class RobControllerConnection
    {
        public RobControllerConnection(RsIrc5Controller controller)
        {
            Motion = new RobMotion(controller);
        }

        public RobRapid Rapid { get; } = new RobRapid();
        public RobMastership Mastership { get; } = new RobMastership();
        public RobData RobData { get; } = new RobData();
        public RobMotion Motion { get; }
    }

    public class RobRapid
    {
        /// <summary>The stop modes asked for, in order.</summary>
        public List<RobStopMode> StopRequests { get; } = new List<RobStopMode>();

        public Task StopExecution(RobStopMode mode, bool useStopTaskPanel)
        {
            lock (StopRequests)
            {
                StopRequests.Add(mode);
            }
            return Task.CompletedTask;
        }
    }

    public class RobMastership
    {
        public Task Request(RobMastershipResource resource) => Task.CompletedTask;

        public Task TryRelease(RobMastershipResource resource) => Task.CompletedTask;
    }

    public class RobData
    {
        public Dictionary<string, string> Values { get; } = new Dictionary<string, string>();

        public Task SetValue(string name, string value)
        {
            Values[name] = value;
            return Task.CompletedTask;
        }
    }

    public class RobMechUnitData
    {
        public string name;
    }

    public class RobMotion
    {
        private readonly RsIrc5Controller controller;

        internal RobMotion(RsIrc5Controller controller)
        {
            this.controller = controller;
        }

        public Task<RobMechUnitData[]> GetMechanicalUnitsData() =>
            Task.FromResult(controller.MechanicalUnits.Select(u => new RobMechUnitData { name = u.Name }).ToArray());

        public Task<RobMechUnitType> GetMechUnitType(string name) =>
            Task.FromResult(controller.MechanicalUnits.First(u => u.Name == name).MechanicalUnitType == MechanicalUnitType.Robot
                ? RobMechUnitType.ROBOT_MEC_UNIT : RobMechUnitType.SINGLE_MEC_UNIT);
    }
}
