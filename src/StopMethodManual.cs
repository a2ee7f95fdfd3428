/*
 * Stop method that never fires on its own, because EvaluateTick always returns false; stops come
 * from a direct QuickStopAsync call. QuickStopStart records joint 1, the simulator time and the
 * TCP position. QuickStopEnd reports joint 1 travel in degrees and the average TCP speed over the
 * stop.
 */
using VisualSafeMove2Common.GUI;
using ABB.Robotics.Math;
using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Stations;
using System;
using System.Collections.Concurrent;

namespace VisualSafeMove2StopDistanceSimulator
{
    public class StopMethodManual : IStopMethod
    {
		private Vector3 quickStopStartPos;
		private double lastTime;
		private double quickStopStartJointValue;

		public string MethodName => "Manual";
	

		public bool EvaluateTick(RobotInfo robotInfo)
		{
			return false;
		}

		public void QuickStopEnd(RobotInfo robotInfo, out double distance, out double tcpSpeed)
		{

			Vector3 tcpPos = robotInfo.MechanicalUnit.Mechanism.Task.ActiveTool.Frame.GlobalMatrix.Translation;
			double joint = robotInfo.Mechanism.GetJointValues()[0];


			distance = Math.Abs(joint - quickStopStartJointValue) * 180/System.Math.PI;
			double sampledTime = ( Simulator.CurrentTime - lastTime) / 1000d;

			// Straight-line TCP displacement over elapsed time. For example, 0.2 over a time
			// difference of 500 gives 0.2 / 0.5 = 0.4.
			tcpSpeed = (tcpPos - quickStopStartPos).Length() / sampledTime;
		}

		public void QuickStopStart(RobotInfo robotInfo)
		{
			quickStopStartJointValue = robotInfo.Mechanism.GetJointValues()[0];
			lastTime = Simulator.CurrentTime;
			quickStopStartPos = robotInfo.MechanicalUnit.Mechanism.Task.ActiveTool.Frame.GlobalMatrix.Translation;
		}

		public void Reset()
		{	
			
		}
	}
}
