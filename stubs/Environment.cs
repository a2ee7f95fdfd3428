// Stand-in for the host program's user interface (not the real host): ribbon controls and tool windows
// are only kept, nothing is shown.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ABB.Robotics.RobotStudio.Environment
{
    public static class UIEnvironment
    {
        public static List<RibbonTab> RibbonTabs { get; } = new List<RibbonTab>();
        public static ToolWindowCollection Windows { get; } = new ToolWindowCollection();
    }

    public class ToolWindowCollection
    {
        private readonly List<ToolWindow> windows = new List<ToolWindow>();

        public void AddDockedOrTabbed(ToolWindow window, DockStyle dockStyle) => windows.Add(window);

        public bool Contains(ToolWindow window) => windows.Contains(window);
    }

    public class ToolWindow
    {
        public ToolWindow(string id, Control control)
        {
            Control = control;
        }

        public Control Control { get; }
        public string Caption { get; set; }
        public bool ActiveTab { get; set; }
    }

    public class RibbonTab
    {
        public RibbonTab(string id, string caption)
        {
            Caption = caption;
        }

        public string Caption { get; }
        public List<RibbonGroup> Groups { get; } = new List<RibbonGroup>();
    }

    public enum RibbonControlLayout { Small, Large, Middle, End }

    public class RibbonGroup
    {
        public RibbonGroup(string id, string caption)
        {
            Caption = caption;
        }

        public string Caption { get; }
        public List<CommandBarControl> Controls { get; } = new List<CommandBarControl>();

        public void SetControlLayout(CommandBarControl control, RibbonControlLayout smallLayout, RibbonControlLayout largeLayout) { }
    }

    public class CommandBarControl
    {
        public string Caption { get; set; }
        public string HelpText { get; set; }
        public Image LargeImage { get; set; }
    }

    public class CommandBarSeparator : CommandBarControl
    {
    }

    public class CommandBarHeader : CommandBarControl
    {
        public CommandBarHeader(string caption)
        {
            Caption = caption;
        }
    }

    public class CommandBarComboBox : CommandBarControl
    {
        public CommandBarComboBox(string id) { }
    }

    public class UpdateCommandUIEventArgs : EventArgs
    {
        public bool Enabled { get; set; }
        public bool Checked { get; set; }
    }

    public class ExecuteCommandEventArgs : EventArgs
    {
    }

    public class CommandBarButton : CommandBarControl
    {
        public CommandBarButton(string id, string caption)
        {
            Caption = caption;
        }

        public bool DefaultEnabled { get; set; }
        public bool DisplayAsCheckBox { get; set; }
        public Image ScreenTipImage { get; set; }
        public object Tag { get; set; }
        public event EventHandler<UpdateCommandUIEventArgs> UpdateCommandUI = delegate { };
        public event EventHandler<ExecuteCommandEventArgs> ExecuteCommand = delegate { };
    }

    public enum CommandBarPopupEnableMode { DropdownOnly }

    public class CommandBarPopup : CommandBarControl
    {
        public CommandBarPopup(string id, string caption)
        {
            Caption = caption;
        }

        public CommandBarPopupEnableMode Enabled { get; set; }
        public List<CommandBarControl> Controls { get; } = new List<CommandBarControl>();
        public event EventHandler UpdateContent = delegate { };
    }
}
