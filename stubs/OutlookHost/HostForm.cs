// Stand-in for Outlook itself (Outlook is not on these machines). One window plays the explorer
// (the "Standard" command bar) and one mail inspector; it loads the add-in by its ProgId and
// raises the events Outlook raises at startup, when mails open and close, and at shutdown.
// Options: --new, --open FOLDER (a mailbox folder), --attach PATH (after --new or --open).
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Extensibility;
using Office = Microsoft.Office.Interop.Office;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace OutlookHost
{
    public class HostForm : Form
    {
        public Outlook.Application App;
        public Outlook.Explorer Explorer;
        public Office.COMAddIn AddIn;
        /// <summary>The mail in the open inspector; null when none is open.</summary>
        public Outlook.MailItem Mail;
        public Outlook.Inspector Inspector;

        private Office.CommandBarControls standard;
        private EventHandler barChanged;
        private ToolStrip bar = new ToolStrip();
        private ToolStripStatusLabel status = new ToolStripStatusLabel();
        private TableLayoutPanel mailPanel = new TableLayoutPanel();
        private TextBox txtTo = new TextBox();
        private TextBox txtSubject = new TextBox();
        private TextBox txtBody = new TextBox();
        private ListBox lstAttachments = new ListBox();
        private string[] args;

        [STAThread]
        public static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.Run(new HostForm(args));
        }

        public HostForm(string[] args)
        {
            Text = "Outlook";
            Width = 800;
            Height = 600;
            BuildWindow();

            App = new Outlook.Application();
            Explorer = new Outlook.Explorer();
            App.Explorers.Add(Explorer);
            standard = App.ActiveExplorer().CommandBars["Standard"].Controls;
            // The add-in sets the caption after adding the button, so the bar is redrawn later.
            barChanged = delegate
            {
                if (IsHandleCreated)
                    BeginInvoke(new MethodInvoker(ShowBar));
                else
                    ShowBar();
            };
            standard.Changed += barChanged;
            Load += delegate { ShowBar(); };
            Activated += delegate { ShowMail(); };
            ShowMail();

            // Nothing here uses the add-in's types, so its assembly is loaded for FindType to see.
            string dll = Path.Combine(Path.GetDirectoryName(typeof(HostForm).Assembly.Location), "BigMail.dll");
            if (File.Exists(dll))
                Assembly.LoadFrom(dll);
            // The add-in is found by this ProgId through reflection over the loaded assemblies, so
            // BigMail.dll has to be loaded above; Outlook instead creates the COM class registered
            // under the ProgId.
            AddIn = new Office.COMAddIn("BigMail.Connect", App);
            App.COMAddIns.Add(AddIn);
            AddIn.Start(ext_ConnectMode.ext_cm_Startup);
            Array custom = new object[0];
            ((IDTExtensibility2)AddIn.Object).OnStartupComplete(ref custom);
            this.args = args;
        }

        private void BuildWindow()
        {
            bar.Items.Add(new ToolStripButton("New mail", null, delegate { NewMail(); }));
            bar.Items.Add(new ToolStripButton("Open mail...", null, delegate { ChooseMail(); }));
            bar.Items.Add(new ToolStripSeparator());

            mailPanel.Dock = DockStyle.Fill;
            mailPanel.ColumnCount = 2;
            mailPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            mailPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            txtBody.Multiline = true;
            txtBody.ScrollBars = ScrollBars.Vertical;
            txtTo.TextChanged += delegate { if (Mail != null) Mail.To = txtTo.Text; };
            txtSubject.TextChanged += delegate { if (Mail != null) Mail.Subject = txtSubject.Text; };
            txtBody.TextChanged += delegate { if (Mail != null) Mail.Body = txtBody.Text; };

            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.AutoSize = true;
            AddButton(buttons, "Add attachment...", delegate { ChooseAttachment(); });
            AddButton(buttons, "Open attachment", delegate { OpenAttachment(); });
            AddButton(buttons, "Refresh", delegate { ShowMail(); });
            AddButton(buttons, "Save", delegate { Mail.Save(); status.Text = "Saved: " + Mail.Folder; });
            AddButton(buttons, "Send", delegate { Send(); });

            AddRow("To:", txtTo, new RowStyle(SizeType.AutoSize));
            AddRow("Subject:", txtSubject, new RowStyle(SizeType.AutoSize));
            AddRow("Body:", txtBody, new RowStyle(SizeType.Percent, 60));
            AddRow("Attachments:", lstAttachments, new RowStyle(SizeType.Percent, 40));
            AddRow("", buttons, new RowStyle(SizeType.AutoSize));

            StatusStrip statusBar = new StatusStrip();
            statusBar.Items.Add(status);
            // The filled panel is added first so that it takes what the bars leave.
            Controls.Add(mailPanel);
            Controls.Add(bar);
            Controls.Add(statusBar);
        }

        private void AddRow(string caption, Control control, RowStyle style)
        {
            int row = mailPanel.RowStyles.Count;
            mailPanel.RowStyles.Add(style);
            mailPanel.RowCount = row + 1;
            Label label = new Label();
            label.Text = caption;
            label.AutoSize = true;
            control.Dock = DockStyle.Fill;
            mailPanel.Controls.Add(label, 0, row);
            mailPanel.Controls.Add(control, 1, row);
        }

        private static void AddButton(FlowLayoutPanel panel, string text, EventHandler click)
        {
            Button button = new Button();
            button.Text = text;
            button.AutoSize = true;
            button.Click += click;
            panel.Controls.Add(button);
        }

        /// <summary>One bar button per visible button of the "Standard" command bar.</summary>
        private void ShowBar()
        {
            while (bar.Items.Count > 3)
                bar.Items.RemoveAt(3);
            foreach (Office.CommandBarButton btn in standard)
            {
                Office.CommandBarButton b = btn;
                if (b.Visible)
                    bar.Items.Add(new ToolStripButton(b.Caption, null, delegate { b.Execute(); }));
            }
        }

        /// <summary>Shows the open mail again, for changes made by the add-in's windows.</summary>
        public void ShowMail()
        {
            mailPanel.Enabled = Mail != null;
            SetText(txtTo, Mail == null ? "" : Mail.To);
            SetText(txtSubject, Mail == null ? "" : Mail.Subject);
            SetText(txtBody, Mail == null ? "" : Mail.Body);
            lstAttachments.Items.Clear();
            if (Mail != null)
                foreach (Outlook.Attachment att in Mail.Attachments)
                    lstAttachments.Items.Add(att.FileName + "  (" + att.Size + " bytes)");
        }

        private static void SetText(TextBox box, string text)
        {
            if (box.Text != text)
                box.Text = text;
        }

        public void NewMail()
        {
            // Opening a mail first closes the open one, so only one inspector exists here, while
            // Outlook keeps each mail's inspector open beside the others.
            CloseMail();
            ShowInspector((Outlook.MailItem)App.CreateItem(Outlook.OlItemType.olMailItem));
        }

        /// <summary>Opens a mail of the mailbox: a folder name under MailboxPath, or a full path.</summary>
        public void OpenMail(string folder)
        {
            CloseMail();
            ShowInspector(Outlook.MailItem.Load(Path.Combine(Outlook.Application.MailboxPath, folder)));
        }

        private void ShowInspector(Outlook.MailItem mail)
        {
            Mail = mail;
            Inspector = App.Inspectors.Add(mail);
            ShowMail();
        }

        /// <summary>Closes the open inspector, which raises its Close.</summary>
        public void CloseMail()
        {
            if (Inspector != null)
                App.Inspectors.Remove(Inspector);
            Inspector = null;
            Mail = null;
            ShowMail();
        }

        /// <summary>What "Add attachment..." does with the chosen file.</summary>
        public void AddAttachment(string path)
        {
            if (Mail == null)
                throw new InvalidOperationException("No mail is open.");
            Mail.Attachments.Add(path, Type.Missing, Type.Missing, Type.Missing);
            ShowMail();
        }

        public void Send()
        {
            Mail.Send();
            string folder = Mail.Folder;
            CloseMail();
            status.Text = "Sent: " + folder;
        }

        private void ChooseAttachment()
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
                if (dlg.ShowDialog(this) == DialogResult.OK)
                    AddAttachment(dlg.FileName);
        }

        private void OpenAttachment()
        {
            if (lstAttachments.SelectedIndex >= 0)
                Mail.Attachments[lstAttachments.SelectedIndex + 1].Open();
        }

        /// <summary>Lists the mailbox folders with their subjects and opens the chosen one.</summary>
        private void ChooseMail()
        {
            ArrayList folders = new ArrayList();
            string mailbox = Outlook.Application.MailboxPath;
            if (Directory.Exists(mailbox))
                folders.AddRange(Directory.GetDirectories(mailbox));
            folders.Sort();
            using (Form dlg = new Form())
            {
                ListBox list = new ListBox();
                list.Dock = DockStyle.Fill;
                foreach (string dir in folders)
                    list.Items.Add(Path.GetFileName(dir) + "   " + SubjectOf(dir));
                if (list.Items.Count > 0)
                    list.SelectedIndex = list.Items.Count - 1;
                list.DoubleClick += delegate { dlg.DialogResult = DialogResult.OK; };
                Button ok = new Button();
                ok.Text = "Open";
                ok.Dock = DockStyle.Bottom;
                ok.DialogResult = DialogResult.OK;
                dlg.Text = "Open mail";
                dlg.Width = 500;
                dlg.StartPosition = FormStartPosition.CenterParent;
                dlg.AcceptButton = ok;
                dlg.Controls.Add(list);
                dlg.Controls.Add(ok);
                if (dlg.ShowDialog(this) == DialogResult.OK && list.SelectedIndex >= 0)
                    OpenMail((string)folders[list.SelectedIndex]);
            }
        }

        private static string SubjectOf(string folder)
        {
            string file = Path.Combine(folder, "message.txt");
            if (File.Exists(file))
                foreach (string line in File.ReadLines(file))
                {
                    if (line == "")
                        break;
                    if (line.StartsWith("Subject: "))
                        return line.Substring(9);
                }
            return "";
        }

        /// <summary>
        /// Windows the add-in opened at startup stay above the main window, as in Outlook; then the
        /// command-line options run, once the window is up.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            foreach (Form form in Application.OpenForms)
                if (form != this)
                    form.BringToFront();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--new")
                    NewMail();
                else if (args[i] == "--open" && i + 1 < args.Length)
                    OpenMail(args[++i]);
                else if (args[i] == "--attach" && i + 1 < args.Length)
                    AddAttachment(args[++i]);
            }
        }

        /// <summary>Outlook's shutdown: inspectors close, then the explorer, then the add-in is told.</summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            standard.Changed -= barChanged;
            ArrayList open = new ArrayList();
            foreach (Outlook.Inspector inspector in App.Inspectors)
                open.Add(inspector);
            foreach (Outlook.Inspector inspector in open)
                App.Inspectors.Remove(inspector);
            Inspector = null;
            Mail = null;
            Explorer.RaiseClose();
            App.Explorers.Remove(Explorer);
            if (AddIn.Connect)
            {
                Array custom = new object[0];
                IDTExtensibility2 addIn = (IDTExtensibility2)AddIn.Object;
                addIn.OnBeginShutdown(ref custom);
                addIn.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
            }
            base.OnFormClosed(e);
        }
    }
}
