/*
 * Observable list of measurement results that the stop-mode view models take in their
 * constructors.
 */
using VisualSafeMove2Common.GUI.ViewModels;
using System.Collections.ObjectModel;

namespace VisualSafeMove2StopDistanceSimulator.GUI.ViewModels
{
    class MeasurementResultCollection : ObservableCollection<MeasurementResult>
    {
        public MeasurementResultCollection()
        {
        }
    }
}
