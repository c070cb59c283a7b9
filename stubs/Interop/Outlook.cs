// Stand-in for the Outlook interop assembly (Outlook is not on these machines). Only the members
// the project calls are here, with the interop's names and shapes. A mail that is sent or saved is
// written to the mailbox folder, one folder a mail: message.txt (To, Subject, Sender, then the body)
// and its attachments as files under attachments/.
using System;
using System.Collections;
using System.IO;
using System.Text;

namespace Microsoft.Office.Interop.Outlook
{
    /// <summary>
    /// Mails, attachments, inspectors and explorers are plain in-memory objects. Their events fire
    /// only when the host form or these classes call the Add, Remove, Open and Raise methods, never
    /// on their own as in Outlook.
    /// </summary>
    public enum OlItemType { olMailItem = 0 }

    public delegate void ItemEvents_10_AttachmentAddEventHandler(Attachment Attachment);
    public delegate void ItemEvents_10_AttachmentReadEventHandler(Attachment Attachment);
    public delegate void ItemEvents_10_BeforeAttachmentSaveEventHandler(Attachment Attachment, ref bool Cancel);
    public delegate void InspectorEvents_10_CloseEventHandler();
    public delegate void ExplorerEvents_10_CloseEventHandler();
    public delegate void InspectorsEvents_NewInspectorEventHandler(Inspector Inspector);

    public interface ItemEvents_10_Event
    {
        event ItemEvents_10_AttachmentAddEventHandler AttachmentAdd;
        event ItemEvents_10_AttachmentReadEventHandler AttachmentRead;
        event ItemEvents_10_BeforeAttachmentSaveEventHandler BeforeAttachmentSave;
    }

    public interface InspectorEvents_10_Event
    {
        event InspectorEvents_10_CloseEventHandler Close;
    }

    public interface ExplorerEvents_10_Event
    {
        event ExplorerEvents_10_CloseEventHandler Close;
    }

    public interface InspectorsEvents_Event
    {
        event InspectorsEvents_NewInspectorEventHandler NewInspector;
    }

    public class Application
    {
        private Explorers explorers = new Explorers();
        private Inspectors inspectors = new Inspectors();
        private Microsoft.Office.Interop.Office.COMAddIns addIns = new Microsoft.Office.Interop.Office.COMAddIns();

        /// <summary>The mailbox folder: BIGMAIL_MAILBOX, else BigMailMailbox in the home folder.</summary>
        public static string MailboxPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("BIGMAIL_MAILBOX");
                if (path == null || path == "")
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "BigMailMailbox");
                return path;
            }
        }

        /// <summary>
        /// Always gives this fixed string, whereas Outlook reports the version that is installed.
        /// </summary>
        public string Version { get { return "11.0.0.0"; } }
        public Explorers Explorers { get { return explorers; } }
        public Inspectors Inspectors { get { return inspectors; } }
        public Microsoft.Office.Interop.Office.COMAddIns COMAddIns { get { return addIns; } }

        /// <summary>
        /// The argument is ignored and each call gives a new NameSpace with no members, whereas
        /// Outlook gives its MAPI namespace with its folders.
        /// </summary>
        public NameSpace GetNamespace(string Type) { return new NameSpace(); }

        public Inspector ActiveInspector()
        {
            // Takes the inspector added last (indexes count from 1), whereas Outlook gives the
            // inspector window that is in front.
            return inspectors.Count > 0 ? inspectors[inspectors.Count] : null;
        }

        public Explorer ActiveExplorer()
        {
            return explorers.Count > 0 ? explorers[1] : null;
        }

        public object CreateItem(OlItemType ItemType)
        {
            // ItemType is ignored, so every call gives a MailItem, whereas Outlook creates an item
            // of the requested type.
            return new MailItem();
        }
    }

    public class NameSpace { }

    public class Explorer : ExplorerEvents_10_Event
    {
        public Microsoft.Office.Interop.Office.CommandBars CommandBars = new Microsoft.Office.Interop.Office.CommandBars();
        public event ExplorerEvents_10_CloseEventHandler Close;

        /// <summary>What the host runs when the user closes its window.</summary>
        public void RaiseClose()
        {
            if (Close != null)
                Close();
        }
    }

    public class Explorers : IEnumerable
    {
        private ArrayList list = new ArrayList();
        public int Count { get { return list.Count; } }
        public Explorer this[object Index] { get { return (Explorer)list[(int)Index - 1]; } }
        public void Add(Explorer explorer) { list.Add(explorer); }
        public void Remove(Explorer explorer) { list.Remove(explorer); }
        public IEnumerator GetEnumerator() { return list.GetEnumerator(); }
    }

    public class Inspector : InspectorEvents_10_Event
    {
        private object item;
        public Inspector(object item) { this.item = item; }
        public object CurrentItem { get { return item; } }
        public event InspectorEvents_10_CloseEventHandler Close;

        public void RaiseClose()
        {
            if (Close != null)
                Close();
        }
    }

    public class Inspectors : InspectorsEvents_Event, IEnumerable
    {
        private ArrayList list = new ArrayList();
        public event InspectorsEvents_NewInspectorEventHandler NewInspector;
        public int Count { get { return list.Count; } }
        public Inspector this[object Index] { get { return (Inspector)list[(int)Index - 1]; } }

        /// <summary>Opens an inspector on the item and tells the add-ins, as Outlook does.</summary>
        public Inspector Add(object item)
        {
            Inspector inspector = new Inspector(item);
            list.Add(inspector);
            if (NewInspector != null)
                NewInspector(inspector);
            return inspector;
        }

        /// <summary>Closes the inspector: its Close event runs while it is still counted.</summary>
        public void Remove(Inspector inspector)
        {
            inspector.RaiseClose();
            list.Remove(inspector);
        }

        public IEnumerator GetEnumerator() { return list.GetEnumerator(); }
    }

    public class Attachment
    {
        internal MailItem parent;
        internal byte[] data;
        private string fileName;

        internal Attachment(MailItem parent, string fileName, byte[] data)
        {
            this.parent = parent;
            this.fileName = fileName;
            this.data = data;
        }

        public string FileName { get { return fileName; } }
        public string DisplayName { get { return fileName; } }
        public int Size { get { return data.Length; } }

        public void SaveAsFile(string Path)
        {
            File.WriteAllBytes(Path, data);
        }

        public void Delete()
        {
            parent.Attachments.list.Remove(this);
        }

        /// <summary>What the host runs when the user opens the attachment.</summary>
        public void Open()
        {
            parent.RaiseAttachmentRead(this);
        }
    }

    public class Attachments : IEnumerable
    {
        internal ArrayList list = new ArrayList();
        private MailItem parent;

        internal Attachments(MailItem parent) { this.parent = parent; }

        public int Count { get { return list.Count; } }
        [System.Runtime.CompilerServices.IndexerName("Index")]
        public Attachment this[object Index] { get { return Item(Index); } }
        public Attachment Item(object Index) { return (Attachment)list[(int)Index - 1]; }

        /// <summary>Attaches a copy of the file and raises the mail's AttachmentAdd.</summary>
        public Attachment Add(object Source, object Type, object Position, object DisplayName)
        {
            // Source is taken only as a file path, and Type and Position are ignored; Outlook also
            // accepts an Outlook item as Source and uses Type for how it is attached.
            string path = Source.ToString();
            string name = DisplayName is string && (string)DisplayName != "" ? (string)DisplayName : System.IO.Path.GetFileName(path);
            Attachment att = new Attachment(parent, name, File.ReadAllBytes(path));
            list.Add(att);
            parent.RaiseAttachmentAdd(att);
            return att;
        }

        public void Remove(int Index) { list.RemoveAt(Index - 1); }

        public IEnumerator GetEnumerator() { return ((ArrayList)list.Clone()).GetEnumerator(); }
    }

    public class MailItem : ItemEvents_10_Event
    {
        public string To = "";
        public string Subject = "";
        public string Body = "";
        public string SenderEmailAddress = "";
        /// <summary>The mailbox folder this mail was read from or saved to; null while unsaved.</summary>
        public string Folder;
        private Attachments attachments;

        public event ItemEvents_10_AttachmentAddEventHandler AttachmentAdd;
        public event ItemEvents_10_AttachmentReadEventHandler AttachmentRead;
        public event ItemEvents_10_BeforeAttachmentSaveEventHandler BeforeAttachmentSave;

        public MailItem() { attachments = new Attachments(this); }

        public Attachments Attachments { get { return attachments; } }

        internal void RaiseAttachmentAdd(Attachment att)
        {
            if (AttachmentAdd != null)
                AttachmentAdd(att);
        }

        internal void RaiseAttachmentRead(Attachment att)
        {
            if (AttachmentRead != null)
                AttachmentRead(att);
        }

        /// <summary>Writes the mail to its folder in the mailbox, a new one when it has none.</summary>
        public void Save()
        {
            // Saving here raises no BeforeAttachmentSave, and the stub never raises that event,
            // unlike Outlook, which raises it as attachments are saved to the store.
            if (Folder == null)
                Folder = Path.Combine(Application.MailboxPath, DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + "-" + Guid.NewGuid().ToString("N").Substring(0, 6));
            string dir = Path.Combine(Folder, "attachments");
            if (Directory.Exists(dir))
                Directory.Delete(dir, true);
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(Folder, "message.txt"),
                "To: " + To + "\nSubject: " + Subject + "\nSender: " + SenderEmailAddress + "\n\n" + Body, Encoding.UTF8);
            foreach (Attachment att in attachments)
                File.WriteAllBytes(Path.Combine(dir, att.FileName), att.data);
        }

        /// <summary>Sending writes the mail to the mailbox as a new mail.</summary>
        public void Send()
        {
            Folder = null;
            Save();
        }

        /// <summary>Reads a mail that Save wrote.</summary>
        public static MailItem Load(string folder)
        {
            MailItem mail = new MailItem();
            mail.Folder = folder;
            string text = File.ReadAllText(Path.Combine(folder, "message.txt"), Encoding.UTF8);
            int split = text.IndexOf("\n\n");
            foreach (string line in text.Substring(0, split).Split('\n'))
            {
                int colon = line.IndexOf(": ");
                string value = colon < 0 ? "" : line.Substring(colon + 2);
                if (line.StartsWith("To:")) mail.To = value;
                else if (line.StartsWith("Subject:")) mail.Subject = value;
                else if (line.StartsWith("Sender:")) mail.SenderEmailAddress = value;
            }
            mail.Body = text.Substring(split + 2);
            string dir = Path.Combine(folder, "attachments");
            if (Directory.Exists(dir))
                foreach (string file in Directory.GetFiles(dir))
                    mail.attachments.list.Add(new Attachment(mail, Path.GetFileName(file), File.ReadAllBytes(file)));
            return mail;
        }
    }
}
