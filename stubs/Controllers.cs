// Stand-in for the host program's controller manager (not the real host): it keeps the references it is given.
using System;
using System.Collections.Generic;
using RobotStudio.Services.RobApi;

namespace ABB.Robotics.RobotStudio.Controllers
{
    public static class ControllerManager
    {
        public static List<ControllerObjectReference> ControllerReferences { get; } = new List<ControllerObjectReference>();
        public static event EventHandler<ControllerReferenceChangedEventArgs> ControllerAdded = delegate { };
        public static event EventHandler<ControllerReferenceChangedEventArgs> ControllerRemoved = delegate { };
    }

    public class ControllerReferenceChangedEventArgs : EventArgs
    {
    }

    public class ControllerObjectReference
    {
        public bool IsStationController { get; set; }
        public Guid SystemId { get; set; }
        public RobControllerConnection RobControllerConnection { get; set; }
    }
}
