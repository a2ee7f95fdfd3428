/*
 * Code-behind for the WPF results view; its constructor only loads the content defined in the
 * XAML.
 */
using System.Windows.Controls;

namespace VisualSafeMove2StopDistanceSimulator.GUI
{
    /// <summary>
    /// Interaction logic for MeasurementResultsView.xaml
    /// </summary>
    public partial class MeasurementResultsView : UserControl
    {
        public MeasurementResultsView()
        {
            InitializeComponent();
        }
    }
}
