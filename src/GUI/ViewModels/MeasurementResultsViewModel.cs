/*
 * Mirrors the results held by the StopDistanceSim singleton in a bindable list, and lets the user
 * clear them or copy them out as tab-separated text. The list is filled once at construction from
 * the sim's current results. After that, the sim's new-result and cleared events keep it in step,
 * and each change is passed to the UI dispatcher.
 */
using VisualSafeMove2Common;
using VisualSafeMove2Common.GUI;
using VisualSafeMove2Common.GUI.ViewModels;
using System.Windows;
using VisualSafeMove2Common.Events;
using System;
using System.Collections.ObjectModel;
using VisualSafeMove2Common.Extensions;

namespace VisualSafeMove2StopDistanceSimulator.GUI.ViewModels
{

    internal class MeasurementResultsViewModel : ViewModelBase
    {
        public ObservableCollection<MeasurementResult> Results { get; private set; }
        public Command CopyToClipboardCommand { get; private set; }
        public Command ClearResultsCommand { get; private set; }

        public MeasurementResultsViewModel()
        {
            this.Results = new ObservableCollection<MeasurementResult>();
            this.CopyToClipboardCommand = new Command(CopyToClipboard_Execute);
            this.ClearResultsCommand = new Command(ClearResults_Execute);
            Results.AddRange(StopDistanceSim.Instance.MeasurementResults);
            // BeginInvoke queues the change on the UI thread because WPF-bound collections must be
            // changed there; it returns at once, so Results can briefly lag behind the event.
            StopDistanceSim.Instance.NewMeassurement += (object o, ValueEventArgs<MeasurementResult> a) =>
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Results.Add(a.Value);
                }));
            };
            StopDistanceSim.Instance.MeassurementsCleared += (object o, EventArgs a) =>
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Results.Clear();
                }));
            };
        }

        private void ClearResults_Execute(object obj)
        {
            // Results is not emptied here; it is cleared only when the MeassurementsCleared
            // handler runs.
            StopDistanceSim.Instance.ClearResults();
        }

        private void CopyToClipboard_Execute(object obj)
        {
            var b = new System.Text.StringBuilder();
            b.AppendLine("Disclaimer:");
            b.AppendLine();
            const string headings = "Method\tDistance (deg, Surface: m)\tTCP Speed (m/s)\tStop Time (ms)\tRobot Name\tTool Name\tDate";
            b.AppendLine(headings);
            foreach (var res in this.Results)
            {
                // Values are joined by string concatenation, so numbers and the date use the
                // current culture's default formatting.
                var line = res.Method + "\t" + res.Distance + "\t" + res.TCPSpeed + "\t" + res.StopTime + "\t" + res.RobotName + "\t" + res.ToolName + "\t" + res.Date;
                b.AppendLine(line);
            }
            Clipboard.SetText(b.ToString(), TextDataFormat.Text);
        }
    }
}
