/*
 * Watches recorded TCP speed and joint 1 samples from the first controller's first mechanical
 * unit. Once the speed stays at or above StopSpeed long enough, it issues one quick stop of RAPID
 * execution. OnStart resets the stop state and binds the two signals. OnData splits joint 1
 * samples into before-stop and after-stop values. OnStop turns the last of each into a joint 1
 * distance in degrees and raises NewMeasurement.
 */
using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Diagnostics;
using ABB.Robotics.RobotStudio.Stations;
using RobotStudio.Services.RobApi;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VisualSafeMove2StopDistanceSimulator
{
	class StopDistanceDataRecorderSink : DataRecorderSinkBase
	{
		public event EventHandler<MeasurementResult> NewMeasurement = delegate { };
		private double lastJointValueBeforeStop;
		private double lastJointValueAfterStop;
		private bool isStopTriggered;
		private double speedJustBeforeStop;
		private DataRecorderSignal tcpSpeedSignal;
		private DataRecorderSignal joint1Signal;
		private RobControllerConnection connection;
		public double StopSpeed { get; set; }
		private int numTicksSpeedOverLimit;
		/// <summary>
		/// Static because it runs as an argument to the base constructor. The order matters: TCP
		/// speed comes first and joint 1 second, because OnStart picks them by position. Returns an
		/// empty list when no station is open.
		/// </summary>
		static IList<DataRecorderSignal> GetSignals()
		{
			if (Station.ActiveStation == null)
			{
				return new List<DataRecorderSignal>();
			}

			var signals = new List<DataRecorderSignal>();
			Guid guid = Guid.Parse(Station.ActiveStation.Irc5Controllers.First().SystemId);
			string mechanicalUnitName = Station.ActiveStation.Irc5Controllers.First().MechanicalUnits.First().Name;
			signals.Add(Station.ActiveStation.BuiltInDataRecorderSignals.ControllerSignals.GetMotionSignal(guid, mechanicalUnitName, BuiltInDataRecorderMotionSignal.ToolTcpSpeed));                           
			signals.Add(Station.ActiveStation.BuiltInDataRecorderSignals.ControllerSignals.GetJointSignalByMechanicalUnit(guid, mechanicalUnitName, 1));

			return signals;
		}

		public StopDistanceDataRecorderSink(double stopSpeed)
			: base("StopDistanceDataRecorderSink", GetSignals())
		{
			StopSpeed = stopSpeed;
			
		}

		protected override void OnData(double time, DataRecorderSignal signal, object value)
		{

			if (signal.Id == tcpSpeedSignal.Id)
			{
				// The sample is unboxed as a float before it is compared.
				float speed = (float)value;
				if (speed >= StopSpeed)
				{
					numTicksSpeedOverLimit++;
                    // The stop fires once, after more than 15 samples in a row at or above StopSpeed.
                    if (numTicksSpeedOverLimit > 15 && !isStopTriggered)
                    {
                        speedJustBeforeStop = speed;
                        isStopTriggered = true;
                        QuickStopAsync().ConfigureAwait(false);
                    }
				}
				else
				{
					// Any sample below StopSpeed restarts the count, so the qualifying samples
					// must be consecutive.
					numTicksSpeedOverLimit = 0;
				}
			}
			else if (signal.Id == joint1Signal.Id)
			{
				{
                    if (isStopTriggered)
                    {
                        // After the trigger every joint 1 sample overwrites this value, so it ends
                        // as the last one seen before recording stops.
                        lastJointValueAfterStop = (double)value;
                    }
                    else
                    {
                        lastJointValueBeforeStop = (double)value;
                    }
                }
            }
		}

		protected override void OnStart()
		{
			base.OnStart();
            numTicksSpeedOverLimit = 0;
            isStopTriggered = false;
			tcpSpeedSignal = Signals.First();
			joint1Signal = Signals.Skip(1).First();
			connection = Station.ActiveStation.Irc5Controllers.First().ControllerConnection.RobConnection as RobControllerConnection;
			
		}
		protected override void OnStop(double duration)
		{
			base.OnStop(duration);
			// Example: joint 1 at 0.50 rad before the stop and 0.60 rad after gives 0.10 rad,
			// about 5.73 degrees.
			double distance = Math.Abs(lastJointValueAfterStop - lastJointValueBeforeStop) * 180 / Math.PI;
			// Here StopTime is 0 and the robot name is fixed, unlike the results built by
			// StopDistanceSim.
			MeasurementResult result = new MeasurementResult("Speed stop: " + StopSpeed, distance, speedJustBeforeStop, 0, DateTime.Now, "ROB_1", "");
			NewMeasurement(this, result);
		}

		/// <summary>
		/// Called without await from OnData, so OnData continues at once; failures are only logged.
		/// </summary>
		public async Task QuickStopAsync()
		{
			try
			{
				await connection.Rapid.StopExecution(RobStopMode.Quick, false);
			}
			catch (RobApiException ex)
			{
				ApplicationLogger.LogException(ex);
			}
			catch (AggregateException ex)
			{
				ApplicationLogger.LogException(ex.InnerException);
			}
		}
	}
}
