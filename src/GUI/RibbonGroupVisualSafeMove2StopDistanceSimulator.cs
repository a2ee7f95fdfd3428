/*
 * Builds a RobotStudio ribbon group whose buttons choose how the stop distance simulation stops
 * the robot, and runs a repeated simulation over a range of TCP speeds. The constructor creates
 * every control and wires its UpdateCommandUI and ExecuteCommand handlers. The update handlers
 * recompute enabled state and screen tips from the active station, the simulator state and the
 * stopSurface field. Picking a part in the Surface Stop popup stores it in stopSurface and sets
 * the matching stop method on StopDistanceSim.Instance, and a non-null stopSurface keeps Cat 1
 * Stop disabled. The TCP Speed button starts a background sweep on the first click and asks a
 * running sweep to end on the next click.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Diagnostics;
using ABB.Robotics.RobotStudio.Environment;
using ABB.Robotics.RobotStudio.Stations;

namespace VisualSafeMove2StopDistanceSimulator.GUI {
    /// <summary>
    /// RobotStudio SafeMove Stop Distance Simulator Ribbon Group
    /// </summary>
    public class RibbonGroupVisualSafeMove2StopDistanceSimulator {
        #region Private fields

        /// <summary>
        /// Drop-down listing None plus each part in the active station; its large image shows
        /// whether a surface stop is selected.
        /// </summary>
        readonly CommandBarPopup popupSafeMoveStopDistanceStopSurface;
        /// <summary>
        /// Kept as fields so their update handlers can rewrite HelpText and ScreenTipImage on every
        /// UI refresh.
        /// </summary>
        readonly CommandBarButton btnSafeMoveStopDistanceStopCat1;
        readonly CommandBarButton btnSafeMoveStopDistanceStopTCPSpeed;
        /// <summary>
        /// Part chosen as the stop surface, or null when None is selected; other handlers read it
        /// to block competing stop methods and to tick the matching popup entry.
        /// </summary>
        private Part stopSurface = null;
        private readonly System.Drawing.Image infoImage;
        /// <summary>
        /// Loaded once and swapped into the popup's LargeImage when a surface is picked or cleared.
        /// </summary>
        private readonly System.Drawing.Image surfaceStopDisabledImage;
        private readonly System.Drawing.Image surfaceStopEnabledImage;
        /// <summary>
        /// The running speed sweep, or null once its continuation has run; it tells a first TCP
        /// Speed click from a second one.
        /// </summary>
        private Task tcpSpeedTask = null;
        /// <summary>
        /// Set by a second TCP Speed click; the sweep checks it only at the top of each loop pass,
        /// so the run in progress still finishes.
        /// </summary>
        private bool stopTcpSpeedTask;
        #endregion

        #region Configuration Constructor

        /// <summary>
        /// Creates the group's controls in display order, hooks up their handlers and adds the
        /// group to the given tab; the separators, header and combo boxes get no handlers.
        /// </summary>
        public RibbonGroupVisualSafeMove2StopDistanceSimulator(RibbonTab ribbonTab) {
            // Add your controls to the group.

            // In the sample below, we add a separator.
            surfaceStopDisabledImage = LoadImage("SurfaceStopDisabled.png");
            surfaceStopEnabledImage = LoadImage("SurfaceStopEnabled.png");
            infoImage = SystemIcons.Information.ToBitmap();
            var group = new RibbonGroup("SafeMoveVisualSafeMove2StopDistanceSimulator", "Stop Distance Simulation");
            var separatorSafeMoveCategory = new CommandBarSeparator();
            group.Controls.Add(separatorSafeMoveCategory);

            this.btnSafeMoveStopDistanceStopCat1 = new CommandBarButton("btnSafeMove2StopDistanceStop", "Cat 1 Stop") {
                LargeImage = LoadImage("Cat1Stop.png"),
                DefaultEnabled = true,
            };
            btnSafeMoveStopDistanceStopCat1.UpdateCommandUI += btnSafeMoveStopDistanceStopCat1_UpdateCommandUI;
            btnSafeMoveStopDistanceStopCat1.ExecuteCommand += btnSafeMoveStopDistanceStopCat1_ExecuteCommand;
            group.Controls.Add(btnSafeMoveStopDistanceStopCat1);

            var btnSafeMoveStopDistanceStopJointValues = new CommandBarButton("btnSafeMove2StopDistanceJointValues", "Joint Values") {
                LargeImage = LoadImage("Cat1Stop.png"),
                DefaultEnabled = true,
            };
            btnSafeMoveStopDistanceStopJointValues.UpdateCommandUI += btnSafeMoveStopDistanceJointValues_UpdateCommandUI;
            btnSafeMoveStopDistanceStopJointValues.ExecuteCommand += btnSafeMoveStopDistanceJointValues_ExecuteCommand;
            group.Controls.Add(btnSafeMoveStopDistanceStopJointValues);

            popupSafeMoveStopDistanceStopSurface = new CommandBarPopup("popupSafeMove2StopDistanceStopSurface", "Surface Stop") {
                LargeImage = surfaceStopDisabledImage,
                Enabled = CommandBarPopupEnableMode.DropdownOnly,
            };
            popupSafeMoveStopDistanceStopSurface.UpdateContent += popupSafeMoveStopDistanceStopSurface_UpdateContent;
            // Fills the popup once now, so it has entries before RobotStudio first raises
            // UpdateContent.
            popupSafeMoveStopDistanceStopSurface_UpdateContent(popupSafeMoveStopDistanceStopSurface, null);
            group.Controls.Add(popupSafeMoveStopDistanceStopSurface);

            var commandBarToolZoneStartHeader = new CommandBarHeader("Tool Zone Stop");
            group.Controls.Add(commandBarToolZoneStartHeader);
            group.SetControlLayout(commandBarToolZoneStartHeader, RibbonControlLayout.Small, RibbonControlLayout.Large);

            var cmbSafeMoveStopDistanceToolZoneStopZone = new CommandBarComboBox("cmbSafeMoveStopDistanceToolZoneStopZone") {
                Caption = "Tool Zone: ",
                HelpText = "Not yet available"
            };
            group.Controls.Add(cmbSafeMoveStopDistanceToolZoneStopZone);
            group.SetControlLayout(cmbSafeMoveStopDistanceToolZoneStopZone, RibbonControlLayout.Small, RibbonControlLayout.Middle);

            var cmbSafeMoveStopDistanceToolZoneStopTool = new CommandBarComboBox("cmbSafeMoveStopDistanceToolZoneStopTool") {
                Caption = "Tool: ",
                HelpText = "Not yet available"
            };
            group.Controls.Add(cmbSafeMoveStopDistanceToolZoneStopTool);
            group.SetControlLayout(cmbSafeMoveStopDistanceToolZoneStopTool, RibbonControlLayout.Small, RibbonControlLayout.End);

            var separatorToolZone = new CommandBarSeparator();
            group.Controls.Add(separatorToolZone);

            btnSafeMoveStopDistanceStopTCPSpeed = new CommandBarButton("btnSafeMoveStopDistanceStopTCPSpeed", "TCP Speed") {
                LargeImage = LoadImage("Cat1Stop.png"),
                DefaultEnabled = true,
            };
            btnSafeMoveStopDistanceStopTCPSpeed.UpdateCommandUI += BtnSafeMoveStopDistanceStopTCPSpeed_UpdateCommandUI;
            btnSafeMoveStopDistanceStopTCPSpeed.ExecuteCommand += BtnSafeMoveStopDistanceStopTCPSpeed_ExecuteCommand;
            group.Controls.Add(btnSafeMoveStopDistanceStopTCPSpeed);

            var separator = new CommandBarSeparator();
            group.Controls.Add(separator);

            var btnSafeMoveStopDistanceLog = new CommandBarButton("btnSafeMove2StopDistanceLog", "Log") {
                LargeImage = infoImage,
                DefaultEnabled = true
            };
            // Log is enabled whenever a station is open, whatever the simulator state.
            btnSafeMoveStopDistanceLog.UpdateCommandUI += (o, a) => a.Enabled = Station.ActiveStation != null;
            btnSafeMoveStopDistanceLog.ExecuteCommand += btnSafeMoveStopDistanceLog_ExecuteCommand;
            group.Controls.Add(btnSafeMoveStopDistanceLog);

            ribbonTab.Groups.Add(group);
        }
        /// <summary>
        /// Builds the disabled-reason text for TCP Speed from the same three checks as Cat 1 Stop;
        /// with no station open the controller-count check is skipped, so only the simulation and
        /// surface checks can add lines.
        /// </summary>
        private void BtnSafeMoveStopDistanceStopTCPSpeed_UpdateCommandUI(object sender, UpdateCommandUIEventArgs e) {
            var reason = "";
            if (Station.ActiveStation != null && Station.ActiveStation.Irc5Controllers.Count != 1) {
                reason += "* Stop Distance Only works with one robot.\r\n";
            }
            if (Simulator.State != SimulationState.Running) {
                reason += "* Simulation must be running.\r\n";
            }
            if (stopSurface != null) {
                reason += "* Other stop methods are active.\r\n";
            }
            // Any failed check leaves a non-empty reason, shown under a fixed heading; for
            // example, a stopped simulation plus a selected surface gives two bullet lines.
            if (!String.IsNullOrEmpty(reason)) {
                btnSafeMoveStopDistanceStopTCPSpeed.HelpText = "Disabled due to:\r\n" + reason;
                btnSafeMoveStopDistanceStopTCPSpeed.ScreenTipImage = infoImage;
            } else {
                btnSafeMoveStopDistanceStopTCPSpeed.HelpText = "";
            }
        }

        /// <summary>
        /// The first click starts a sweep that runs the simulation once per target TCP speed; a
        /// click while it is still running only sets the stop flag and returns.
        /// </summary>
        private void BtnSafeMoveStopDistanceStopTCPSpeed_ExecuteCommand(object sender, ExecuteCommandEventArgs e) {
            if (tcpSpeedTask != null && !tcpSpeedTask.IsCompleted) {
                stopTcpSpeedTask = true;
                return;
            }
            // With these constants the sweep makes up to 36 runs: 0.1, 0.2, and so on up to 3.6
            // m/s.
            const double velocityStep = 0.1; //  100 mm/sec = 0.1 m/sec
            const double endVelocity = 3.6;
            // Cleared before starting, so a stop request left over from the previous sweep does
            // not end the new one at once.
            stopTcpSpeedTask = false;
            tcpSpeedTask = Task.Factory.StartNew(() => {
                var velocity = velocityStep;
                // Starts unsignalled; stateChanged sets it when the simulator reaches Stopped,
                // which is how the loop learns that a run has ended.
                var resetEvent = new System.Threading.ManualResetEvent(false);
                // This handler is attached for this sweep and detached when the sweep is done.
                void stateChanged(object o, EventArgs a) {
                    if (Simulator.State == SimulationState.Stopped) {
                        resetEvent.Set();
                    }
                }
                Simulator.StateChanged += stateChanged;
                // Reads the first controller and its first robot unit; a missing station or robot
                // unit throws here and ends the sweep through the continuation below.
                var controller = Station.ActiveStation.Irc5Controllers[0];
                var connection = controller.ControllerConnection.RobConnection as RobotStudio.Services.RobApi.RobControllerConnection;
                var mechUnit = controller.MechanicalUnits.First(m => m.MechanicalUnitType == MechanicalUnitType.Robot);
                // Joint values captured once before the first run; each run restarts from this
                // pose.
                double[] homePos = mechUnit.Mechanism.GetJointValues();
                while (velocity <= endVelocity && !stopTcpSpeedTask) {
                    // Stores the commanded speed on the recorder sink before the run that uses it
                    // starts.
                    StopDistanceSim.Instance.DataRecorderSink.StopSpeed = velocity;
                    // RAPID writes and mastership calls go through the UI dispatcher; Wait blocks
                    // this worker thread until the write and the release have finished.
                    System.Windows.Application.Current.Dispatcher.InvokeAsync(async () => {
                        // RAPID variable in task T_ROB1, module Module1, overwritten before each
                        // run.
                        var speed = "RAPID/T_ROB1/Module1/speed";
                        try {
                            await connection.Mastership.Request(RobotStudio.Services.RobApi.RobMastershipResource.Rapid);
                            // Builds a four-field RAPID value whose first field is the speed in
                            // mm/s; for velocity 0.5 it is [500, 500, 5000, 1000].
                            var nextSpeed = (velocity*1000) + $", 500, 5000, 1000]";
                            await connection.RobData.SetValue(speed, $"[{nextSpeed}");
                            await connection.Mastership.TryRelease(RobotStudio.Services.RobApi.RobMastershipResource.Rapid);
                        } catch (Exception ex) {
                            // A failed write is logged and the run still goes ahead with whatever
                            // value the variable already held.
                            ApplicationLogger.LogException(ex);
                        }
                    }).Task.Unwrap().Wait();
                    // Moves the robot back to the captured home pose on the UI thread before each
                    // run.
                    System.Windows.Application.Current.Dispatcher.InvokeAsync(() => mechUnit.Mechanism.SetJointValues(homePos,true)).Wait();
                    Task.Delay(1000).Wait();
                    // Cleared just before starting, so a Stopped event from the previous run
                    // cannot release the wait early.
                    resetEvent.Reset();
                    // Not awaited: the start is queued on the dispatcher and the worker goes
                    // straight to WaitOne until the simulator reports Stopped.
                    System.Windows.Application.Current.Dispatcher.InvokeAsync(() => Simulator.StartAsync().ConfigureAwait(false));
                    resetEvent.WaitOne();
                    // Rounded to the step, so that adding 0.1 stays exact and 3.6 is run too.
                    velocity = Math.Round(velocity + velocityStep, 1);
                    Task.Delay(2000).Wait();
                }
                // Detached once the loop ends, whether by passing 3.6 m/s or by the stop flag.
                Simulator.StateChanged -= stateChanged;
                ApplicationLogger.LogInfo("Stop distance simulation sequence done!");
            }).ContinueWith<Task>(sweep => {
                // A sweep that failed, e.g. with no station open, is logged rather than lost.
                if (sweep.IsFaulted) {
                    ApplicationLogger.LogException(sweep.Exception.InnerException);
                }
                // Clearing the task lets the next TCP Speed click start a fresh sweep instead of
                // only setting the stop flag.
                tcpSpeedTask = null;
                return null;
            });
        }

        /// <summary>
        /// Enabled only with an open station holding exactly one IRC5 controller, a running
        /// simulation and no selected surface; the reason text lists each failed check.
        /// </summary>
        private void btnSafeMoveStopDistanceStopCat1_UpdateCommandUI(object sender, UpdateCommandUIEventArgs e) {
            e.Enabled = Station.ActiveStation != null && Station.ActiveStation.Irc5Controllers.Count == 1 
                        && Simulator.State == SimulationState.Running 
                        && stopSurface == null;
            var reason = "";
            if (Station.ActiveStation != null && Station.ActiveStation.Irc5Controllers.Count != 1) {
                reason += "* Stop Distance Only works with one robot.\r\n";
            }
            if (Simulator.State != SimulationState.Running) {
                reason += "* Simulation must be running.\r\n";
            }
            if (stopSurface != null) {
                reason += "* Other stop methods are active.\r\n";
            }
            if (!String.IsNullOrEmpty(reason)) {
                btnSafeMoveStopDistanceStopCat1.HelpText = "Disabled due to:\r\n" + reason;
                btnSafeMoveStopDistanceStopCat1.ScreenTipImage = infoImage;
            } else {
                btnSafeMoveStopDistanceStopCat1.HelpText = "";
            }
        }

        /// <summary>
        /// Selects joint-value stopping for the simulator; the button's update handler always
        /// enables it.
        /// </summary>
        private void btnSafeMoveStopDistanceJointValues_ExecuteCommand(object sender, ExecuteCommandEventArgs e)
        {
            StopDistanceSim.Instance.StopMethod = new StopMethodJointValues();
        }

        private void btnSafeMoveStopDistanceJointValues_UpdateCommandUI(object sender, UpdateCommandUIEventArgs e)
        {
            e.Enabled = true;
        }

        /// <summary>
        /// Rebuilds the popup each time its content is updated: a None entry first, then one
        /// checkbox button per part in the active station, captioned with the part's name.
        /// </summary>
        void popupSafeMoveStopDistanceStopSurface_UpdateContent(object sender, EventArgs e) {
            popupSafeMoveStopDistanceStopSurface.Controls.Clear();
            popupSafeMoveStopDistanceStopSurface.Controls.Add(CreateSurfaceStopButton(null, "None"));
            if (Station.ActiveStation != null) {
                popupSafeMoveStopDistanceStopSurface.Controls.AddRange(Station.ActiveStation
                    .FindGraphicComponentsByType(typeof(Part))
                    .Select(p => CreateSurfaceStopButton((Part) p, p.Name))
                    .ToArray()
                );
            }
        }

        /// <summary>
        /// Shared by every popup entry; the clicked button's Tag holds its part, and the None
        /// entry's null Tag clears the stop method and restores the disabled image.
        /// </summary>
        private void btnSafeMoveStopDistanceSurfaceStop_ExecuteCommand(object sender, ExecuteCommandEventArgs e) {
            var button = (CommandBarButton)sender;
            stopSurface = button.Tag as Part;
            if (stopSurface == null) {
                popupSafeMoveStopDistanceStopSurface.LargeImage = surfaceStopDisabledImage;
                StopDistanceSim.Instance.StopMethod = null;
            } else {
                popupSafeMoveStopDistanceStopSurface.LargeImage = surfaceStopEnabledImage;
                StopDistanceSim.Instance.StopMethod = new StopMethodSurface(stopSurface);
            }
        }

        private void btnSafeMoveStopDistanceLog_ExecuteCommand(object sender, ExecuteCommandEventArgs e) {
            LogWindow.Instance.Show();
        }

        /// <summary>
        /// Runs a manual quick stop through the simulator; errors are caught here because a caller
        /// cannot observe an exception from an async void handler.
        /// </summary>
        private async void btnSafeMoveStopDistanceStopCat1_ExecuteCommand(object sender, ExecuteCommandEventArgs e) {
            try {
                var stopMethod = new StopMethodManual();
                await StopDistanceSim.Instance.QuickStopAsync(stopMethod);
            } catch (Exception ex) {
                ApplicationLogger.LogException(ex, false);
            }
        }


        #endregion

        /// <summary>
        /// Creates one popup entry; the command id uses the part's UniqueId, or the given name for
        /// the None entry.
        /// </summary>
        private CommandBarButton CreateSurfaceStopButton(Part p, string name) {
            var pUniqueId = p == null ? name : p.UniqueId;
            var btn = new CommandBarButton("btnSafeMove2StopDistanceSurfaceStop_" + pUniqueId, name) {
                DisplayAsCheckBox = true,
                DefaultEnabled = true,
            };
            // An entry is enabled when an open station holds one controller, and ticked when its
            // Tag equals stopSurface, so None is ticked while no surface is selected.
            btn.UpdateCommandUI += (o, a) => {
                a.Enabled = Station.ActiveStation != null && Station.ActiveStation.Irc5Controllers.Count == 1;
                a.Checked = stopSurface == ((CommandBarButton) o).Tag;
            };
            btn.Tag = p;
            btn.ExecuteCommand += btnSafeMoveStopDistanceSurfaceStop_ExecuteCommand;
            return btn;
        }

        /// <summary>
        /// Reads an image from the assembly's gui/Images resources through a WPF pack URI and
        /// returns it as a System.Drawing image for the ribbon.
        /// </summary>
        private static Image LoadImage(string filename) {
            var bitstream = System.Windows.Application.GetResourceStream(
                new Uri($"pack://application:,,,/VisualSafeMove2StopDistanceSimulator;component/gui/Images/{filename}")
            ).Stream;
            return Image.FromStream(bitstream);
        }
    }
}
