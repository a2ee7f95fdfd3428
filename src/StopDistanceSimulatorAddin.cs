using ABB.Robotics.RobotStudio.Environment;
using VisualSafeMove2StopDistanceSimulator.GUI;

namespace VisualSafeMove2StopDistanceSimulator
{
    /// <summary>
    /// The add-in's start, named in VisualSafeMove2StopDistanceSimulator.rsaddin: the host calls AddinMain when it loads the add-in.
    /// </summary>
    public static class StopDistanceSimulatorAddin
    {
        public static void AddinMain()
        {
            var ribbonTab = new RibbonTab("VisualSafeMove2StopDistanceSimulatorTab", "Stop Distance");
            UIEnvironment.RibbonTabs.Add(ribbonTab);
            new RibbonGroupVisualSafeMove2StopDistanceSimulator(ribbonTab);
            // Subscribes the stop-distance simulation to the simulator before the first simulation starts.
            _ = StopDistanceSim.Instance;
        }
    }
}
