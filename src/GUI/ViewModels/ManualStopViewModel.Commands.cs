using ABB.Robotics.RobotStudio.Diagnostics;
using ABB.Robotics.RobotStudio.Stations;
using System;

namespace VisualSafeMove2StopDistanceSimulator.GUI.ViewModels
{
    partial class ManualStopViewModel
    {
        private void StartSimulationCommandExecute(object obj)
        {
            Simulator.StartAsync();
        }

        /// <summary>
        /// A Cat 1 stop of the running simulation. async void: failures are logged here, as the
        /// ribbon's Cat 1 handler does.
        /// </summary>
        private async void StopCommandExecute(object obj)
        {
            try
            {
                measurementResults.Add(await StopDistanceSim.Instance.QuickStopAsync(new StopMethodManual()));
            }
            catch (Exception ex)
            {
                ApplicationLogger.LogException(ex, false);
            }
        }
    }
}
