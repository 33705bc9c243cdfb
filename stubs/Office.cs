// Stand-in for the Office add-in runtime (Visual Studio Tools for Office: Microsoft.Office.Tools, its Excel
// and Ribbon parts) and for Office's shared command bars (Microsoft.Office.Core), which cannot be had here.
// A plain host side: the add-in base class with its start and shutdown, task panes, the ribbon and the cell
// menu. What Office itself does (loading the add-in, building its ribbon, clicking) is a public call here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Office.Core
{
    /// <summary>
    /// Imitates the Office add-in runtime and Office command bars so that an add-in can be driven
    /// by plain calls. ApplicationFactory holds the Excel application and one shared RibbonFactory,
    /// which AddInBase uses for host items and ribbons. Load runs Initialize,
    /// InitializeDataBindings and FinishInitialization in that order, and Unload only raises
    /// Shutdown. LoadRibbons must come before any GetRibbon lookup, because registering each ribbon
    /// is what raises its Load event and lets RibbonCollectionBase find it. Clicks are simulated
    /// with CommandBarButton.OnClick and RibbonToggleButton.PerformClick, and enumerating controls
    /// or task panes walks a copy, so handlers may add or remove entries meanwhile.
    /// </summary>
    public enum MsoControlType { msoControlButton = 1, msoControlEdit = 2, msoControlDropdown = 3, msoControlComboBox = 4, msoControlPopup = 10 }
    public enum MsoButtonStyle { msoButtonAutomatic = 0, msoButtonIcon = 1, msoButtonCaption = 2, msoButtonIconAndCaption = 3 }
    public enum MsoCTPDockPosition { msoCTPDockPositionLeft = 0, msoCTPDockPositionTop = 1, msoCTPDockPositionRight = 2, msoCTPDockPositionBottom = 3, msoCTPDockPositionFloating = 4 }

    public delegate void _CommandBarButtonEvents_ClickEventHandler(CommandBarButton Ctrl, ref bool CancelDefault);

    public class CommandBars
    {
        private readonly Dictionary<string, CommandBar> bars = new Dictionary<string, CommandBar>();

        public CommandBar this[object Index]
        {
            get
            {
                string name = Convert.ToString(Index);
                CommandBar bar;
                // Any name gives a bar in this stub, created empty on first use and kept for later
                // lookups, whereas Office raises an error for a name that matches no command bar.
                if (!bars.TryGetValue(name, out bar))
                    bars[name] = bar = new CommandBar(name);
                return bar;
            }
        }
    }

    public class CommandBar
    {
        internal CommandBar(string name)
        {
            Name = name;
            Controls = new CommandBarControls();
        }

        public string Name { get; private set; }
        public CommandBarControls Controls { get; private set; }
    }

    public class CommandBarControls : IEnumerable<CommandBarControl>
    {
        private readonly List<CommandBarControl> items = new List<CommandBarControl>();

        public int Count { get { return items.Count; } }

        /// <summary>Adds a button or a popup; Before is the 1-based position, the end when missing.</summary>
        public CommandBarControl Add(object Type = null, object Id = null, object Parameter = null, object Before = null, object Temporary = null)
        {
            // Only the popup type gets its own class here; edit, dropdown and combo box types give
            // a plain button, whereas Office returns a combo box control for them, and Id,
            // Parameter and Temporary are ignored in this stub.
            var type = Type is MsoControlType ? (MsoControlType)Type : MsoControlType.msoControlButton;
            CommandBarControl control = type == MsoControlType.msoControlPopup ? new CommandBarPopup() : (CommandBarControl)new CommandBarButton();
            int index = Before is int ? Math.Min(Math.Max((int)Before - 1, 0), items.Count) : items.Count;
            items.Insert(index, control);
            return control;
        }

        public IEnumerator<CommandBarControl> GetEnumerator()
        {
            return items.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class CommandBarControl
    {
        public string Caption { get; set; }
        public string Tag { get; set; }
    }

    public class CommandBarButton : CommandBarControl
    {
        public MsoButtonStyle Style { get; set; }

        public event _CommandBarButtonEvents_ClickEventHandler Click;

        /// <summary>The user clicks the button.</summary>
        public bool OnClick()
        {
            bool cancel = false;
            Click?.Invoke(this, ref cancel);
            return !cancel;
        }
    }

    public class CommandBarPopup : CommandBarControl
    {
    }
}

namespace Microsoft.VisualStudio.Tools.Applications.Runtime
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class StartupObjectAttribute : Attribute
    {
        public StartupObjectAttribute(int index)
        {
            Index = index;
        }

        public int Index { get; private set; }
    }
}

namespace Microsoft.Office.Tools
{
    /// <summary>The cached-data host of a document; an add-in without a document has none.</summary>
    public interface ICachedDataHost
    {
        bool IsCacheInitialized { get; }
        void FillCachedData(object hostItem);
        void StartCaching(object hostItem, string memberName);
        void StopCaching(object hostItem, string memberName);
        bool IsCached(object hostItem, string memberName);
        bool NeedsFill(object hostItem, string memberName);
    }

    /// <summary>Base of an application-level add-in. The host loads it with Load() and unloads it with Unload().</summary>
    public abstract class AddInBase : System.ComponentModel.ISupportInitialize
    {
        private readonly Microsoft.Office.Tools.Excel.ApplicationFactory factory;

        protected AddInBase(Microsoft.Office.Tools.Excel.ApplicationFactory factory, IServiceProvider serviceProvider, string primaryCookie, string identifier)
        {
            this.factory = factory;
            ServiceProvider = serviceProvider;
            PrimaryCookie = primaryCookie;
            Identifier = identifier;
        }

        public event EventHandler Startup;
        public event EventHandler Shutdown;

        public IServiceProvider ServiceProvider { get; private set; }
        public string PrimaryCookie { get; private set; }
        public string Identifier { get; private set; }
        protected ICachedDataHost DataHost { get { return null; } }

        protected virtual void Initialize()
        {
        }

        protected virtual void FinishInitialization()
        {
        }

        protected virtual void InitializeDataBindings()
        {
        }

        protected virtual void OnStartup()
        {
            Startup?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnShutdown()
        {
            Shutdown?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The ribbons this add-in shows; none unless the add-in says so.</summary>
        protected virtual Microsoft.Office.Tools.Ribbon.IRibbonExtension[] CreateRibbonObjects()
        {
            return new Microsoft.Office.Tools.Ribbon.IRibbonExtension[0];
        }

        protected T GetHostItem<T>(Type type, string primaryCookie)
        {
            return (T)factory.HostItem(type);
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        // ---- The host's part ----

        /// <summary>Loads the add-in as the runtime does: initialize, bind data, then start up.</summary>
        public void Load()
        {
            Initialize();
            InitializeDataBindings();
            FinishInitialization();
        }

        /// <summary>Builds the add-in's ribbons, as Office does when it first shows the ribbon, and gives them.</summary>
        public Microsoft.Office.Tools.Ribbon.IRibbonExtension[] LoadRibbons()
        {
            var ribbons = CreateRibbonObjects();
            foreach (var ribbon in ribbons)
                factory.GetRibbonFactory().Register(ribbon);
            return ribbons;
        }

        public void Unload()
        {
            OnShutdown();
        }
    }

    /// <summary>A task pane: a WinForms UserControl docked beside a window.</summary>
    public class CustomTaskPane : IDisposable
    {
        private bool visible;

        internal CustomTaskPane(System.Windows.Forms.UserControl control, string title, object window)
        {
            Control = control;
            Title = title;
            Window = window;
        }

        public event EventHandler VisibleChanged;

        public System.Windows.Forms.UserControl Control { get; private set; }
        public string Title { get; private set; }
        public object Window { get; private set; }
        public Microsoft.Office.Core.MsoCTPDockPosition DockPosition { get; set; } = Microsoft.Office.Core.MsoCTPDockPosition.msoCTPDockPositionRight;
        /// <summary>
        /// Width and Height are plain unchecked values in this stub, whereas Office throws when
        /// Width is set on a pane docked top or bottom, or Height on one docked left or right.
        /// </summary>
        public int Width { get; set; }
        public int Height { get; set; }

        public bool Visible
        {
            get { return visible; }
            set
            {
                if (visible == value)
                    return;
                visible = value;
                VisibleChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public void Dispose()
        {
            Control?.Dispose();
        }
    }

    public class CustomTaskPaneCollection : IEnumerable<CustomTaskPane>, System.ComponentModel.ISupportInitialize, IDisposable
    {
        private readonly List<CustomTaskPane> panes = new List<CustomTaskPane>();

        public int Count { get { return panes.Count; } }

        public CustomTaskPane Add(System.Windows.Forms.UserControl control, string title, object window)
        {
            var pane = new CustomTaskPane(control, title, window);
            panes.Add(pane);
            return pane;
        }

        public bool Remove(CustomTaskPane customTaskPane)
        {
            customTaskPane.Dispose();
            return panes.Remove(customTaskPane);
        }

        public IEnumerator<CustomTaskPane> GetEnumerator()
        {
            return panes.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        public void Dispose()
        {
            foreach (var pane in panes.ToList())
                Remove(pane);
        }
    }

    /// <summary>Smart tags of an add-in; this add-in registers none.</summary>
    public class SmartTagCollection : System.ComponentModel.ISupportInitialize, IDisposable
    {
        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        public void Dispose()
        {
        }
    }
}

namespace Microsoft.Office.Tools.Excel
{
    /// <summary>Creates the runtime's objects for an add-in and hands it the host application.</summary>
    public class ApplicationFactory
    {
        private readonly Microsoft.Office.Interop.Excel.Application application;
        private readonly Microsoft.Office.Tools.Ribbon.RibbonFactory ribbonFactory = new Microsoft.Office.Tools.Ribbon.RibbonFactory();

        public ApplicationFactory(Microsoft.Office.Interop.Excel.Application application)
        {
            this.application = application;
        }

        internal object HostItem(Type type)
        {
            if (!type.IsInstanceOfType(application))
                throw new ArgumentException("No host item of type " + type);
            return application;
        }

        public Microsoft.Office.Tools.CustomTaskPaneCollection CreateCustomTaskPaneCollection(IServiceProvider serviceProvider, object hostItemProvider,
            string primaryCookie, string identifier, object containerComponent)
        {
            TaskPanes = new Microsoft.Office.Tools.CustomTaskPaneCollection();
            return TaskPanes;
        }

        /// <summary>The task panes of the add-in, as the host shows them.</summary>
        public Microsoft.Office.Tools.CustomTaskPaneCollection TaskPanes { get; private set; }

        public Microsoft.Office.Tools.SmartTagCollection CreateSmartTagCollection(IServiceProvider serviceProvider, object hostItemProvider,
            string primaryCookie, string identifier, object containerComponent)
        {
            return new Microsoft.Office.Tools.SmartTagCollection();
        }

        public Microsoft.Office.Tools.Ribbon.RibbonFactory GetRibbonFactory()
        {
            return ribbonFactory;
        }
    }
}

namespace Microsoft.Office.Tools.Ribbon
{
    public delegate void RibbonControlEventHandler(object sender, RibbonControlEventArgs e);
    public delegate void RibbonUIEventHandler(object sender, RibbonUIEventArgs e);

    public class RibbonControlEventArgs : EventArgs
    {
        public RibbonControl Control { get; internal set; }
    }

    public class RibbonUIEventArgs : EventArgs
    {
    }

    public interface IRibbonExtension
    {
    }

    /// <summary>Creates ribbon controls and keeps the ribbons the host has built.</summary>
    public class RibbonFactory
    {
        private readonly List<IRibbonExtension> ribbons = new List<IRibbonExtension>();

        internal void Register(IRibbonExtension ribbon)
        {
            ribbons.Add(ribbon);
            (ribbon as RibbonBase)?.OnLoad();
        }

        internal T Find<T>() where T : class
        {
            return ribbons.OfType<T>().FirstOrDefault();
        }

        public RibbonTab CreateRibbonTab()
        {
            return new RibbonTab();
        }

        public RibbonGroup CreateRibbonGroup()
        {
            return new RibbonGroup();
        }

        public RibbonToggleButton CreateRibbonToggleButton()
        {
            return new RibbonToggleButton();
        }
    }

    public abstract class RibbonBase : IRibbonExtension, System.ComponentModel.ISupportInitialize, IDisposable
    {
        protected RibbonBase(RibbonFactory factory)
        {
            Factory = factory;
        }

        public event RibbonUIEventHandler Load;

        public RibbonFactory Factory { get; private set; }
        public string Name { get; set; }
        public string RibbonType { get; set; }
        public IList<RibbonTab> Tabs { get; } = new List<RibbonTab>();

        internal void OnLoad()
        {
            Load?.Invoke(this, new RibbonUIEventArgs());
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        public void SuspendLayout()
        {
        }

        public void ResumeLayout(bool performLayout)
        {
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public abstract class RibbonCollectionBase
    {
        private readonly RibbonFactory factory;

        protected RibbonCollectionBase(RibbonFactory factory)
        {
            this.factory = factory;
        }

        /// <summary>The ribbon of that type the host has built, or null before it is built.</summary>
        protected T GetRibbon<T>() where T : class
        {
            return factory.Find<T>();
        }
    }

    public abstract class RibbonComponent : System.ComponentModel.ISupportInitialize
    {
        public string Name { get; set; }
        public string Label { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        public void SuspendLayout()
        {
        }

        public void ResumeLayout(bool performLayout)
        {
        }
    }

    public class RibbonTab : RibbonComponent
    {
        internal RibbonTab()
        {
        }

        public bool Visible { get; set; } = true;
        public string ControlIdType { get; set; }
        public IList<RibbonGroup> Groups { get; } = new List<RibbonGroup>();
    }

    public class RibbonGroup : RibbonComponent
    {
        internal RibbonGroup()
        {
        }

        public IList<RibbonControl> Items { get; } = new List<RibbonControl>();
    }

    public abstract class RibbonControl : RibbonComponent
    {
        public bool Enabled { get; set; } = true;
        public bool Visible { get; set; } = true;
    }

    public class RibbonToggleButton : RibbonControl
    {
        internal RibbonToggleButton()
        {
        }

        public bool Checked { get; set; }

        public event RibbonControlEventHandler Click;

        /// <summary>The user clicks the toggle button: it flips, then Click is raised.</summary>
        public void PerformClick()
        {
            Checked = !Checked;
            Click?.Invoke(this, new RibbonControlEventArgs { Control = this });
        }
    }
}
