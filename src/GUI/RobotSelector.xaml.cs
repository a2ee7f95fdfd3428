/*
 * Keeps a list of the robot mechanisms in the active station for a WPF control to pick from, and
 * holds the choice in a dependency property. The constructor fills the list once, and Update can
 * be called again to refresh it. With no active station, Update leaves the existing list as it is.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using ABB.Robotics.Math;
using ABB.Robotics.RobotStudio.Controllers;
using ABB.Robotics.RobotStudio.Stations;
using VisualSafeMove2Common.GUI.ViewModels;

namespace VisualSafeMove2StopDistanceSimulator.GUI {
	/// <summary>
	/// Interaction logic for RobotSelector.xaml
	/// </summary>
	public partial class RobotSelector : UserControl, IUpdatableDataContext
    {
	    /// <summary>
	    /// Registered as a dependency property so XAML can bind the selected robot; it defaults to
	    /// null.
	    /// </summary>
	    public static readonly DependencyProperty SelectedMechanismProperty = DependencyProperty.Register(nameof(SelectedMechanism), typeof(Mechanism), typeof(RobotSelector), new PropertyMetadata(null));
        public Mechanism SelectedMechanism {
	        get { return (Mechanism)GetValue(SelectedMechanismProperty); }
            set { SetValue(SelectedMechanismProperty, value); }
	    }
	    public ObservableCollection<Mechanism> Mechanisms { get; private set; }

		public RobotSelector()
		{
            Mechanisms = new ObservableCollection<Mechanism>();
			InitializeComponent();
			Update();
		}

	    public void Update() {
	        if (Station.ActiveStation == null) {
	            return;
	        }
	        Mechanisms.Clear();
            foreach (GraphicComponent comp in Station.ActiveStation.FindGraphicComponentsByType(typeof(Mechanism))) {
                var mech = (Mechanism) comp;
                if (mech.MechanismType == MechanismType.Robot) {
                    Mechanisms.Add(mech);
                }
            }
        }
    }
}
