using ABB.Robotics.RobotStudio.Stations;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using WpfMessageBox = System.Windows.MessageBox;

namespace VisualSafeMove2StopDistanceSimulator.GUI.ViewModels
{
    partial class StopOnPathViewModel
    {
        /// <summary>
        /// Lists the active task's paths and the targets on them. With no station the lists stay
        /// as they are.
        /// </summary>
        public void Update()
        {
            var task = Station.ActiveStation?.ActiveTask;
            if (task == null) return;
            Paths = new ObservableCollection<string>(task.PathProcedures.Select(p => p.Name));
            PointsOnPath = new ObservableCollection<string>(task.PathProcedures.SelectMany(Targets).Select(t => t.Name).Distinct());
            RaisePropertyChanged(nameof(Paths));
            RaisePropertyChanged(nameof(PointsOnPath));
        }

        private static IEnumerable<RsTarget> Targets(RsPathProcedure path)
        {
            return path.Instructions.OfType<RsMoveInstruction>().Select(i => i.GetToTarget());
        }

        private bool StartSimulationCommandCanExecute(object obj)
        {
            return true;
        }

        /// <summary>
        /// Runs the simulation and makes a Cat 1 stop when the robot's TCP reaches the chosen point,
        /// then appends the result. A new run ends the one still waiting.
        /// </summary>
        private async void StartSimulationCommandExecute(object obj)
        {
            var target = Station.ActiveStation?.ActiveTask?.PathProcedures.Where(p => p.Name == SelectedPath).SelectMany(Targets).FirstOrDefault(t => t.Name == SelectedPointOnPath);
            if (robot.Mechanism == null || target == null)
            {
                WpfMessageBox.Show("Choose the robot, the path and the point on it to stop at.");
                return;
            }
            cancellationTokenSource.Cancel();
            cancellationTokenSource = new CancellationTokenSource();
            var pointReached = new TaskCompletionSource<bool>();
            EventHandler onTick = (o, a) =>
            {
                // The point counts as reached within a millimetre.
                if ((robot.Mechanism.Task.ActiveTool.Frame.GlobalMatrix.Translation - target.Transform.GlobalMatrix.Translation).Length() < 0.001)
                {
                    pointReached.TrySetResult(true);
                }
            };
            Simulator.Tick += onTick;
            try
            {
                using (cancellationTokenSource.Token.Register(() => pointReached.TrySetCanceled()))
                {
                    await Simulator.StartAsync();
                    await pointReached.Task;
                }
                measurementResults.Add(await StopDistanceSim.Instance.QuickStopAsync(new StopMethodManual()));
            }
            catch (OperationCanceledException)
            {
            }
            finally
            {
                Simulator.Tick -= onTick;
            }
        }
    }
}
