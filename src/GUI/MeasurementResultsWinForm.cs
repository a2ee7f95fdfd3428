using System.Windows.Forms;
using System.Windows.Forms.Integration;
using VisualSafeMove2StopDistanceSimulator.GUI.ViewModels;

namespace VisualSafeMove2StopDistanceSimulator.GUI
{
    /// <summary>
    /// The Log window's content: the WPF results view, hosted for the host's Windows Forms tool window.
    /// </summary>
    public class MeasurementResultsWinForm : UserControl
    {
        public MeasurementResultsWinForm()
        {
            Controls.Add(new ElementHost
            {
                Dock = DockStyle.Fill,
                Child = new MeasurementResultsView { DataContext = new MeasurementResultsViewModel() }
            });
        }
    }
}
