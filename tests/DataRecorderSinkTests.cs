/*
 * xUnit tests of the speed-triggered stop. A test station is stepped in 10 ms steps, and the tests
 * check after which sample a quick stop is requested, that the stop is requested only once, and
 * what measurement is recorded.
 */
using System.Linq;
using System.Threading.Tasks;
using ABB.Robotics.RobotStudio.Stations;
using RobotStudio.Services.RobApi;
using Xunit;

namespace VisualSafeMove2StopDistanceSimulator.Tests
{
    public class DataRecorderSinkTests
    {
        /// <summary>Steps of 10 ms with the TCP at 2 m/s, joint 1 turning half a degree a step.</summary>
        private static void FastSteps(int count, ref int step)
        {
            for (int i = 0; i < count; i++)
            {
                step++;
                // Joint 1 goes to step*0.5 and the TCP to step*0.02; for example, step 3 gives 1.5
                // and 0.06. That is 0.02 per 10 ms step, or 2 m/s.
                TestStation.MoveAndStep(step * 0.5, step * 0.02, 10);
            }
        }

        [Fact]
        public async Task SpeedStopAfterMoreThan15SamplesAtOrAboveTheSpeed()
        {
            var sim = TestStation.Start();
            await Simulator.StartAsync();
            int step = 0;
            FastSteps(15, ref step);
            // Fifteen samples at the speed are not yet enough to stop.
            Assert.Equal(0, TestStation.StopRequests());

            FastSteps(1, ref step);
            Assert.Equal(RobStopMode.Quick, Assert.Single(TestStation.Rapid.StopRequests));
            // The robot still turns after the stop, and the TCP slows down at 1.5 m/s: no second stop.
            TestStation.MoveAndStep(8.5, step * 0.02 + 0.015, 10);
            TestStation.MoveAndStep(9, step * 0.02 + 0.03, 10);
            Simulator.Stop();
            // Still exactly one request after the slower steps and the simulation's stop.
            Assert.Single(TestStation.Rapid.StopRequests);

            var result = sim.MeasurementResults.Last();
            Assert.Equal("Speed stop: 1", result.Method);
            Assert.Equal(1.5, result.Distance, 6);
            Assert.Equal(2, result.TCPSpeed, 3);
        }

        [Fact]
        public async Task ASampleBelowTheSpeedStartsTheCountAgain()
        {
            TestStation.Start();
            await Simulator.StartAsync();
            int step = 0;
            FastSteps(15, ref step);
            // The step counter is not advanced, so the joint and TCP keep the values of step 15,
            // the TCP does not move, the speed is 0, and the count restarts.
            TestStation.MoveAndStep(step * 0.5, step * 0.02, 10);
            FastSteps(15, ref step);
            Assert.Equal(0, TestStation.StopRequests());

            FastSteps(1, ref step);
            Simulator.Stop();

            // Only the second run, fifteen fast steps plus one more, reaches sixteen samples in a
            // row, so exactly one stop is requested.
            Assert.Equal(1, TestStation.StopRequests());
        }
    }
}
