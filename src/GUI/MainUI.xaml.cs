/*
 * Sets a new MainUIDataContext before InitializeComponent, so the XAML bindings resolve against it
 * as soon as they are created.
 */
using VisualSafeMove2StopDistanceSimulator.GUI.ViewModels;
using System.Windows.Controls;

namespace VisualSafeMove2StopDistanceSimulator.GUI
{
    /// <summary>
    /// Interaction logic for MainUI.xaml
    /// </summary>
    public partial class MainUI : UserControl
    {
        public MainUI()
        {
            DataContext = new MainUIDataContext();

            InitializeComponent();
        }
    }
}
