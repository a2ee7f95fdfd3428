/*
 * Stop method that fires when the TCP crosses the surface of the given part between two ticks.
 * Each tick casts a ray from the previous TCP position toward the current one and stops if the
 * part is hit within that step. Distance is straight-line TCP travel from QuickStopStart to
 * QuickStopEnd, and TCP speed is reported as 0.
 */
using VisualSafeMove2Common.GUI;
using ABB.Robotics.Math;
using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Stations;
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using System.Windows;

namespace VisualSafeMove2StopDistanceSimulator
{
    public class StopMethodSurface : IStopMethod
    {
		private Vector3 quickStopStartPos;
		private Vector3 previousPosition;
		private readonly Part part;

		public string MethodName => "Surface";

		public StopMethodSurface(Part part)
		{
			this.part = part;
			Reset();
		}

		public bool EvaluateTick(RobotInfo robotInfo)
		{
			Vector3 tcpPos = robotInfo.MechanicalUnit.Mechanism.Task.ActiveTool.Frame.GlobalMatrix.Translation;
			bool stop = false;
			// A NaN x, set by Reset, marks that there is no previous position, so the first tick
			// only records one.
			if (!double.IsNaN(previousPosition.x))
			{
				Vector3 direction = (tcpPos - previousPosition);
				double maxSqLen = direction.SquareLength();
				direction.Normalize();

				Vector3 hitPoint = new Vector3();
				Face hitFace;
				//Cross threading protect the RWS library
				if (Application.Current.Dispatcher.Invoke(() => part.IntersectRay(previousPosition, direction, out hitPoint, out hitFace)))
				{

					// Squared lengths are compared. For a 4 mm step with a hit 3 mm away, 9 < 16,
					// so the surface lies within this step and the stop fires.
					stop = (hitPoint - previousPosition).SquareLength() < maxSqLen;
				}

			}
			previousPosition = tcpPos;
			return stop;
		}

		public void QuickStopEnd(RobotInfo robotInfo, out double distance, out double tcpSpeed)
		{

			Vector3 tcpPos = robotInfo.MechanicalUnit.Mechanism.Task.ActiveTool.Frame.GlobalMatrix.Translation;
			distance = (quickStopStartPos - tcpPos).Length();
			tcpSpeed = 0;
		}

		public void QuickStopStart(RobotInfo robotInfo)
		{
			quickStopStartPos = robotInfo.MechanicalUnit.Mechanism.Task.ActiveTool.Frame.GlobalMatrix.Translation;
		}

		public void Reset()
		{
			previousPosition = new Vector3(double.NaN, double.NaN, double.NaN);
		}
	}
}
