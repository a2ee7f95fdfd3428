/*
 * Immutable record of one stop measurement, with every property set once by the constructor.
 * Distance is in degrees or straight-line TCP travel, depending on the stop method. StopTime is
 * elapsed milliseconds, or 0.
 */
using System;
using System.Windows;

namespace VisualSafeMove2StopDistanceSimulator
{
   public class MeasurementResult
    {
		public string Method { get; private set;}
		public double Distance { get; private set; }
		public double TCPSpeed { get; private set; }
		public double StopTime { get; private set; }
		public DateTime Date { get; private set; }
		public string RobotName { get; private set; }
		public string ToolName { get; private set; }
		public MeasurementResult(string method, double distance, double tcpSpeed, double stopTime, DateTime date, string robotName, string toolName)
		{
			Method = method;
			Distance = distance;
			TCPSpeed = tcpSpeed;
			StopTime = stopTime;
			Date = date;
			RobotName = robotName;
			ToolName = toolName;
		}

	}
}
