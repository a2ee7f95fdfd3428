/*
 * View model for manual stop mode: it keeps the result collection and robot it is given, and sets
 * up a start command that is always enabled and a stop command that is enabled only while the
 * simulation is running.
 */
using ABB.Robotics.RobotStudio.Stations;
using VisualSafeMove2Common.GUI;
using VisualSafeMove2Common.GUI.ViewModels;

namespace VisualSafeMove2StopDistanceSimulator.GUI.ViewModels
{
    partial class ManualStopViewModel : ViewModelBase
    {
        private MeasurementResultCollection measurementResults;
        private RobotMechanism robot;
        public Command StopCommand { get; private set; }
        public Command StartSimulationCommand { get; private set; }

        public ManualStopViewModel(MeasurementResultCollection measurementResults, RobotMechanism robot)
        {
            this.robot = robot;
            this.measurementResults = measurementResults;

            this.StopCommand = new Command(StopCommandExecute, StopCommandCanExecute);
            this.StartSimulationCommand = new Command(StartSimulationCommandExecute, StartSimulationCommandCanExecute);
        }

        private bool StartSimulationCommandCanExecute(object obj)
        {
            return true;
        }

        private bool StopCommandCanExecute(object param)
        {
            // The command system asks this to decide whether Stop is available, so Stop is
            // disabled whenever the simulator is in any state other than Running.
            return Simulator.State == SimulationState.Running;
        }

    }
}
