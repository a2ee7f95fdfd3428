/*
 * Top-level view model that shares one RobotMechanism and one result collection among the manual
 * stop, surface stop and stop-on-path view models. Setting RobotMechanism changes the shared
 * object's Mechanism, so all three see the new robot, and raises a change notification for
 * bindings.
 */
using ABB.Robotics.RobotStudio.Stations;
using VisualSafeMove2Common.GUI.ViewModels;

namespace VisualSafeMove2StopDistanceSimulator.GUI.ViewModels {
    class MainUIDataContext : ViewModelBase {
        private readonly RobotMechanism robot;

        public ManualStopViewModel ManualStop { get; private set; }
        public MeasurementResultCollection MeasurementResults { get; private set; }
        public SurfaceStopViewModel SurfaceStop { get; private set; }
        public StopOnPathViewModel StopOnPath { get; private set; }

        public Mechanism RobotMechanism {
            get {
                return robot.Mechanism;
            }
            set {
                robot.Mechanism = value;
                RaisePropertyChanged(nameof(RobotMechanism));
            }
        }

        public MainUIDataContext() {
            // Created before the child view models, which each receive these same two instances.
            robot = new RobotMechanism();
            MeasurementResults = new MeasurementResultCollection();
            ManualStop = new ManualStopViewModel(MeasurementResults, robot);
            SurfaceStop = new SurfaceStopViewModel(MeasurementResults, robot);
            StopOnPath = new StopOnPathViewModel(MeasurementResults, robot);
        }
    }
}
