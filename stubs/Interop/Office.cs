// Stand-in for the Office interop assembly: command bars and the COM add-in list that Outlook
// offers its add-ins. Outlook is not on these machines; only the members the add-in uses are here.
using System;
using System.Collections;
using Extensibility;

namespace Microsoft.Office.Interop.Office
{
    public enum MsoControlType { msoControlButton = 1 }

    public enum MsoButtonStyle { msoButtonIcon = 1, msoButtonCaption = 2, msoButtonIconAndCaption = 3 }

    public delegate void _CommandBarButtonEvents_ClickEventHandler(CommandBarButton Ctrl, ref bool CancelDefault);

    public class CommandBarButton
    {
        internal CommandBarControls owner;
        public string Caption = "";
        public string Tag = "";
        public MsoButtonStyle Style = MsoButtonStyle.msoButtonIcon;
        public bool Visible = true;
        public event _CommandBarButtonEvents_ClickEventHandler Click;

        /// <summary>Removes the button from its bar, as the host does when the add-in deletes it.</summary>
        public void Delete(object Temporary)
        {
            owner.Remove(this);
        }

        /// <summary>What the host runs when the user presses the button.</summary>
        public void Execute()
        {
            bool cancel = false;
            if (Click != null)
                Click(this, ref cancel);
        }
    }

    public class CommandBarControls : IEnumerable
    {
        private ArrayList buttons = new ArrayList();

        /// <summary>Raised when a button is added or removed, so the host can redraw its bar.</summary>
        public event EventHandler Changed;

        public int Count { get { return buttons.Count; } }

        public object Add(object Type, object Id, object Parameter, object Before, object Temporary)
        {
            CommandBarButton btn = new CommandBarButton();
            btn.owner = this;
            buttons.Add(btn);
            if (Changed != null)
                Changed(this, EventArgs.Empty);
            return btn;
        }

        internal void Remove(CommandBarButton btn)
        {
            buttons.Remove(btn);
            if (Changed != null)
                Changed(this, EventArgs.Empty);
        }

        public IEnumerator GetEnumerator() { return buttons.GetEnumerator(); }
    }

    public class CommandBar
    {
        public string Name;
        public CommandBarControls Controls = new CommandBarControls();
        public CommandBar(string name) { Name = name; }
    }

    public class CommandBars
    {
        private Hashtable bars = new Hashtable();

        public CommandBar this[object Index]
        {
            get
            {
                string name = Index.ToString();
                if (bars[name] == null)
                    bars[name] = new CommandBar(name);
                return (CommandBar)bars[name];
            }
        }
    }

    /// <summary>
    /// One add-in known to the host. Setting Connect to false unloads the add-in, and setting it
    /// to true creates it again from its ProgId and connects it after startup, as Outlook does.
    /// </summary>
    public class COMAddIn
    {
        public string ProgId;
        public object Object;
        private object application;
        private bool connected;

        public COMAddIn(string progId, object application)
        {
            ProgId = progId;
            this.application = application;
        }

        /// <summary>Finds the class whose ProgId attribute (or full name) is this add-in's ProgId.</summary>
        public static Type FindType(string progId)
        {
            foreach (System.Reflection.Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = asm.GetTypes(); }
                catch (System.Reflection.ReflectionTypeLoadException ex) { types = ex.Types; }
                foreach (Type t in types)
                {
                    if (t == null)
                        continue;
                    foreach (System.Runtime.InteropServices.ProgIdAttribute a in t.GetCustomAttributes(typeof(System.Runtime.InteropServices.ProgIdAttribute), false))
                        if (a.Value == progId)
                            return t;
                    if (t.FullName == progId)
                        return t;
                }
            }
            return null;
        }

        /// <summary>Creates and connects the add-in; the host calls this with ext_cm_Startup.</summary>
        public void Start(ext_ConnectMode mode)
        {
            Type t = FindType(ProgId);
            if (t == null)
                throw new Exception("No add-in registered as " + ProgId);
            Object = Activator.CreateInstance(t);
            connected = true;
            Array custom = new object[0];
            ((IDTExtensibility2)Object).OnConnection(application, mode, this, ref custom);
        }

        public bool Connect
        {
            get { return connected; }
            set
            {
                if (value == connected)
                    return;
                if (value)
                {
                    Start(ext_ConnectMode.ext_cm_AfterStartup);
                }
                else
                {
                    Array custom = new object[0];
                    connected = false;
                    ((IDTExtensibility2)Object).OnDisconnection(ext_DisconnectMode.ext_dm_UserClosed, ref custom);
                    Object = null;
                }
            }
        }
    }

    public class COMAddIns : IEnumerable
    {
        private ArrayList addIns = new ArrayList();

        public void Add(COMAddIn addIn) { addIns.Add(addIn); }

        public COMAddIn Item(ref object Index)
        {
            foreach (COMAddIn a in addIns)
                if (a.ProgId == Index.ToString())
                    return a;
            throw new ArgumentException("No such add-in: " + Index);
        }

        public IEnumerator GetEnumerator() { return addIns.GetEnumerator(); }
    }
}
