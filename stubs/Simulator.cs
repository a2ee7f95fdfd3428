// Stand-in for the host program's project, simulator and data recorder (not the real host). Tests
// drive it as the host would: StartAsync, Step and Stop a simulation of the active station.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ABB.Robotics.RobotStudio
{
    public class Project
    {
        public static Project ActiveProject { get; set; }
    }

    public class DataRecorder
    {
        public List<DataRecorderSinkBase> Sinks { get; } = new List<DataRecorderSinkBase>();
    }

    public abstract class DataRecorderSinkBase
    {
        protected DataRecorderSinkBase(string name, IList<DataRecorderSignal> signals)
        {
            Signals = signals;
        }

        public IList<DataRecorderSignal> Signals { get; }

        protected virtual void OnStart() { }

        protected abstract void OnData(double time, DataRecorderSignal signal, object value);

        protected virtual void OnStop(double duration) { }

        internal void Start()
        {
            foreach (var signal in Signals)
            {
                signal.Sample(0);
            }
            OnStart();
        }

        internal void Record(double time, double stepSeconds)
        {
            foreach (var signal in Signals)
            {
                OnData(time, signal, signal.Sample(stepSeconds));
            }
        }

        internal void Stop(double duration) => OnStop(duration);
    }

    public class DataRecorderSignal
    {
        /// <summary>Reads the signal's value at the end of a step of the given seconds; 0 seconds starts anew.</summary>
        internal readonly Func<double, object> Sample;

        internal DataRecorderSignal(Func<double, object> sample)
        {
            Sample = sample;
        }

        public Guid Id { get; } = Guid.NewGuid();
    }

    public enum BuiltInDataRecorderMotionSignal { ToolTcpSpeed }
}

namespace ABB.Robotics.RobotStudio.Stations
{
    public enum SimulationState { Stopped, Running }

    public static class Simulator
    {
        private static readonly List<DataRecorderSinkBase> startedSinks = new List<DataRecorderSinkBase>();

        public static SimulationState State { get; private set; }
        /// <summary>Milliseconds since the simulation started.</summary>
        public static double CurrentTime { get; private set; }
        public static DataRecorder DataRecorder { get; } = new DataRecorder();
        public static event EventHandler StateChanged = delegate { };
        public static event EventHandler Tick = delegate { };

        public static Task StartAsync()
        {
            CurrentTime = 0;
            startedSinks.AddRange(DataRecorder.Sinks);
            foreach (var sink in startedSinks)
            {
                sink.Start();
            }
            State = SimulationState.Running;
            StateChanged(null, EventArgs.Empty);
            return Task.CompletedTask;
        }

        /// <summary>Advances the time, hands each started sink its signals' values, then raises Tick.</summary>
        public static void Step(double milliseconds)
        {
            CurrentTime += milliseconds;
            foreach (var sink in startedSinks)
            {
                sink.Record(CurrentTime / 1000, milliseconds / 1000);
            }
            Tick(null, EventArgs.Empty);
        }

        public static void Stop()
        {
            foreach (var sink in startedSinks)
            {
                sink.Stop(CurrentTime / 1000);
            }
            startedSinks.Clear();
            State = SimulationState.Stopped;
            StateChanged(null, EventArgs.Empty);
        }
    }
}
