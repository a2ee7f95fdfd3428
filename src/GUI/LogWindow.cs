/*
 * A singleton that owns one tool window, titled "Stop Distance Log", which hosts the WinForms
 * measurement results control. The static constructor creates the window and docks it at the
 * bottom. Show recreates the window if the environment no longer lists it, then brings its tab to
 * the front.
 */
using ABB.Robotics.RobotStudio.Environment;
using System.Windows.Forms;

namespace VisualSafeMove2StopDistanceSimulator.GUI
{
    public class LogWindow
    {
        public static LogWindow Instance { get; private set; }
        static LogWindow()
        {
            Instance = new LogWindow();
        }

        public ToolWindow Window { get; private set; }

        private LogWindow()
        {
            CreateWindow();
        }

        private void CreateWindow()
        {
            Control control = new MeasurementResultsWinForm();
            Window = new ToolWindow("VisualSafeMove2StopDistanceSimulatorLogWindow", control);

            Window.Caption = "Stop Distance Log";

            UIEnvironment.Windows.AddDockedOrTabbed(Window, DockStyle.Bottom);
        }

        public void Show()
        {
            // Recreating replaces Window with a new control instance, so earlier displayed content
            // is not carried over.
            if (!UIEnvironment.Windows.Contains(Window))
            {
                CreateWindow();
            }

            Window.ActiveTab = true;
        }
    }
}
