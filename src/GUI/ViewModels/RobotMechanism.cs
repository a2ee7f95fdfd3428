/*
 * Wraps the selected RobotStudio mechanism and raises a change notification on every set, so views
 * bound to it refresh when the robot changes.
 */
using VisualSafeMove2Common.GUI.ViewModels;

namespace VisualSafeMove2StopDistanceSimulator.GUI.ViewModels
{
    using ABB.Robotics.RobotStudio.Stations;

    class RobotMechanism : ViewModelBase
    {
        private Mechanism mechanism;
        public Mechanism Mechanism
        {
            get
            {
                return mechanism;
            }
            set
            {
                this.mechanism = value;
                RaisePropertyChanged("Mechanism");
            }
        }

    }
}
