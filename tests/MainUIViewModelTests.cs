/*
 * Checks the view model behind the main window against the shared test station. The first test
 * drives a manual stop through the view model's commands while stepping the simulator by hand, and
 * expects the result in the list the view model exposes. The second checks that the surface and
 * path lists read the station, pick up a newly added part on Update, and keep their contents when
 * no project is active.
 */
using System.Linq;
using ABB.Robotics.Math;
using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Stations;
using VisualSafeMove2StopDistanceSimulator.GUI.ViewModels;
using Xunit;

namespace VisualSafeMove2StopDistanceSimulator.Tests
{
    public class MainUIViewModelTests
    {
        [Fact]
        public void ManualStopAppendsItsResultToTheSharedList()
        {
            TestStation.Start();
            var mainUI = new MainUIDataContext();
            // The stop command stays disabled until a simulation has been started through the view
            // model.
            Assert.False(mainUI.ManualStop.StopCommand.CanExecute(null));

            mainUI.ManualStop.StartSimulationCommand.Execute(null);
            Assert.True(mainUI.ManualStop.StopCommand.CanExecute(null));
            TestStation.MoveAndStep(10, 0, 24);
            mainUI.ManualStop.StopCommand.Execute(null);
            // Joint 1 moves from 10 to 11 degrees after the stop, so the expected distance is 11 -
            // 10 = 1.
            TestStation.MoveAndStep(11, 0.1, 1000);
            Simulator.Stop();

            // The result is not there at once, so the test polls for it for up to ten seconds.
            TestStation.WaitFor(() => mainUI.MeasurementResults.Count == 1);
            Assert.Equal("Manual", mainUI.MeasurementResults[0].Method);
            Assert.Equal(1, mainUI.MeasurementResults[0].Distance, 6);
        }

        [Fact]
        public void SurfaceAndPathListsFollowTheStation()
        {
            TestStation.Start();
            var mainUI = new MainUIDataContext();
            Assert.Equal(new[] { "Table" }, mainUI.SurfaceStop.Surfaces.Select(p => p.Name));
            Assert.Equal(new[] { "Path_10" }, mainUI.StopOnPath.Paths);
            Assert.Equal(new[] { "Target_10", "Target_20" }, mainUI.StopOnPath.PointsOnPath);

            var shelf = new Part("Shelf", new Vector3(0, 2, 0), new Vector3(1, 3, 1));
            TestStation.Station.GraphicComponents.Add(shelf);
            try
            {
                mainUI.SurfaceStop.Update();
                Assert.Equal(new[] { "Table", "Shelf" }, mainUI.SurfaceStop.Surfaces.Select(p => p.Name));

                // With no station the lists stay as they are.
                Project.ActiveProject = null;
                mainUI.SurfaceStop.Update();
                mainUI.StopOnPath.Update();
                Assert.Equal(2, mainUI.SurfaceStop.Surfaces.Count);
                Assert.Equal(new[] { "Path_10" }, mainUI.StopOnPath.Paths);
            }
            finally
            {
                // Undoing both changes leaves the station as the later tests expect to find it.
                TestStation.Station.GraphicComponents.Remove(shelf);
                Project.ActiveProject = TestStation.Station;
            }
        }
    }
}
