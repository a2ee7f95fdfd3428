/*
 * Stop method that fires when the TCP speed estimated between two ticks exceeds a threshold. Each
 * tick divides the TCP displacement by the simulator time step scaled by 0.001. QuickStopStart
 * recomputes that speed for the stop moment and records joint 1. QuickStopEnd reports joint 1
 * travel in degrees together with the speed captured at the start.
 */
using ABB.Robotics.Math;
using ABB.Robotics.RobotStudio.Stations;
using VisualSafeMove2Common.GUI;
using System;
using System.Collections.Concurrent;

namespace VisualSafeMove2StopDistanceSimulator
{
	class StopMethodTCPSpeed : IStopMethod
	{
		private Vector3 quickStopStartPos;
		private Vector3 previousPosition;
		private double quickStopJointValue;
		private double quickStopTime;
		private double stopSpeed;
		private double lastTime;
		private double tcpSpeedAtStop;

		public string MethodName => "TCP Speed: " + stopSpeed;

		public StopMethodTCPSpeed(double stopSpeed)
		{
			this.stopSpeed = stopSpeed;
		}
		public bool EvaluateTick(RobotInfo robotInfo)
		{
			Vector3 tcpPos = robotInfo.MechanicalUnit.Mechanism.Task.ActiveTool.Frame.GlobalMatrix.Translation;
			bool stop = false;
			if (!double.IsNaN(previousPosition.x))
			{
				
				// Example: 0.002 moved over a step of 4 gives 0.002 / 0.004 = 0.5. Returning here
				// leaves lastTime and previousPosition at the previous tick, which QuickStopStart
				// then measures from.
				if ((tcpPos - previousPosition).Length() / ((Simulator.CurrentTime - lastTime) * 0.001) > stopSpeed)
				{
					return true;
				}
			}
			lastTime = Simulator.CurrentTime;
			previousPosition = tcpPos;
			return stop;
		}

		public void QuickStopEnd(RobotInfo robotInfo, out double distance, out double tcpSpeed)
		{
			
			double stopAxis1Value = robotInfo.MechanicalUnit.Mechanism.GetJointValues()[0];



			distance = Math.Abs((quickStopJointValue - stopAxis1Value) * 180/ System.Math.PI);

			tcpSpeed = tcpSpeedAtStop;

		}

		public void QuickStopStart(RobotInfo robotInfo)
		{
			quickStopStartPos = robotInfo.MechanicalUnit.Mechanism.Task.ActiveTool.Frame.GlobalMatrix.Translation;
			double distanceAfterPreviousPos = (quickStopStartPos - previousPosition).Length();
			double sampledTime = (Simulator.CurrentTime - lastTime) * 0.001;

			tcpSpeedAtStop = distanceAfterPreviousPos / sampledTime;

			quickStopJointValue = robotInfo.MechanicalUnit.Mechanism.GetJointValues()[0];
			quickStopTime = Simulator.CurrentTime;
		}

		public void Reset()
		{
			// StopDistanceSim calls this when a run starts, so the first tick of each run only
			// seeds the position.
			previousPosition = new Vector3(double.NaN, double.NaN, double.NaN);
		}
	}
}
