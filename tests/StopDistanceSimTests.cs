/*
 * Exercises the stop-distance simulator singleton by moving the test robot by hand and stepping
 * the host simulator. Each test first calls TestStation.Start, which stops any running simulation,
 * homes the robot, empties the recorded stop requests and resets the stop method and stop speed.
 * The tests cover a manual quick stop and its measured values, and a joint-value stop driven by
 * ticks that must fire once. They also cover the refusal to stop before any simulation has run,
 * and the clearing of results.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ABB.Robotics.RobotStudio.Stations;
using RobotStudio.Services.RobApi;
using VisualSafeMove2Common.Events;
using Xunit;

namespace VisualSafeMove2StopDistanceSimulator.Tests
{
    public class StopDistanceSimTests
    {
        [Fact]
        public async Task Cat1StopGivesJoint1TravelAndAverageTcpSpeed()
        {
            var sim = TestStation.Start();
            await Simulator.StartAsync();
            TestStation.MoveAndStep(10, 0, 24);

            // The stop task is kept rather than awaited here, because its measurement needs the
            // steps that follow. It is awaited once the simulation has stopped.
            var stop = sim.QuickStopAsync(new StopMethodManual());
            TestStation.MoveAndStep(12, 0.2, 1500);
            Simulator.Stop();
            var result = await stop;

            Assert.Equal(RobStopMode.Quick, Assert.Single(TestStation.Rapid.StopRequests));
            Assert.Equal("Manual", result.Method);
            // Joint 1 went from 10 to 12 degrees, giving 2. The TCP moved 0.2 m during the 1500 ms
            // step, so the average speed is 0.2 / 1.5 s.
            Assert.Equal(2, result.Distance, 6);
            Assert.Equal(0.2 / 1.5, result.TCPSpeed, 6);
            Assert.Contains(result, sim.MeasurementResults);
        }

        [Fact]
        public async Task JointValuesStopFiresOnceWhenJoint1Reaches25Point5Degrees()
        {
            var sim = TestStation.Start();
            MeasurementResult result = null;
            EventHandler<ValueEventArgs<MeasurementResult>> onMeasurement = (o, a) =>
            {
                // Only Joint Values results are kept, so any other result raised during the run is
                // ignored.
                if (a.Value.Method == "Joint Values") result = a.Value;
            };
            sim.NewMeassurement += onMeasurement;
            try
            {
                sim.StopMethod = new StopMethodJointValues();
                await Simulator.StartAsync();
                TestStation.MoveAndStep(25, 0, 24);
                // At 25 degrees joint 1 is still below the threshold, so no stop has been asked
                // for yet.
                Assert.Equal(0, TestStation.StopRequests());

                TestStation.MoveAndStep(26, 0, 24);
                // A tick before the stop has been asked for starts no second stop.
                TestStation.MoveAndStep(26, 0, 24);
                TestStation.WaitFor(() => TestStation.StopRequests() == 1);
                TestStation.MoveAndStep(30, 0, 24);
                Simulator.Stop();
                TestStation.WaitFor(() => result != null);

                Assert.Equal(1, TestStation.StopRequests());
                // The distance runs from 26 degrees, where the stop fired, to the final 30, so 30
                // - 26 = 4.
                Assert.Equal(4, result.Distance, 6);
            }
            finally
            {
                // The handler is removed because the singleton outlives this test.
                sim.NewMeassurement -= onMeasurement;
            }
        }

        [Fact]
        public async Task TickDrivenStopNeedsARunningSimulation()
        {
            TestStation.Start();
            // A second instance, as the host makes it at load before any simulation has run.
            var sim = (StopDistanceSim)Activator.CreateInstance(typeof(StopDistanceSim), true);
            // Taking its sink off the shared recorder keeps this extra instance out of later
            // simulations.
            Simulator.DataRecorder.Sinks.Remove(sim.DataRecorderSink);
            var surface = (Part)TestStation.Station.FindGraphicComponentsByType(typeof(Part)).Single();

            var error = await Assert.ThrowsAsync<InvalidOperationException>(() => sim.QuickStopAsync(new StopMethodSurface(surface)));

            Assert.Equal("You must run the simulation before activating the Stop Method:Surface", error.Message);
            // No simulation has given the robot yet, so a manual stop is refused as well.
            error = await Assert.ThrowsAsync<InvalidOperationException>(() => sim.QuickStopAsync(new StopMethodManual()));
            Assert.Equal("You must run the simulation before activating the Stop Method:Manual", error.Message);
            Assert.Equal(0, TestStation.StopRequests());
        }

        [Fact]
        public async Task ClearResultsEmptiesTheResultsAndTellsTheViews()
        {
            var sim = TestStation.Start();
            await Simulator.StartAsync();
            Simulator.Stop();
            Assert.NotEmpty(sim.MeasurementResults);
            bool cleared = false;
            EventHandler onCleared = (o, a) => cleared = true;
            sim.MeassurementsCleared += onCleared;

            sim.ClearResults();

            sim.MeassurementsCleared -= onCleared;
            Assert.Empty(sim.MeasurementResults);
            Assert.True(cleared);
        }
    }
}
