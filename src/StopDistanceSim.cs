/*
 * Singleton that runs the active stop method during simulation and records the resulting
 * measurements. On simulation start it builds RobotInfo for the single controller and re-arms the
 * stop. On each tick it asks the stop method whether to stop, and a yes launches QuickStopAsync.
 * QuickStopAsync snapshots the method, quick-stops the controller, waits, reads the distance,
 * stores the result and raises NewMeassurement. fieldRWLock guards the stop method, robot and
 * trigger flag; measurementResultsRWLock guards the result list, which the data recorder sink also
 * feeds.
 */
using ABB.Robotics.Math;
using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Diagnostics;
using ABB.Robotics.RobotStudio.Stations;
using VisualSafeMove2Common.GUI;
using RobotStudio.Services.RobApi;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace VisualSafeMove2StopDistanceSimulator
{
	public class StopDistanceSim
	{
		public static StopDistanceSim Instance { get; private set; }
		public event EventHandler <VisualSafeMove2Common.Events.ValueEventArgs<MeasurementResult>> NewMeassurement = delegate { };
		public event EventHandler MeassurementsCleared = delegate { };
		/// <summary>
		/// Signaled while the simulation is not running and reset when it starts. QuickStopAsync
		/// uses it both to refuse stops outside a run and to wait for the run's end.
		/// </summary>
		private readonly System.Threading.ManualResetEvent simulationEndedResetEvent;
		
			public IStopMethod StopMethod
		{
			get
			{
				return stopMethod;
			}
			set
			{
				fieldRWLock.PerformActionWithWriteLock(() => stopMethod = value);
			}
		}
		public IEnumerable<MeasurementResult> MeasurementResults
		{
			get
			{
				// Returns an array copy taken under the read lock, so callers can enumerate it
				// while results are being added.
				return measurementResultsRWLock.PerformFunctionWithReadLock(() => measurementResults.ToArray());
			}
		}
		public bool IsEnabled { get; set; }
		private IStopMethod stopMethod;
		private RobotInfo robotInfo;
		private readonly System.Threading.ReaderWriterLockSlim fieldRWLock;
		private readonly System.Threading.ReaderWriterLockSlim measurementResultsRWLock;
		private readonly List<MeasurementResult> measurementResults;
		public RobotInfo RobotInfo
		{
			get
			{
				return robotInfo;
			}
			set
			{
				// A new robot makes any position history kept by the stop method meaningless, so
				// the method is reset after the swap.
				fieldRWLock.PerformActionWithWriteLock(() => robotInfo = value);

				if (stopMethod != null)
				{
					stopMethod.Reset();
				}
			}
		}
		internal StopDistanceDataRecorderSink DataRecorderSink { get; private set; }
		/// <summary>
		/// Set once a stop begins, so later ticks neither evaluate nor start another stop until the
		/// next simulation start clears it.
		/// </summary>
		bool stopTriggered;
		static StopDistanceSim()
		{
			Instance = new StopDistanceSim();
		}

		private StopDistanceSim()
		{
			IsEnabled = true;
			fieldRWLock = new System.Threading.ReaderWriterLockSlim();
			measurementResultsRWLock = new System.Threading.ReaderWriterLockSlim();

			measurementResults = new List<MeasurementResult>();
			simulationEndedResetEvent = new System.Threading.ManualResetEvent(Simulator.State != SimulationState.Running);
			Simulator.Tick += Simulator_Tick;
			Simulator.StateChanged += delegate
			{
				if (Simulator.State == SimulationState.Running)
				{

					//Find robot
					if (Station.ActiveStation != null && Station.ActiveStation.Irc5Controllers.Count == 1)
					{

						RsIrc5Controller controller = Station.ActiveStation.Irc5Controllers[0];
						// Uses the first mechanical unit of type Robot; First throws if the
						// controller has none.
						RobotInfo = new RobotInfo((RobControllerConnection)controller.ControllerConnection.RobConnection, controller.MechanicalUnits.First(m => m.MechanicalUnitType == MechanicalUnitType.Robot));
						stopTriggered = false;
						if (stopMethod != null)
						{
							stopMethod.Reset();
						}
						simulationEndedResetEvent.Reset();
					}

				}
				else
				{
					simulationEndedResetEvent.Set();
				}
			};

			DataRecorderSink = new StopDistanceDataRecorderSink(1.0);
			DataRecorderSink.NewMeasurement += (o, result) => {

				measurementResultsRWLock.PerformActionWithWriteLock(() => measurementResults.Add(result));
				NewMeassurement(this, new VisualSafeMove2Common.Events.ValueEventArgs<MeasurementResult>(result));
			};
			Simulator.DataRecorder.Sinks.Add(DataRecorderSink);
		}

		private void Simulator_Tick(object sender, EventArgs e)
		{
			// When disabled, ticks run no stop checks, though QuickStopAsync can still be called
			// directly.
			if (!IsEnabled)
				return;
			bool stop = false;
			fieldRWLock.PerformActionWithReadLock(() => {
				if (stopMethod != null && !stopTriggered)
				{
					stop = stopMethod.EvaluateTick(robotInfo);
				}
			});

			if (stop)
			{
				// Marked here, so that ticks before the stop task runs start no second stop.
				fieldRWLock.PerformActionWithWriteLock(() => stopTriggered = true);
				// The stop runs on a separate long-running task so the tick handler returns at
				// once. Only faults are handled, by logging their inner exception.
				Task.Factory.StartNew(() => QuickStopAsync(stopMethod).ContinueWith(t => ApplicationLogger.LogException(t.Exception.InnerException, false), TaskContinuationOptions.OnlyOnFaulted), TaskCreationOptions.LongRunning);
			}
		}
		public async Task<MeasurementResult> QuickStopAsync(IStopMethod method)
		{
			System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
			//Do some checks to see that user ran the simulation before activating stop methods that are not joint angle
			//We need to trigger the stop correctly in those methods and that can't be done without the simulation ticking
			if (!(method is StopMethodJointValues) && !(method is StopMethodManual) && !(method is StopDistanceDataRecorderSink))
			{
				// WaitOne(0) returns true without blocking when the event is signaled, which means
				// no simulation is running.
				if (simulationEndedResetEvent.WaitOne(0))
				{
					throw new InvalidOperationException("You must run the simulation before activating the Stop Method:" + method.MethodName);
				}
			}
			VisualSafeMove2Common.GUI.RobotInfo resultRobotInfo = null;
			MeasurementResult result = null;
			fieldRWLock.PerformActionWithReadLock(() => resultRobotInfo = robotInfo);
			// The robot is known only once a simulation has started.
			if (resultRobotInfo == null)
			{
				throw new InvalidOperationException("You must run the simulation before activating the Stop Method:" + method.MethodName);
			}
			// The start snapshot is taken, and the stop marked triggered, before the controller stop
			// is issued.
			fieldRWLock.PerformActionWithWriteLock(() => stopTriggered = true);
			method.QuickStopStart(resultRobotInfo);
			// QuickStopEnd reads the robot only after this controller stop completes and a further
			// one-second delay has passed.
			await StopController.Instance.QuickStop(resultRobotInfo.Connection, VisualSafeMove2Common.URCAP.RemoteSurveillanceControlService.DynamicStoppingDistanceType.DynamicStopDistance);

			double distance, tcpSpeed;
			await Task.Run(() =>
			{
				System.Threading.Thread.Sleep(1000);
			});
			method.QuickStopEnd(resultRobotInfo, out distance, out tcpSpeed);
			// StopTime is the Stopwatch's milliseconds since the call began, so it includes the
			// one-second delay, for example about 1000 plus the stop call's own duration.
			result = new MeasurementResult(method.MethodName, distance, tcpSpeed, sw.ElapsedMilliseconds, DateTime.Now, resultRobotInfo.MechanicalUnit.SystemName,"");
			measurementResultsRWLock.PerformActionWithWriteLock(() => measurementResults.Add(result));
			NewMeassurement(this, new VisualSafeMove2Common.Events.ValueEventArgs<MeasurementResult>(result));
			// Blocks with no timeout until the simulation stops, so the returned task completes
			// only after the run ends.
			simulationEndedResetEvent.WaitOne();
			return result;
		}

		public void ClearResults()
		{
			// Clears the list under the write lock, then raises MeassurementsCleared outside the
			// lock.
			measurementResultsRWLock.PerformActionWithWriteLock(() => measurementResults.Clear());
			MeassurementsCleared(this, EventArgs.Empty);
		}
	}
}
