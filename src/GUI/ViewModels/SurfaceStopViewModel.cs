/*
 * Lets the user pick a Part in the active station as the surface for a stop test. Update rebuilds
 * the Surfaces list from the Part components in the active station. The constructor runs Update
 * once, after the start command and the cancellation source exist.
 */
using ABB.Robotics.RobotStudio.Stations;
using ABB.Robotics.Math;
using System.Collections.ObjectModel;
using System.Threading;
using VisualSafeMove2Common;
using VisualSafeMove2Common.GUI;
using VisualSafeMove2Common.GUI.ViewModels;
using WpfMessageBox = System.Windows.MessageBox;

namespace VisualSafeMove2StopDistanceSimulator.GUI.ViewModels
{
    internal partial class SurfaceStopViewModel : ViewModelBase, IUpdatableDataContext
    {
        private MeasurementResultCollection measurementResults;

        private CancellationTokenSource cancellationTokenSource;
        private RobotMechanism robot;

        public ObservableCollection<Part> Surfaces { get; private set; }
        /// <summary>
        /// Set by the view, with no change notification raised.
        /// </summary>
        public Part Surface { get; set; }
        public Command StartSimulationCommand { get; private set; }

        public SurfaceStopViewModel(MeasurementResultCollection measurementResults, RobotMechanism robot)
        {
            this.robot = robot;
            this.measurementResults = measurementResults;
            this.Surfaces = new ObservableCollection<Part>();
            this.StartSimulationCommand = new Command(StartSimulationCommandExecute, StartSimulationCommandCanExecute);
            // Each run replaces it, so a new run cancels the one still waiting.
            this.cancellationTokenSource = new CancellationTokenSource();
            this.Update();
        }

        private bool StartSimulationCommandCanExecute(object obj)
        {
            // Always enabled, whatever Surface holds.
            return true;
        }

        public void Update()
        {
            // With no open station the method returns before clearing, so Surfaces keeps whatever
            // it last held.
            if (Station.ActiveStation == null) return;
            this.Surfaces.Clear();
            // The search is filtered by type Part, so each returned component is cast straight to
            // Part.
            foreach (GraphicComponent gc in Station.ActiveStation.FindGraphicComponentsByType(typeof(Part)))
            {
                this.Surfaces.Add((Part)gc);
            };
        }

    }
}
