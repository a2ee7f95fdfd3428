/*
 * Stop method that fires once joint 1 reaches 25.5 degrees. It measures stopping distance as joint
 * 1 travel, in degrees, between QuickStopStart and QuickStopEnd. Reset does nothing, so the only
 * state is the start angle, which each QuickStopStart rewrites.
 */
using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Stations;
using VisualSafeMove2Common.GUI;
using System;
using System.Collections.Concurrent;

namespace VisualSafeMove2StopDistanceSimulator
{
    class StopMethodJointValues : IStopMethod
    {
		private double startAxis1Value;

	
		public string MethodName => "Joint Values";

		public void Reset()
		{
			//Nothing to do here
		}

		public bool EvaluateTick(RobotInfo robotInfo)
		{
			double axis1Value = robotInfo.Mechanism.GetJointValues()[0];
			// The threshold is 25.5 degrees in radians, about 0.445.
			if (axis1Value >= 25.5 * Math.PI / 180)
			{
				return true;
			}
			return false;
		}

		public void QuickStopEnd(RobotInfo robotInfo, out double distance, out double tcpSpeed)
		{
			double stopAxis1Value = robotInfo.Mechanism.GetJointValues()[0];

			// Joint 1 travel since QuickStopStart, converted from radians to degrees.
			distance = Math.Abs(stopAxis1Value - startAxis1Value) * 180 / Math.PI;
			// This method measures no TCP speed, so it always reports 0.
			tcpSpeed = 0;
		}

		public void QuickStopStart(RobotInfo robotInfo)
		{
			startAxis1Value = robotInfo.Mechanism.GetJointValues()[0];
		}
	}
}
