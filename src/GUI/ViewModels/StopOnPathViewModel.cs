/*
 * Partial view model for stopping on a programmed path. It keeps the result collection and robot
 * passed in, and exposes lists of paths and points on a path with the user's current choice from
 * each. It also creates its start command and cancellation source. The constructor calls Update
 * from IUpdatableDataContext only after all of these are set.
 */
using ABB.Robotics.RobotStudio.Stations;

namespace VisualSafeMove2StopDistanceSimulator.GUI.ViewModels
{
    using ABB.Robotics.Math;
    using System.Collections.ObjectModel;
    using System.Threading;
    using VisualSafeMove2Common;
    using VisualSafeMove2Common.GUI;
    using VisualSafeMove2Common.GUI.ViewModels;
    using WpfMessageBox = System.Windows.MessageBox;

    partial class StopOnPathViewModel : ViewModelBase, IUpdatableDataContext
    {
        private MeasurementResultCollection measurementResults;
        /// <summary>
        /// Each run replaces it, so a new run cancels the one still waiting.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;
        private RobotMechanism robot;

        public ObservableCollection<string> Paths { get; private set; }
        /// <summary>
        /// These are plain auto-properties, so setting SelectedPath or SelectedPointOnPath raises
        /// no change notification.
        /// </summary>
        public string SelectedPath { get; set; }
        public ObservableCollection<string> PointsOnPath { get; private set; }
        public string SelectedPointOnPath { get; set; }

        public Command StartSimulationCommand { get; private set; }

        public StopOnPathViewModel(MeasurementResultCollection measurementResults, RobotMechanism robot)
        {
            this.measurementResults = measurementResults;
            this.robot = robot;
            this.StartSimulationCommand = new Command(StartSimulationCommandExecute, StartSimulationCommandCanExecute);

            // Created up front so that the first run already has a source to replace.
            this.cancellationTokenSource = new CancellationTokenSource();
            this.Update();
        }
    }
}
