/*
 * Starts a simulation that stops on the chosen surface, waits for the stop-distance simulation to
 * report a measurement from that same stop method, and appends it to the view model's results. The
 * measurement handler and the cancellation registration both complete one TaskCompletionSource, so
 * whichever fires first decides the run's outcome and any later attempt does nothing. Each run
 * owns the current cancellation source until the next run replaces it.
 */
using ABB.Robotics.RobotStudio.Stations;
using System;
using System.Threading;
using System.Threading.Tasks;
using VisualSafeMove2Common.Events;
using WpfMessageBox = System.Windows.MessageBox;

namespace VisualSafeMove2StopDistanceSimulator.GUI.ViewModels
{
    internal partial class SurfaceStopViewModel
    {
        /// <summary>
        /// Stops on the chosen surface in a new simulation and appends the result of that stop. A new
        /// run ends the one still waiting.
        /// </summary>
        private async void StartSimulationCommandExecute(object obj)
        {
            if (Surface == null)
            {
                WpfMessageBox.Show("Choose the surface to stop on.");
                return;
            }
            // Cancelling the previous source cancels that run's pending wait, so its await throws
            // an OperationCanceledException, which that run catches and ignores.
            cancellationTokenSource.Cancel();
            cancellationTokenSource = new CancellationTokenSource();
            var stopMethod = new StopMethodSurface(Surface);
            var stopResult = new TaskCompletionSource<MeasurementResult>();
            EventHandler<ValueEventArgs<MeasurementResult>> onMeasurement = (o, a) =>
            {
                // Measurements from other stop methods, told apart by MethodName, leave this wait
                // pending.
                if (a.Value.Method == stopMethod.MethodName)
                {
                    stopResult.TrySetResult(a.Value);
                }
            };
            StopDistanceSim.Instance.NewMeassurement += onMeasurement;
            try
            {
                // The registration is disposed when the block exits, so a later cancel of this
                // source no longer touches a finished run.
                using (cancellationTokenSource.Token.Register(() => stopResult.TrySetCanceled()))
                {
                    StopDistanceSim.Instance.StopMethod = stopMethod;
                    await Simulator.StartAsync();
                    measurementResults.Add(await stopResult.Task);
                }
            }
            catch (OperationCanceledException)
            {
            }
            finally
            {
                // The handler is detached however the run ends, so finished or cancelled runs stop
                // receiving measurements.
                StopDistanceSim.Instance.NewMeassurement -= onMeasurement;
            }
        }
    }
}
