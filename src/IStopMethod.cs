/*
 * Contract for a stop method: reset, per-tick evaluation, and quick-stop start and end reporting
 * distance and TCP speed.
 */
using VisualSafeMove2Common.GUI;

namespace VisualSafeMove2StopDistanceSimulator
{
    public interface IStopMethod
    {
        string MethodName { get; }

        void Reset();
        bool EvaluateTick(RobotInfo robotInfo);
        void QuickStopEnd(RobotInfo robotInfo, out double distance, out double tcpSpeed);
        void QuickStopStart(RobotInfo robotInfo);
    }
}
