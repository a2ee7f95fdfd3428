// Stand-in for the host program's logger (not the real host): writes to the console.
using System;

namespace ABB.Robotics.RobotStudio.Diagnostics
{
    public static class ApplicationLogger
    {
        public static void LogException(Exception ex) => LogException(ex, true);

        public static void LogException(Exception ex, bool showDialog) => Console.Error.WriteLine(ex);

        public static void LogInfo(string message) => Console.WriteLine(message);
    }
}
