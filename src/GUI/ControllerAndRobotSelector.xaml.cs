/*
 * A WPF control that lets the user pick a station controller and one of its robot mechanical
 * units. Setting Controller, by code or binding, triggers a reload of the Robots collection: the
 * controller's mechanical units are queried asynchronously, only robot-type units are kept, and
 * the collection is replaced on the UI dispatcher. Controllers is a filtered live view that is
 * re-announced through PropertyChanged when the controller manager adds or removes a controller.
 * On construction the control preselects the controller that owns the station's active task, and
 * that task's mechanism as Robot.
 */
using ABB.Robotics.RobotStudio.Controllers;
using ABB.Robotics.RobotStudio.Diagnostics;
using ABB.Robotics.RobotStudio.Stations;
using RobotStudio.Services.RobApi;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace VisualSafeMove2StopDistanceSimulator.GUI
{
    /// <summary>
    /// Interaction logic for ControllerAndRobotSelector.xaml
    /// </summary>
    public partial class ControllerAndRobotSelector : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Registered with a change callback, so any new Controller value reloads the robot list;
        /// Robot has no callback and is just stored.
        /// </summary>
        public static readonly DependencyProperty ControllerProperty = DependencyProperty.Register("Controller", typeof(ControllerObjectReference), typeof(ControllerAndRobotSelector), new PropertyMetadata(null, OnControllerChanged));
        public static readonly DependencyProperty RobotProperty = DependencyProperty.Register("Robot", typeof(string), typeof(ControllerAndRobotSelector));

        public ControllerObjectReference Controller
        {
            get { return (ControllerObjectReference)GetValue(ControllerProperty); }
            set { SetValue(ControllerProperty, value); }
        }

        public string Robot
        {
            get { return (string)GetValue(RobotProperty); }
            set { SetValue(RobotProperty, value); }
        }

        public IEnumerable<ControllerObjectReference> Controllers
        {
            // This is evaluated again on every read, so raising PropertyChanged for "Controllers"
            // makes bindings fetch a fresh list of station controllers only.
            get { return ControllerManager.ControllerReferences.Where(c => c.IsStationController); }
        }

        public ObservableCollection<string> Robots { get; private set; }

        /// <summary>
        /// The empty initial handler lets the raise calls invoke the event without a null check.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = (o, a) => { };

        private System.Windows.Visibility selectRobotVisibility;

        public System.Windows.Visibility SelectRobotVisibility
        {
            get { return selectRobotVisibility; }
            private set
            {
                selectRobotVisibility = value;
                PropertyChanged(this, new PropertyChangedEventArgs("SelectRobotVisibility"));
            }
        }

        public ControllerAndRobotSelector()
        {
            Robots = new ObservableCollection<string>();

            // These subscribe to static ControllerManager events only while the control is loaded,
            // so a closed control is not kept alive by them. Bindings on Controllers re-read the
            // list when one fires.
            Loaded += delegate
            {
                ControllerManager.ControllerAdded += ControllerManager_ControllersChanged;
                ControllerManager.ControllerRemoved += ControllerManager_ControllersChanged;
            };

            Unloaded += delegate
            {
                ControllerManager.ControllerAdded -= ControllerManager_ControllersChanged;
                ControllerManager.ControllerRemoved -= ControllerManager_ControllersChanged;
            };

            var station = ABB.Robotics.RobotStudio.Project.ActiveProject as Station;
            if (station != null && station.ActiveTask != null)
            {
                // This takes the first controller that has a task with exactly the active task's
                // name (invariant, case-sensitive). If none matches, nothing is preselected.
                var controller = station.Irc5Controllers.FirstOrDefault(c => c.Tasks.Any(t => t.Name.Equals(station.ActiveTask.Name, StringComparison.InvariantCulture)));

                if (controller != null)
                {
                    // The station controller is matched to its ControllerManager reference by
                    // comparing system IDs as strings.
                    var controllerReference = ControllerManager.ControllerReferences.FirstOrDefault(c => c.SystemId.ToString().Equals(controller.SystemId, StringComparison.InvariantCulture));

                    if (controllerReference != null)
                    {
                        Controller = controllerReference;
                        UpdateController();
                        // Robot is set while the list load may still be running, so Robots can
                        // fill in after this value is already chosen.
                        Robot = station.ActiveTask.Mechanism.Name;
                    }
                }
            }

            SelectRobotVisibility = System.Windows.Visibility.Visible;
            InitializeComponent();
        }

        private void ControllerManager_ControllersChanged(object o, ControllerReferenceChangedEventArgs a)
        {
            PropertyChanged(this, new PropertyChangedEventArgs("Controllers"));
        }

        /// <summary>
        /// Dependency property callbacks must be static, so the control instance is recovered from
        /// d before its list is refreshed.
        /// </summary>
        private static void OnControllerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var controllerAndRobotSelector = d as ControllerAndRobotSelector;
            if (controllerAndRobotSelector != null)
            {
                controllerAndRobotSelector.UpdateController();
            }
        }

        /// <summary>
        /// Because this is async void, no caller can observe its exceptions, so every failure is
        /// caught and logged here. If there is no controller, active station or active task, it
        /// returns without touching Robots.
        /// </summary>
        private async void UpdateController()
        {
            try
            {
                var station = ABB.Robotics.RobotStudio.Project.ActiveProject as Station;
                if (Controller != null && station != null && station.ActiveTask != null)
                {
                    var mechanicalUnitsData = await Controller.RobControllerConnection.Motion.GetMechanicalUnitsData();

                    var robots = new List<string>();

                    // Unit types are fetched one awaited call at a time, so Robots keeps the order
                    // of the mechanical unit data. For example, if three units are reported and
                    // one of them is a robot, the list ends with one entry.
                    foreach (var unitName in mechanicalUnitsData.Select(u => u.name))
                    {
                        var unitType = await Controller.RobControllerConnection.Motion.GetMechUnitType(unitName);

                        if (unitType == RobMechUnitType.ROBOT_MEC_UNIT)
                        {
                            robots.Add(unitName);
                        }
                    }

                    // Results are gathered in a local list and swapped in on the UI thread,
                    // because a WPF-bound ObservableCollection must be changed on its dispatcher.
                    // A failed query leaves the previous entries in place.
                    await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Robots.Clear();
                        foreach (var robot in robots)
                        {
                            Robots.Add(robot);
                        }
                    }));
                }
            }
            catch (RobApiException e)
            {
                // Controller API failures are logged with the logger's default arguments, and any
                // other exception is logged with false as the second argument.
                ApplicationLogger.LogException(e);
            }
            catch (Exception e)
            {
                ApplicationLogger.LogException(e, false);
            }
        }
    }
}
