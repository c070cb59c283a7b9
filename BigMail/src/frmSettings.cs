/*
 * Lets the user view and edit the program's settings, which live in a shared Globals object,
 * across tabs for servers, Outlook add-in use, transfer behaviour, updates and program details. On
 * load, Settings_Load copies the gVar values into the controls, and loadServerDetails fills the
 * server fields from the stored record whose name equals the combo text. Almost every control
 * change handler turns on Apply. SaveSettings does the reverse: it writes the controls back into
 * gVar, rebuilds the chosen server's record in gVar.ServerArray, registers or unregisters the
 * explorer context menu, and then turns Apply off. OK, Apply, Delete and Test all run
 * SaveSettings, which throws on bad input and leaves the caller to show the message.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using System.Runtime.InteropServices;
using System.Diagnostics;

using BigMailCmn;
using CyberMint.Crypto;
using ContextMenuHandler;
using ContextMenuHandler.Shell;

namespace BigMail
{
	/// <summary>
	/// A modeless settings dialog. The Update, Register and Manage buttons each open a further
	/// dialog that is handed the same gVar, so all of them edit one shared settings object.
	/// </summary>
	public class frmSettings : System.Windows.Forms.Form
	{
        private System.Windows.Forms.CheckBox chkUpdate;
        private System.Windows.Forms.Button btnUpdate;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnRegister;
        private System.Windows.Forms.Button btnManage;
        private System.Windows.Forms.Button btnApply;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.CheckBox chkAnonymous;
        private System.Windows.Forms.RadioButton radUpload;
        private System.Windows.Forms.RadioButton radDownload;
        /// <summary>
        /// When checked, the "A" controls hold a separate download set, stored in record slots 7 to
        /// 10. When unchecked, SaveSettings copies the main values into those slots.
        /// </summary>
        private System.Windows.Forms.CheckBox chkDiffUD;
        private System.Windows.Forms.Label lblUser;
        private System.Windows.Forms.TextBox txtUser;
        private System.Windows.Forms.TextBox txtDir;
        private System.Windows.Forms.Label lblDir;
        private System.Windows.Forms.Label lblPass;
        private System.Windows.Forms.TextBox txtPass;
        /// <summary>
        /// Each "A" control sits at the same position as its main counterpart, so the upload and
        /// download radios pick which set is visible by swapping their Visible flags.
        /// </summary>
        private System.Windows.Forms.TextBox txtADir;
        private System.Windows.Forms.CheckBox chkAPassive;
        private System.Windows.Forms.TextBox txtAUser;
        private System.Windows.Forms.CheckBox chkPassive;
        private System.Windows.Forms.TextBox txtAPass;
        private System.Windows.Forms.Button btnDelete;
        /// <summary>
        /// The combo text is the key for every server record. Picking an item reloads the fields,
        /// but typing a name only enables Apply.
        /// </summary>
        private System.Windows.Forms.ComboBox cmbServer;
        private System.Windows.Forms.TextBox txtPort;
        private System.Windows.Forms.Label lblPort;
        private System.Windows.Forms.TabPage tabBehaviour;
        private System.Windows.Forms.TabPage tabOnline;
        private System.Windows.Forms.Button btnDefaultBehav;
        private System.Windows.Forms.GroupBox grpUpdate;
        private System.Windows.Forms.TabPage tabAbout;
		private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label lblRegistered;
        private System.Windows.Forms.Label lblVersion;
        private System.Windows.Forms.Label lblBigmail;
        private System.Windows.Forms.Label lblCopy;
        private System.Windows.Forms.LinkLabel lnkBigmail;
        private System.Windows.Forms.GroupBox grpFtp;
        private System.Windows.Forms.TabPage tabServers;
        private System.Windows.Forms.GroupBox grpServer;
        private System.Windows.Forms.RadioButton radHttp;
        private System.Windows.Forms.RadioButton radFtp;
        private System.Windows.Forms.Label lblType;
        private System.Windows.Forms.Button btnDefaultsServer;
        private System.Windows.Forms.CheckBox chkResume;
        private System.Windows.Forms.Button btnTest;
        private System.Windows.Forms.GroupBox grpGeneral;
        private System.Windows.Forms.CheckBox chkShell;
        private System.Windows.Forms.CheckBox chkCompress;
        private System.Windows.Forms.TabPage tabOutlook;
        private System.Windows.Forms.CheckBox checkBox1;
        private System.Windows.Forms.RadioButton radThreshold;
        /// <summary>
        /// The designer gives this a range of 0 to 65000. It is enabled only while radThreshold is
        /// checked.
        /// </summary>
        private System.Windows.Forms.NumericUpDown numThreshold;
        private System.Windows.Forms.GroupBox grpGen;
        private System.Windows.Forms.RadioButton radNone;
        private System.Windows.Forms.RadioButton radAll;
        private System.Windows.Forms.CheckBox chkUrlBigMail;
        private System.Windows.Forms.CheckBox chkUrlRetrieve;
        private System.Windows.Forms.GroupBox grpInfo;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.CheckBox chkSplash;
        private System.Windows.Forms.Button btnDefaultOL;

        /// <summary>
        /// The shared settings object. Settings_Load and loadServerDetails read from it,
        /// SaveSettings writes to it, and the other dialogs opened from this form receive the same
        /// reference.
        /// </summary>
        Globals gVar;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

		/// <summary>
		/// gVar is first read in Settings_Load, which runs when the form is shown, so storing it
		/// after InitializeComponent is early enough.
		/// </summary>
		public frmSettings(Globals GV)
		{
			//
			// Required for Windows Form Designer support
			//
			this.InitializeComponent();

            gVar = GV;
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The components field is declared as null and InitializeComponent never assigns it,
			// so in practice this inner check skips.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmSettings));
            this.btnManage = new System.Windows.Forms.Button();
            this.btnRegister = new System.Windows.Forms.Button();
            this.btnUpdate = new System.Windows.Forms.Button();
            this.chkUpdate = new System.Windows.Forms.CheckBox();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnDefaultBehav = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnApply = new System.Windows.Forms.Button();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabServers = new System.Windows.Forms.TabPage();
            this.grpServer = new System.Windows.Forms.GroupBox();
            this.lblType = new System.Windows.Forms.Label();
            this.radFtp = new System.Windows.Forms.RadioButton();
            this.radHttp = new System.Windows.Forms.RadioButton();
            this.btnDelete = new System.Windows.Forms.Button();
            this.cmbServer = new System.Windows.Forms.ComboBox();
            this.btnTest = new System.Windows.Forms.Button();
            this.btnDefaultsServer = new System.Windows.Forms.Button();
            this.grpFtp = new System.Windows.Forms.GroupBox();
            this.chkAnonymous = new System.Windows.Forms.CheckBox();
            this.radUpload = new System.Windows.Forms.RadioButton();
            this.radDownload = new System.Windows.Forms.RadioButton();
            this.chkDiffUD = new System.Windows.Forms.CheckBox();
            this.lblUser = new System.Windows.Forms.Label();
            this.txtUser = new System.Windows.Forms.TextBox();
            this.txtDir = new System.Windows.Forms.TextBox();
            this.lblDir = new System.Windows.Forms.Label();
            this.lblPass = new System.Windows.Forms.Label();
            this.txtPass = new System.Windows.Forms.TextBox();
            this.txtADir = new System.Windows.Forms.TextBox();
            this.chkAPassive = new System.Windows.Forms.CheckBox();
            this.txtAUser = new System.Windows.Forms.TextBox();
            this.chkPassive = new System.Windows.Forms.CheckBox();
            this.txtAPass = new System.Windows.Forms.TextBox();
            this.txtPort = new System.Windows.Forms.TextBox();
            this.lblPort = new System.Windows.Forms.Label();
            this.tabOutlook = new System.Windows.Forms.TabPage();
            this.btnDefaultOL = new System.Windows.Forms.Button();
            this.grpGen = new System.Windows.Forms.GroupBox();
            this.numThreshold = new System.Windows.Forms.NumericUpDown();
            this.radThreshold = new System.Windows.Forms.RadioButton();
            this.radNone = new System.Windows.Forms.RadioButton();
            this.radAll = new System.Windows.Forms.RadioButton();
            this.grpInfo = new System.Windows.Forms.GroupBox();
            this.chkUrlRetrieve = new System.Windows.Forms.CheckBox();
            this.chkUrlBigMail = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.chkSplash = new System.Windows.Forms.CheckBox();
            this.tabBehaviour = new System.Windows.Forms.TabPage();
            this.grpGeneral = new System.Windows.Forms.GroupBox();
            this.chkCompress = new System.Windows.Forms.CheckBox();
            this.chkShell = new System.Windows.Forms.CheckBox();
            this.chkResume = new System.Windows.Forms.CheckBox();
            this.tabOnline = new System.Windows.Forms.TabPage();
            this.grpUpdate = new System.Windows.Forms.GroupBox();
            this.tabAbout = new System.Windows.Forms.TabPage();
            this.lblCopy = new System.Windows.Forms.Label();
            this.lblBigmail = new System.Windows.Forms.Label();
            this.lblVersion = new System.Windows.Forms.Label();
            this.lblRegistered = new System.Windows.Forms.Label();
            this.lnkBigmail = new System.Windows.Forms.LinkLabel();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.tabControl1.SuspendLayout();
            this.tabServers.SuspendLayout();
            this.grpServer.SuspendLayout();
            this.grpFtp.SuspendLayout();
            this.tabOutlook.SuspendLayout();
            this.grpGen.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numThreshold)).BeginInit();
            this.grpInfo.SuspendLayout();
            this.tabBehaviour.SuspendLayout();
            this.grpGeneral.SuspendLayout();
            this.tabOnline.SuspendLayout();
            this.grpUpdate.SuspendLayout();
            this.tabAbout.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnManage
            // 
            this.btnManage.Image = ((System.Drawing.Image)(resources.GetObject("btnManage.Image")));
            this.btnManage.Location = new System.Drawing.Point(16, 128);
            this.btnManage.Name = "btnManage";
            this.btnManage.Size = new System.Drawing.Size(176, 32);
            this.btnManage.TabIndex = 30;
            this.btnManage.Click += new System.EventHandler(this.btnManage_Click);
            // 
            // btnRegister
            // 
            this.btnRegister.Image = ((System.Drawing.Image)(resources.GetObject("btnRegister.Image")));
            this.btnRegister.Location = new System.Drawing.Point(248, 128);
            this.btnRegister.Name = "btnRegister";
            this.btnRegister.Size = new System.Drawing.Size(80, 32);
            this.btnRegister.TabIndex = 31;
            this.btnRegister.Click += new System.EventHandler(this.btnRegister_Click);
            // 
            // btnUpdate
            // 
            this.btnUpdate.Image = ((System.Drawing.Image)(resources.GetObject("btnUpdate.Image")));
            this.btnUpdate.Location = new System.Drawing.Point(240, 24);
            this.btnUpdate.Name = "btnUpdate";
            this.btnUpdate.Size = new System.Drawing.Size(80, 32);
            this.btnUpdate.TabIndex = 29;
            this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
            // 
            // chkUpdate
            // 
            this.chkUpdate.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.chkUpdate.Location = new System.Drawing.Point(24, 32);
            this.chkUpdate.Name = "chkUpdate";
            this.chkUpdate.Size = new System.Drawing.Size(160, 24);
            this.chkUpdate.TabIndex = 28;
            this.chkUpdate.Text = "Enable automatic updates";
            this.chkUpdate.CheckedChanged += new System.EventHandler(this.chkUpdate_CheckedChanged);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Image = ((System.Drawing.Image)(resources.GetObject("btnCancel.Image")));
            this.btnCancel.Location = new System.Drawing.Point(240, 408);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(72, 32);
            this.btnCancel.TabIndex = 36;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnDefaultBehav
            // 
            this.btnDefaultBehav.Image = ((System.Drawing.Image)(resources.GetObject("btnDefaultBehav.Image")));
            this.btnDefaultBehav.Location = new System.Drawing.Point(296, 328);
            this.btnDefaultBehav.Name = "btnDefaultBehav";
            this.btnDefaultBehav.Size = new System.Drawing.Size(72, 32);
            this.btnDefaultBehav.TabIndex = 27;
            this.btnDefaultBehav.Click += new System.EventHandler(this.btnDefaultBehav_Click);
            // 
            // btnOK
            // 
            this.btnOK.BackColor = System.Drawing.SystemColors.Control;
            this.btnOK.Image = ((System.Drawing.Image)(resources.GetObject("btnOK.Image")));
            this.btnOK.Location = new System.Drawing.Point(160, 408);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(72, 32);
            this.btnOK.TabIndex = 35;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnApply
            // 
            this.btnApply.Image = ((System.Drawing.Image)(resources.GetObject("btnApply.Image")));
            this.btnApply.Location = new System.Drawing.Point(320, 408);
            this.btnApply.Name = "btnApply";
            this.btnApply.Size = new System.Drawing.Size(72, 32);
            this.btnApply.TabIndex = 37;
            this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabServers);
            this.tabControl1.Controls.Add(this.tabOutlook);
            this.tabControl1.Controls.Add(this.tabBehaviour);
            this.tabControl1.Controls.Add(this.tabOnline);
            this.tabControl1.Controls.Add(this.tabAbout);
            this.tabControl1.Location = new System.Drawing.Point(8, 8);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(384, 392);
            this.tabControl1.TabIndex = 36;
            // 
            // tabServers
            // 
            this.tabServers.BackColor = System.Drawing.SystemColors.Control;
            this.tabServers.Controls.Add(this.grpServer);
            this.tabServers.Controls.Add(this.btnDefaultsServer);
            this.tabServers.Controls.Add(this.grpFtp);
            this.tabServers.Location = new System.Drawing.Point(4, 22);
            this.tabServers.Name = "tabServers";
            this.tabServers.Size = new System.Drawing.Size(376, 366);
            this.tabServers.TabIndex = 0;
            this.tabServers.Text = "Servers";
            // 
            // grpServer
            // 
            this.grpServer.Controls.Add(this.lblType);
            this.grpServer.Controls.Add(this.radFtp);
            this.grpServer.Controls.Add(this.radHttp);
            this.grpServer.Controls.Add(this.btnDelete);
            this.grpServer.Controls.Add(this.cmbServer);
            this.grpServer.Controls.Add(this.btnTest);
            this.grpServer.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.grpServer.Location = new System.Drawing.Point(8, 16);
            this.grpServer.Name = "grpServer";
            this.grpServer.Size = new System.Drawing.Size(360, 96);
            this.grpServer.TabIndex = 32;
            this.grpServer.TabStop = false;
            this.grpServer.Text = "Servers";
            // 
            // lblType
            // 
            this.lblType.Location = new System.Drawing.Point(16, 64);
            this.lblType.Name = "lblType";
            this.lblType.Size = new System.Drawing.Size(100, 16);
            this.lblType.TabIndex = 8;
            this.lblType.Text = "Type of server:";
            // 
            // radFtp
            // 
            this.radFtp.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.radFtp.Location = new System.Drawing.Point(200, 64);
            this.radFtp.Name = "radFtp";
            this.radFtp.Size = new System.Drawing.Size(48, 24);
            this.radFtp.TabIndex = 7;
            this.radFtp.Text = "Ftp";
            this.radFtp.CheckedChanged += new System.EventHandler(this.radFtp_CheckedChanged);
            // 
            // radHttp
            // 
            this.radHttp.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.radHttp.Location = new System.Drawing.Point(128, 64);
            this.radHttp.Name = "radHttp";
            this.radHttp.Size = new System.Drawing.Size(56, 24);
            this.radHttp.TabIndex = 6;
            this.radHttp.Text = "Http";
            this.radHttp.CheckedChanged += new System.EventHandler(this.radHttp_CheckedChanged);
            // 
            // btnDelete
            // 
            this.btnDelete.Image = ((System.Drawing.Image)(resources.GetObject("btnDelete.Image")));
            this.btnDelete.Location = new System.Drawing.Point(272, 16);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(72, 32);
            this.btnDelete.TabIndex = 5;
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // cmbServer
            // 
            this.cmbServer.Location = new System.Drawing.Point(16, 24);
            this.cmbServer.Name = "cmbServer";
            this.cmbServer.Size = new System.Drawing.Size(240, 21);
            this.cmbServer.TabIndex = 2;
            this.cmbServer.TextChanged += new System.EventHandler(this.cmbServer_TextChanged);
            this.cmbServer.SelectedIndexChanged += new System.EventHandler(this.cmbServer_SelectedIndexChanged);
            // 
            // btnTest
            // 
            this.btnTest.Location = new System.Drawing.Point(272, 64);
            this.btnTest.Name = "btnTest";
            this.btnTest.Size = new System.Drawing.Size(72, 23);
            this.btnTest.TabIndex = 38;
            this.btnTest.Text = "Test";
            this.btnTest.Click += new System.EventHandler(this.btnTest_Click);
            // 
            // btnDefaultsServer
            // 
            this.btnDefaultsServer.Image = ((System.Drawing.Image)(resources.GetObject("btnDefaultsServer.Image")));
            this.btnDefaultsServer.Location = new System.Drawing.Point(296, 328);
            this.btnDefaultsServer.Name = "btnDefaultsServer";
            this.btnDefaultsServer.Size = new System.Drawing.Size(72, 32);
            this.btnDefaultsServer.TabIndex = 16;
            this.btnDefaultsServer.Click += new System.EventHandler(this.btnDefaultsServer_Click);
            // 
            // grpFtp
            // 
            this.grpFtp.Controls.Add(this.chkAnonymous);
            this.grpFtp.Controls.Add(this.radUpload);
            this.grpFtp.Controls.Add(this.radDownload);
            this.grpFtp.Controls.Add(this.chkDiffUD);
            this.grpFtp.Controls.Add(this.lblUser);
            this.grpFtp.Controls.Add(this.txtUser);
            this.grpFtp.Controls.Add(this.txtDir);
            this.grpFtp.Controls.Add(this.lblDir);
            this.grpFtp.Controls.Add(this.lblPass);
            this.grpFtp.Controls.Add(this.txtPass);
            this.grpFtp.Controls.Add(this.txtADir);
            this.grpFtp.Controls.Add(this.chkAPassive);
            this.grpFtp.Controls.Add(this.txtAUser);
            this.grpFtp.Controls.Add(this.chkPassive);
            this.grpFtp.Controls.Add(this.txtAPass);
            this.grpFtp.Controls.Add(this.txtPort);
            this.grpFtp.Controls.Add(this.lblPort);
            this.grpFtp.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.grpFtp.Location = new System.Drawing.Point(8, 128);
            this.grpFtp.Name = "grpFtp";
            this.grpFtp.Size = new System.Drawing.Size(360, 192);
            this.grpFtp.TabIndex = 31;
            this.grpFtp.TabStop = false;
            this.grpFtp.Text = "groupBox1";
            // 
            // chkAnonymous
            // 
            this.chkAnonymous.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.chkAnonymous.Location = new System.Drawing.Point(208, 160);
            this.chkAnonymous.Name = "chkAnonymous";
            this.chkAnonymous.Size = new System.Drawing.Size(144, 16);
            this.chkAnonymous.TabIndex = 15;
            this.chkAnonymous.Text = "Anonymous downloading";
            this.chkAnonymous.Visible = false;
            this.chkAnonymous.CheckedChanged += new System.EventHandler(this.chkAnonymous_CheckedChanged);
            // 
            // radUpload
            // 
            this.radUpload.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.radUpload.Location = new System.Drawing.Point(232, 56);
            this.radUpload.Name = "radUpload";
            this.radUpload.TabIndex = 12;
            this.radUpload.Text = "Upload settings";
            this.radUpload.Visible = false;
            this.radUpload.CheckedChanged += new System.EventHandler(this.radUpload_CheckedChanged);
            // 
            // radDownload
            // 
            this.radDownload.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.radDownload.Location = new System.Drawing.Point(232, 80);
            this.radDownload.Name = "radDownload";
            this.radDownload.Size = new System.Drawing.Size(120, 24);
            this.radDownload.TabIndex = 13;
            this.radDownload.Text = "Download settings";
            this.radDownload.Visible = false;
            this.radDownload.CheckedChanged += new System.EventHandler(this.radDownload_CheckedChanged);
            // 
            // chkDiffUD
            // 
            this.chkDiffUD.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.chkDiffUD.Location = new System.Drawing.Point(8, 0);
            this.chkDiffUD.Name = "chkDiffUD";
            this.chkDiffUD.Size = new System.Drawing.Size(200, 16);
            this.chkDiffUD.TabIndex = 15;
            this.chkDiffUD.Text = "Different upload/download settings";
            this.chkDiffUD.CheckedChanged += new System.EventHandler(this.chkDiffUD_CheckedChanged);
            // 
            // lblUser
            // 
            this.lblUser.Location = new System.Drawing.Point(8, 88);
            this.lblUser.Name = "lblUser";
            this.lblUser.Size = new System.Drawing.Size(64, 23);
            this.lblUser.TabIndex = 8;
            this.lblUser.Text = "User name:";
            // 
            // txtUser
            // 
            this.txtUser.Location = new System.Drawing.Point(96, 88);
            this.txtUser.Name = "txtUser";
            this.txtUser.Size = new System.Drawing.Size(104, 20);
            this.txtUser.TabIndex = 9;
            this.txtUser.Text = "";
            this.txtUser.TextChanged += new System.EventHandler(this.txtUser_TextChanged);
            // 
            // txtDir
            // 
            this.txtDir.Location = new System.Drawing.Point(96, 56);
            this.txtDir.Name = "txtDir";
            this.txtDir.Size = new System.Drawing.Size(104, 20);
            this.txtDir.TabIndex = 7;
            this.txtDir.Text = "";
            this.txtDir.TextChanged += new System.EventHandler(this.txtDir_TextChanged);
            // 
            // lblDir
            // 
            this.lblDir.Location = new System.Drawing.Point(8, 56);
            this.lblDir.Name = "lblDir";
            this.lblDir.Size = new System.Drawing.Size(80, 16);
            this.lblDir.TabIndex = 6;
            this.lblDir.Text = "Start directory:";
            // 
            // lblPass
            // 
            this.lblPass.Location = new System.Drawing.Point(8, 120);
            this.lblPass.Name = "lblPass";
            this.lblPass.Size = new System.Drawing.Size(64, 23);
            this.lblPass.TabIndex = 10;
            this.lblPass.Text = "Password:";
            // 
            // txtPass
            // 
            this.txtPass.Location = new System.Drawing.Point(96, 120);
            this.txtPass.Name = "txtPass";
            this.txtPass.PasswordChar = '*';
            this.txtPass.Size = new System.Drawing.Size(104, 20);
            this.txtPass.TabIndex = 11;
            this.txtPass.Text = "";
            this.txtPass.TextChanged += new System.EventHandler(this.txtPass_TextChanged);
            // 
            // txtADir
            // 
            this.txtADir.Location = new System.Drawing.Point(96, 56);
            this.txtADir.Name = "txtADir";
            this.txtADir.Size = new System.Drawing.Size(104, 20);
            this.txtADir.TabIndex = 19;
            this.txtADir.Text = "";
            this.txtADir.Visible = false;
            this.txtADir.TextChanged += new System.EventHandler(this.txtADir_TextChanged);
            // 
            // chkAPassive
            // 
            this.chkAPassive.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.chkAPassive.Location = new System.Drawing.Point(16, 160);
            this.chkAPassive.Name = "chkAPassive";
            this.chkAPassive.Size = new System.Drawing.Size(104, 16);
            this.chkAPassive.TabIndex = 14;
            this.chkAPassive.Text = "Use passive ftp";
            this.chkAPassive.Visible = false;
            // 
            // txtAUser
            // 
            this.txtAUser.Location = new System.Drawing.Point(96, 88);
            this.txtAUser.Name = "txtAUser";
            this.txtAUser.Size = new System.Drawing.Size(104, 20);
            this.txtAUser.TabIndex = 21;
            this.txtAUser.Text = "";
            this.txtAUser.Visible = false;
            this.txtAUser.TextChanged += new System.EventHandler(this.txtAUser_TextChanged);
            // 
            // chkPassive
            // 
            this.chkPassive.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.chkPassive.Location = new System.Drawing.Point(16, 160);
            this.chkPassive.Name = "chkPassive";
            this.chkPassive.Size = new System.Drawing.Size(104, 16);
            this.chkPassive.TabIndex = 14;
            this.chkPassive.Text = "Use passive ftp";
            this.chkPassive.CheckedChanged += new System.EventHandler(this.chkPassive_CheckedChanged);
            // 
            // txtAPass
            // 
            this.txtAPass.Location = new System.Drawing.Point(96, 120);
            this.txtAPass.Name = "txtAPass";
            this.txtAPass.PasswordChar = '*';
            this.txtAPass.Size = new System.Drawing.Size(104, 20);
            this.txtAPass.TabIndex = 23;
            this.txtAPass.Text = "";
            this.txtAPass.Visible = false;
            this.txtAPass.TextChanged += new System.EventHandler(this.txtAPass_TextChanged);
            // 
            // txtPort
            // 
            this.txtPort.Location = new System.Drawing.Point(96, 24);
            this.txtPort.Name = "txtPort";
            this.txtPort.Size = new System.Drawing.Size(40, 20);
            this.txtPort.TabIndex = 4;
            this.txtPort.Text = "";
            this.txtPort.TextChanged += new System.EventHandler(this.txtPort_TextChanged);
            // 
            // lblPort
            // 
            this.lblPort.Location = new System.Drawing.Point(8, 24);
            this.lblPort.Name = "lblPort";
            this.lblPort.Size = new System.Drawing.Size(32, 16);
            this.lblPort.TabIndex = 3;
            this.lblPort.Text = "Port:";
            // 
            // tabOutlook
            // 
            this.tabOutlook.Controls.Add(this.btnDefaultOL);
            this.tabOutlook.Controls.Add(this.grpGen);
            this.tabOutlook.Controls.Add(this.grpInfo);
            this.tabOutlook.Controls.Add(this.label1);
            this.tabOutlook.Controls.Add(this.chkSplash);
            this.tabOutlook.Location = new System.Drawing.Point(4, 22);
            this.tabOutlook.Name = "tabOutlook";
            this.tabOutlook.Size = new System.Drawing.Size(376, 366);
            this.tabOutlook.TabIndex = 4;
            this.tabOutlook.Text = "Outlook";
            // 
            // btnDefaultOL
            // 
            this.btnDefaultOL.Image = ((System.Drawing.Image)(resources.GetObject("btnDefaultOL.Image")));
            this.btnDefaultOL.Location = new System.Drawing.Point(296, 328);
            this.btnDefaultOL.Name = "btnDefaultOL";
            this.btnDefaultOL.Size = new System.Drawing.Size(72, 32);
            this.btnDefaultOL.TabIndex = 38;
            this.btnDefaultOL.Click += new System.EventHandler(this.btnDefaultOL_Click);
            // 
            // grpGen
            // 
            this.grpGen.Controls.Add(this.numThreshold);
            this.grpGen.Controls.Add(this.radThreshold);
            this.grpGen.Controls.Add(this.radNone);
            this.grpGen.Controls.Add(this.radAll);
            this.grpGen.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.grpGen.Location = new System.Drawing.Point(8, 56);
            this.grpGen.Name = "grpGen";
            this.grpGen.Size = new System.Drawing.Size(360, 104);
            this.grpGen.TabIndex = 36;
            this.grpGen.TabStop = false;
            this.grpGen.Text = "Use BIGMAIL for";
            // 
            // numThreshold
            // 
            this.numThreshold.Enabled = false;
            this.numThreshold.Location = new System.Drawing.Point(152, 72);
            this.numThreshold.Maximum = new System.Decimal(new int[] {
                                                                         65000,
                                                                         0,
                                                                         0,
                                                                         0});
            this.numThreshold.Name = "numThreshold";
            this.numThreshold.Size = new System.Drawing.Size(72, 20);
            this.numThreshold.TabIndex = 23;
            this.numThreshold.ValueChanged += new System.EventHandler(this.numThreshold_ValueChanged);
            // 
            // radThreshold
            // 
            this.radThreshold.Checked = true;
            this.radThreshold.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.radThreshold.Location = new System.Drawing.Point(16, 72);
            this.radThreshold.Name = "radThreshold";
            this.radThreshold.Size = new System.Drawing.Size(224, 16);
            this.radThreshold.TabIndex = 22;
            this.radThreshold.TabStop = true;
            this.radThreshold.Text = "attachments larger than                           kb";
            this.radThreshold.CheckedChanged += new System.EventHandler(this.radThreshold_CheckedChanged);
            // 
            // radNone
            // 
            this.radNone.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.radNone.Location = new System.Drawing.Point(16, 48);
            this.radNone.Name = "radNone";
            this.radNone.Size = new System.Drawing.Size(120, 16);
            this.radNone.TabIndex = 21;
            this.radNone.Text = "no attachments";
            this.radNone.CheckedChanged += new System.EventHandler(this.radNone_CheckedChanged);
            // 
            // radAll
            // 
            this.radAll.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.radAll.Location = new System.Drawing.Point(16, 24);
            this.radAll.Name = "radAll";
            this.radAll.Size = new System.Drawing.Size(128, 16);
            this.radAll.TabIndex = 20;
            this.radAll.Text = "all attachments";
            this.radAll.CheckedChanged += new System.EventHandler(this.radAll_CheckedChanged);
            // 
            // grpInfo
            // 
            this.grpInfo.Controls.Add(this.chkUrlRetrieve);
            this.grpInfo.Controls.Add(this.chkUrlBigMail);
            this.grpInfo.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.grpInfo.Location = new System.Drawing.Point(8, 176);
            this.grpInfo.Name = "grpInfo";
            this.grpInfo.Size = new System.Drawing.Size(360, 96);
            this.grpInfo.TabIndex = 37;
            this.grpInfo.TabStop = false;
            this.grpInfo.Text = "Optional information to place in the email body";
            // 
            // chkUrlRetrieve
            // 
            this.chkUrlRetrieve.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.chkUrlRetrieve.Location = new System.Drawing.Point(16, 56);
            this.chkUrlRetrieve.Name = "chkUrlRetrieve";
            this.chkUrlRetrieve.Size = new System.Drawing.Size(328, 32);
            this.chkUrlRetrieve.TabIndex = 25;
            this.chkUrlRetrieve.Text = "Links to retrieve the attachments online, without using BIGMAIL. (Only available" +
                " when using an http server)";
            this.chkUrlRetrieve.CheckedChanged += new System.EventHandler(this.chkUrlRetrieve_CheckedChanged);
            // 
            // chkUrlBigMail
            // 
            this.chkUrlBigMail.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.chkUrlBigMail.Location = new System.Drawing.Point(16, 24);
            this.chkUrlBigMail.Name = "chkUrlBigMail";
            this.chkUrlBigMail.Size = new System.Drawing.Size(328, 24);
            this.chkUrlBigMail.TabIndex = 24;
            this.chkUrlBigMail.Text = "BIGMAIL information banner (recommended if the recipient has not used BIGMAIL bef" +
                "ore)";
            this.chkUrlBigMail.CheckedChanged += new System.EventHandler(this.chkUrlBigMail_CheckedChanged);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(360, 32);
            this.label1.TabIndex = 26;
            this.label1.Text = "These options customize the behaviour of BIGMAIL when used as a Microsoft Outlook" +
                " add-in.";
            // 
            // chkSplash
            // 
            this.chkSplash.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.chkSplash.Location = new System.Drawing.Point(16, 288);
            this.chkSplash.Name = "chkSplash";
            this.chkSplash.Size = new System.Drawing.Size(320, 16);
            this.chkSplash.TabIndex = 40;
            this.chkSplash.Text = "Show the BIGMAIL splash screen when Outlook starts";
            this.chkSplash.CheckedChanged += new System.EventHandler(this.chkSplash_CheckedChanged);
            // 
            // tabBehaviour
            // 
            this.tabBehaviour.Controls.Add(this.btnDefaultBehav);
            this.tabBehaviour.Controls.Add(this.grpGeneral);
            this.tabBehaviour.Location = new System.Drawing.Point(4, 22);
            this.tabBehaviour.Name = "tabBehaviour";
            this.tabBehaviour.Size = new System.Drawing.Size(376, 366);
            this.tabBehaviour.TabIndex = 1;
            this.tabBehaviour.Text = "Behaviour";
            // 
            // grpGeneral
            // 
            this.grpGeneral.Controls.Add(this.chkCompress);
            this.grpGeneral.Controls.Add(this.chkShell);
            this.grpGeneral.Controls.Add(this.chkResume);
            this.grpGeneral.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.grpGeneral.Location = new System.Drawing.Point(8, 16);
            this.grpGeneral.Name = "grpGeneral";
            this.grpGeneral.Size = new System.Drawing.Size(360, 104);
            this.grpGeneral.TabIndex = 27;
            this.grpGeneral.TabStop = false;
            this.grpGeneral.Text = "General";
            // 
            // chkCompress
            // 
            this.chkCompress.Checked = true;
            this.chkCompress.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkCompress.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.chkCompress.Location = new System.Drawing.Point(16, 72);
            this.chkCompress.Name = "chkCompress";
            this.chkCompress.Size = new System.Drawing.Size(328, 16);
            this.chkCompress.TabIndex = 38;
            this.chkCompress.Text = "Improve the speed of file transfer by compressing data";
            this.chkCompress.CheckedChanged += new System.EventHandler(this.chkCompress_CheckedChanged);
            // 
            // chkShell
            // 
            this.chkShell.Checked = true;
            this.chkShell.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkShell.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.chkShell.Location = new System.Drawing.Point(16, 48);
            this.chkShell.Name = "chkShell";
            this.chkShell.Size = new System.Drawing.Size(264, 16);
            this.chkShell.TabIndex = 37;
            this.chkShell.Text = "Use right-click explorer extensions";
            this.chkShell.CheckedChanged += new System.EventHandler(this.chkShell_CheckedChanged);
            // 
            // chkResume
            // 
            this.chkResume.Checked = true;
            this.chkResume.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkResume.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.chkResume.Location = new System.Drawing.Point(16, 24);
            this.chkResume.Name = "chkResume";
            this.chkResume.Size = new System.Drawing.Size(264, 16);
            this.chkResume.TabIndex = 36;
            this.chkResume.Text = "Resume incomplete uploads and downloads";
            this.chkResume.CheckedChanged += new System.EventHandler(this.chkResume_CheckedChanged);
            // 
            // tabOnline
            // 
            this.tabOnline.Controls.Add(this.grpUpdate);
            this.tabOnline.Controls.Add(this.btnManage);
            this.tabOnline.Controls.Add(this.btnRegister);
            this.tabOnline.Location = new System.Drawing.Point(4, 22);
            this.tabOnline.Name = "tabOnline";
            this.tabOnline.Size = new System.Drawing.Size(376, 366);
            this.tabOnline.TabIndex = 2;
            this.tabOnline.Text = "Online";
            // 
            // grpUpdate
            // 
            this.grpUpdate.Controls.Add(this.chkUpdate);
            this.grpUpdate.Controls.Add(this.btnUpdate);
            this.grpUpdate.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.grpUpdate.Location = new System.Drawing.Point(8, 16);
            this.grpUpdate.Name = "grpUpdate";
            this.grpUpdate.Size = new System.Drawing.Size(360, 80);
            this.grpUpdate.TabIndex = 26;
            this.grpUpdate.TabStop = false;
            this.grpUpdate.Text = "Updating";
            // 
            // tabAbout
            // 
            this.tabAbout.Controls.Add(this.lblCopy);
            this.tabAbout.Controls.Add(this.lblBigmail);
            this.tabAbout.Controls.Add(this.lblVersion);
            this.tabAbout.Controls.Add(this.lblRegistered);
            this.tabAbout.Controls.Add(this.lnkBigmail);
            this.tabAbout.Controls.Add(this.pictureBox1);
            this.tabAbout.Location = new System.Drawing.Point(4, 22);
            this.tabAbout.Name = "tabAbout";
            this.tabAbout.Size = new System.Drawing.Size(376, 366);
            this.tabAbout.TabIndex = 3;
            this.tabAbout.Text = "About";
            // 
            // lblCopy
            // 
            this.lblCopy.Location = new System.Drawing.Point(152, 40);
            this.lblCopy.Name = "lblCopy";
            this.lblCopy.Size = new System.Drawing.Size(176, 16);
            this.lblCopy.TabIndex = 12;
            this.lblCopy.Text = "(c) Copyright MisaBex 2006";
            // 
            // lblBigmail
            // 
            this.lblBigmail.Location = new System.Drawing.Point(152, 16);
            this.lblBigmail.Name = "lblBigmail";
            this.lblBigmail.Size = new System.Drawing.Size(176, 16);
            this.lblBigmail.TabIndex = 11;
            this.lblBigmail.Text = "BigMail for Outlook";
            // 
            // lblVersion
            // 
            this.lblVersion.Location = new System.Drawing.Point(152, 64);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size(176, 16);
            this.lblVersion.TabIndex = 10;
            this.lblVersion.Text = "Version";
            // 
            // lblRegistered
            // 
            this.lblRegistered.Location = new System.Drawing.Point(16, 120);
            this.lblRegistered.Name = "lblRegistered";
            this.lblRegistered.Size = new System.Drawing.Size(344, 16);
            this.lblRegistered.TabIndex = 9;
            this.lblRegistered.Text = "Registered to:";
            // 
            // lnkBigmail
            // 
            this.lnkBigmail.Location = new System.Drawing.Point(16, 176);
            this.lnkBigmail.Name = "lnkBigmail";
            this.lnkBigmail.Size = new System.Drawing.Size(216, 23);
            this.lnkBigmail.TabIndex = 8;
            this.lnkBigmail.TabStop = true;
            this.lnkBigmail.Text = "http://www.misabex.com/bigmail";
            this.lnkBigmail.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkBigmail_LinkClicked);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(16, 16);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(128, 72);
            this.pictureBox1.TabIndex = 6;
            this.pictureBox1.TabStop = false;
            // 
            // checkBox1
            // 
            this.checkBox1.Location = new System.Drawing.Point(16, 120);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new System.Drawing.Size(104, 16);
            this.checkBox1.TabIndex = 0;
            // 
            // groupBox1
            // 
            this.groupBox1.Location = new System.Drawing.Point(8, 296);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(360, 56);
            this.groupBox1.TabIndex = 38;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "General";
            // 
            // frmSettings
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(402, 448);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.btnApply);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmSettings";
            this.Text = "BIGMAIL";
            this.Load += new System.EventHandler(this.Settings_Load);
            this.tabControl1.ResumeLayout(false);
            this.tabServers.ResumeLayout(false);
            this.grpServer.ResumeLayout(false);
            this.grpFtp.ResumeLayout(false);
            this.tabOutlook.ResumeLayout(false);
            this.grpGen.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numThreshold)).EndInit();
            this.grpInfo.ResumeLayout(false);
            this.tabBehaviour.ResumeLayout(false);
            this.grpGeneral.ResumeLayout(false);
            this.tabOnline.ResumeLayout(false);
            this.grpUpdate.ResumeLayout(false);
            this.tabAbout.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion
        #region Settings form code
        /// <summary>
        /// Runs in a fixed order: the server settings first, then the general options, and finally
        /// the shell registration. If it throws, the steps after the throw do not run and Apply
        /// stays enabled. For example, on a licensed copy, typing "files.host" with Ftp checked
        /// stores a record named "files.host/".
        /// </summary>
        private void SaveSettings()
        {
            // Server names are stored with a trailing slash, so "ftp.example/" and "ftp.example"
            // compare equal to the stored entries and to CBigMailServer. An empty combo text makes
            // Length-1 equal -1 and throws IndexOutOfRangeException, which the OK and Apply
            // handlers report as a save error.
            if(cmbServer.Text[cmbServer.Text.Length-1] != '/')
                cmbServer.Text += "/";
            // Choosing the built-in server always takes the else branch, which resets ServerType
            // and Server to the constants and does not write a record for it.
            if (cmbServer.Text != gVar.CBigMailServer)
            {
                // Only a "Licensed" registration may store its own server; any other value falls
                // back to the built-in server and its defaults.
                if (gVar.Registered == "Licensed")
                {
                    if (radFtp.Checked)
                    {
                        // The port is only checked for being an integer; the parsed value is not
                        // kept, and the text itself is stored. A negative or out-of-range number
                        // such as 70000 passes. Text like "21a" raises "Port must be an integer",
                        // which stops the save before any other field is written to gVar.
                        try
                        {
                            int.Parse(txtPort.Text);
                            gVar.FtpPort = txtPort.Text;
                        }
                        catch (FormatException)
                        {
                            throw new FormatException("Port must be an integer");
                        }

                        // These type strings must match the case labels in the record switch below
                        // and in loadServerDetails. The comparison is exact, so "FTP" would match
                        // neither.
                        gVar.ServerType = "ftp";
                        gVar.Server = cmbServer.Text;
                        // Flags are stored as the strings "True" or "False" from bool.ToString.
                        // loadServerDetails reads them back with bool.Parse.
                        gVar.FtpPassive = chkPassive.Checked.ToString();

                        gVar.FtpUsername = txtUser.Text;
                        gVar.FtpPassword = txtPass.Text;

                        gVar.FtpDiffUpDown = chkDiffUD.Checked.ToString();

                        // Without separate upload/download settings, the "A" credentials mirror
                        // the main ones, so code reading the A fields always gets a usable value.
                        if(chkDiffUD.Checked)
                        {
                            gVar.FtpUsernameA = txtAUser.Text;
                            gVar.FtpPasswordA = txtAPass.Text;
                        }
                        else
                        {
                            gVar.FtpUsernameA = txtUser.Text;
                            gVar.FtpPasswordA = txtPass.Text;
                        }

                        // The directory is normalised to no leading slash and one trailing slash,
                        // e.g. "/in/box" becomes "in/box/". Empty text and a lone "/" are stored
                        // unchanged.
                        string sDirectory = txtDir.Text;

                        // A worked case: "//" loses its first slash and becomes "/", which already
                        // ends in a slash and is stored as "/".
                        if (sDirectory != "" && sDirectory != "/")
                        {
                            if (sDirectory[0].ToString() == "/")
                                sDirectory = sDirectory.Substring(1);
                            if (sDirectory[sDirectory.Length - 1].ToString() != "/")
                                sDirectory += "/";
                        }
                        gVar.FtpDirectory = sDirectory;
                        // The anonymous flag is stored whether or not separate upload/download
                        // settings are on.
                        gVar.FtpAnonymous = chkAnonymous.Checked.ToString();
                        if(chkDiffUD.Checked)
                        {
                            sDirectory = txtADir.Text;
                            if (sDirectory != "" && sDirectory != "/")
                            {
                                if (sDirectory[0].ToString() == "/")
                                    sDirectory = sDirectory.Substring(1);
                                if (sDirectory[sDirectory.Length - 1].ToString() != "/")
                                    sDirectory += "/";
                            }
                            gVar.FtpDirectoryA = sDirectory;

                            // With separate settings, the download passive flag comes from its own
                            // checkbox. Otherwise it copies chkPassive below.
                            gVar.FtpPassiveA = chkAPassive.Checked.ToString();
                        }
                        else
                        {
                            // sDirectory still holds the normalised main directory here, so the
                            // "A" directory mirrors it.
                            gVar.FtpDirectoryA = sDirectory;
                            gVar.FtpPassiveA = chkPassive.Checked.ToString();
                        }
                    }
                    else if (radHttp.Checked)
                    {
                        // An http server carries no ftp settings, so every ftp field is cleared to
                        // null. The http branch of the record switch reads none of them.
                        gVar.ServerType = "http";
                        gVar.Server = cmbServer.Text;
                        gVar.FtpPort = null;
                        gVar.FtpPassive = null;
                        gVar.FtpUsername = null;
                        gVar.FtpPassword = null;
                        gVar.FtpUsernameA = null;
                        gVar.FtpPasswordA = null;
                        gVar.FtpDirectory = null;
                        gVar.FtpDiffUpDown = null;
                        gVar.FtpAnonymous = null;
                        gVar.FtpDirectoryA = null;
                        gVar.FtpPassiveA = null;
                    }
                    // Any existing record with the same name is removed before the new one is
                    // added, so each server name appears once in the list and in the combo box.
                    // The break is required: removing from an ArrayList inside foreach would make
                    // the next MoveNext throw.
                    ArrayList arServers = gVar.ServerArray;
                    foreach (string[] s in arServers)
                    {
                        if (s[0] == cmbServer.Text)
                        {
                            arServers.Remove(s);
                            cmbServer.Items.Remove(cmbServer.Text);
                            break;
                        }
                    }
                    // Server record layout, shared with loadServerDetails: [0] server, [1] port,
                    // [2] anonymous, [3] directory, [4] passive, [5] password, [6] username,
                    // [7]-[10] the "A" directory, passive, password and username, [11] different
                    // up/down flag, [12] server type. An http record fills only [0] and [12].
                    string[] args = new string[13];
                    switch (gVar.ServerType)
                    {
                        case "ftp":
                            args[0] = gVar.Server;
                            args[1] = gVar.FtpPort;
                            args[2] = gVar.FtpAnonymous;
                            args[3] = gVar.FtpDirectory;
                            // FtpPassive and FtpPassiveA are always set in the ftp branch above,
                            // so these ToString calls do not see null.
                            args[4] = gVar.FtpPassive.ToString();
                            args[5] = gVar.FtpPassword;
                            args[6] = gVar.FtpUsername;
                            args[7] = gVar.FtpDirectoryA;
                            args[8] = gVar.FtpPassiveA.ToString();
                            args[9] = gVar.FtpPasswordA;
                            args[10] = gVar.FtpUsernameA;
                            args[11] = gVar.FtpDiffUpDown;
                            args[12] = gVar.ServerType;
                            break;
                        case "http":
                            args[0] = gVar.Server;
                            args[12] = gVar.ServerType;
                            break;
                    }
                    // The rebuilt record is appended, so a server that is edited and saved moves
                    // to the end of the list and of the combo items.
                    arServers.Add(args);
                    gVar.ServerArray = arServers;
                    cmbServer.Items.Add(gVar.Server);
                    // Setting SelectedItem can raise SelectedIndexChanged, which calls
                    // loadServerDetails and reloads the fields from the record just added. That
                    // call enables Apply again until the end of this method.
                    cmbServer.SelectedItem = gVar.Server;
                }
                else
                {
                    MessageBox.Show("Only the BIGMAIL ftp server may be used in the freeware version.\r\nThe default BIGMAIL ftp settings will be saved.","BIGMAIL");
                    cmbServer.SelectedItem = gVar.CBigMailServer;
                    // After saveDefaults, loadServerDetails looks up the combo text. The fields
                    // then show whatever record is stored under the built-in server's name, if one
                    // exists.
                    saveDefaults();
                    loadServerDetails();
                }
            }
            else
            {
                saveDefaults();
                loadServerDetails();
            }
            // The decimal value is saved as text, e.g. 100 becomes "100". Settings_Load parses it
            // back with int.Parse.
            gVar.Threshold = numThreshold.Value.ToString();
            gVar.AutoUpdate = chkUpdate.Checked.ToString();
            gVar.InfoRetrieve = chkUrlRetrieve.Checked.ToString();
            gVar.InfoBigMail = chkUrlBigMail.Checked.ToString();
            // Resume and Splash are kept as bool values, unlike the other flags, which are stored
            // as strings.
            gVar.Resume = chkResume.Checked;
            gVar.Splash = chkSplash.Checked;
            // Compression can only be kept on a licensed copy; otherwise "false" is stored,
            // matching the disabled checkbox set in Settings_Load.
            if (gVar.Registered == "Licensed")
                gVar.Compress = chkCompress.Checked.ToString();
            else
                gVar.Compress = "false";
            // Threshold is the fallback whenever neither All nor None is checked.
            if (radAll.Checked)
                gVar.Useage = "All";
            else if (radNone.Checked)
                gVar.Useage = "None";
            else
                gVar.Useage = "Threshold";
            // The explorer context menu is registered or unregistered on every save, not only when
            // the checkbox changes.
            if (chkShell.Checked)
            {
                gVar.ShellExtension = "True";
                // Registration or unregistration runs on every save, even when the checkbox has
                // not changed since the last save.
                BigMailContextMenuHandler.RegisterServer("");
            }
            else
            {
                gVar.ShellExtension = "False";
                BigMailContextMenuHandler.UnregisterServer("");
            }

            // Apply is disabled last. Earlier steps such as loadServerDetails or changing the
            // combo selection turn it back on through their handlers.
            btnApply.Enabled = false;
        }
        #endregion
        #region Settings form events
        /// <summary>
        /// Fills the form from gVar. Any parse failure, such as a non-boolean AutoUpdate string,
        /// stops loading at that point and leaves the remaining controls at their designer
        /// defaults, with only a message shown.
        /// </summary>
        private void Settings_Load(object sender, System.EventArgs e)
        {
            try
            {
                // The combo items follow the order of gVar.ServerArray. Each item is a record's
                // name in slot 0.
                ArrayList arServers = gVar.ServerArray;
                foreach (string[] s in arServers)
                {
                    cmbServer.Items.Add(s[0]);
                }
                this.Text = "BIGMAIL";
                // Any Registered value other than exactly "Licensed" is shown as Freeware, the
                // same test SaveSettings uses.
                if (gVar.Registered == "Licensed")
                    lblRegistered.Text = "Registered to: " + gVar.UsersEmail + "(Licensed)";
                else
                    lblRegistered.Text = "Registered to: " + gVar.UsersEmail + "(Freeware)";
                // Setting the text does not raise SelectedIndexChanged, so the details are loaded
                // explicitly.
                cmbServer.Text = gVar.Server;
                // This must run before the other controls are set. It enables Apply, and the last
                // step of this method switches Apply back off.
                loadServerDetails();

                // The stored threshold must parse as an int and lie within 0..65000, the
                // NumericUpDown range; otherwise an exception jumps to the catch.
                numThreshold.Value = int.Parse(gVar.Threshold);
                chkUpdate.Checked = bool.Parse(gVar.AutoUpdate);
                chkUrlBigMail.Checked = bool.Parse(gVar.InfoBigMail);
                chkUrlRetrieve.Checked = bool.Parse(gVar.InfoRetrieve);
                chkResume.Checked = gVar.Resume;
                chkSplash.Checked = gVar.Splash;
                chkShell.Checked = bool.Parse(gVar.ShellExtension);
                // For a freeware copy the stored Compress string is never parsed, so its value
                // does not matter here.
                if (gVar.Registered == "Licensed")
                {
                    chkCompress.Enabled = true;
                    chkCompress.Checked = bool.Parse(gVar.Compress);
                }
                else
                {
                    chkCompress.Enabled = false;
                    chkCompress.Checked = false;
                }
                // The designer already checks radThreshold, so in the Threshold case setting
                // Checked again raises no CheckedChanged. That is why numThreshold is enabled
                // directly in that case. An unknown Useage value leaves radThreshold checked and
                // the number box disabled.
                switch (gVar.Useage)
                {
                    case "All":
                        radAll.Checked = true;
                        break;
                    case "None":
                        radNone.Checked = true;
                        break;
                    // Only the Threshold case enables the number box here; for other values it
                    // stays disabled as set in the designer.
                    case "Threshold":
                        radThreshold.Checked = true;
                        numThreshold.Enabled = true;
                        break;
                }
                // This is the last step that can throw, so after any earlier failure the label
                // keeps its designer text "Version".
                lblVersion.Text = "Version " + gVar.BigmailVersion;
                // Loading the controls fires their change handlers, which enable Apply, so it is
                // reset once everything is filled.
                btnApply.Enabled = false;
            }
            catch(Exception ex)
            {
                MessageBox.Show("Error loading settings: " + ex.Message);
            }
        }

        /// <summary>
        /// Shows the stored record whose name equals the combo text. If no record matches, the
        /// fields keep their previous values. A malformed record, such as an http entry missing [2]
        /// or a non-boolean flag, stops partway with no message.
        /// </summary>
        private void loadServerDetails()
        {
            try
            {
                // Apply is enabled even when no record matches the combo text.
                btnApply.Enabled = true;
                ArrayList arServers = gVar.ServerArray;
                // Names are compared exactly, so "host" does not find a record saved as "host/".
                // The first matching record is used.
                foreach (string[] s in arServers)
                {
                    if (s[0] == cmbServer.Text)
                    {
                        switch (s[12])
                        {
                            case "ftp":
                                grpFtp.Visible = true;
                                txtPort.Text = s[1];
                                // The anonymous flag is set before the "A" user and password are
                                // filled. If the change fires chkAnonymous_CheckedChanged and
                                // writes the fixed credentials, the stored values at slots 9 and
                                // 10 then overwrite them.
                                chkAnonymous.Checked = bool.Parse(s[2]);
                                txtDir.Text = s[3];
                                chkPassive.Checked = bool.Parse(s[4]);
                                txtPass.Text = s[5];
                                txtUser.Text = s[6];
                                txtADir.Text = s[7];
                                chkAPassive.Checked = bool.Parse(s[8]);
                                txtAPass.Text = s[9];
                                txtAUser.Text = s[10];
                                // A change here fires chkDiffUD_CheckedChanged, which switches
                                // back to the upload view and shows or hides the upload/download
                                // radios.
                                chkDiffUD.Checked = bool.Parse(s[11]);
                                // The radio is checked after the fields are filled, and
                                // radFtp_CheckedChanged shows the ftp group.
                                radFtp.Checked = true;
                                // If the anonymous checkbox already held the stored value, no
                                // CheckedChanged fired, so the locking of the "A" boxes is applied
                                // here explicitly.
                                bool anon = chkAnonymous.Checked;
                                txtAUser.Enabled = !anon;
                                txtAPass.Enabled = !anon;
                                break;
                            case "http":
                                // An http server hides the ftp group and the different-settings
                                // checkbox, which sits inside it.
                                grpFtp.Visible = false;
                                chkDiffUD.Visible = false;
                                radHttp.Checked = true;
                                break;
                        }
                        // Stops at the first matching name. Later records with the same name are
                        // never shown.
                        break;
                    }
                }
            }
            catch
            {
                return;
            }
        }
        /// <summary>
        /// Points the active server back at the built-in constants; the stored server list is left
        /// unchanged.
        /// </summary>
        private void saveDefaults()
        {
            // Only ServerType and Server are reset. The ftp fields in gVar keep their previous
            // values.
            gVar.ServerType = gVar.CServerType;
            gVar.Server = gVar.CBigMailServer;
        }
        #endregion
        #region Controls events
        /// <summary>
        /// No details are loaded when text is typed. The fields keep the previous server's values,
        /// so saving under a new name copies those values into a new record.
        /// </summary>
        private void cmbServer_TextChanged(object sender, System.EventArgs e)
        {
            btnApply.Enabled = true;
        }

        private void cmbServer_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            loadServerDetails();
        }

        /// <summary>
        /// Both the inner and outer catch show the message. The outer one covers a failure while
        /// reading gVar.Updating.
        /// </summary>
        private void btnUpdate_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Only one update may run at a time; gVar.Updating is the guard.
                if (!gVar.Updating)
                {
                    frmUpdate dlg = null;
                    try
                    {
                        // Theming is only enabled while the dialog's handles are created;
                        // runUpdate runs outside that scope.
                        using (new EnableThemingInScope(true))
                        {
                            dlg = new frmUpdate(gVar);
                            // CreateControl forces the dialog's handles to be created while the
                            // theming scope is still open.
                            dlg.CreateControl();
                            dlg.Show();
                        }
                        // runUpdate is called on the UI thread after the dialog is shown. Any
                        // exception it throws closes the dialog through the catch below.
                        dlg.runUpdate(false);
                    }
                    catch(Exception ex)
                    {
                        // If the constructor itself throws, dlg is still null and there is nothing
                        // to close.
                        if (dlg != null)
                            dlg.Close();
                        System.Windows.Forms.MessageBox.Show(ex.Message,"BIGMAIL");
                    }
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("BIGMAIL is busy updating","BIGMAIL");
                }
            }
            catch(Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message,"BIGMAIL");
            }
        }

        private void btnRegister_Click(object sender, System.EventArgs e)
        {
            try
            {
                // The dialog is shown modeless and no reference is kept. This method returns as
                // soon as the dialog appears.
                frmRegistration dlg;
                using (new EnableThemingInScope(true))
                {
                    dlg = new frmRegistration(gVar);
                    dlg.CreateControl();
                    dlg.Show();
                }
            }
            catch(Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "BIGMAIL");
            }
        }

        private void btnManage_Click(object sender, System.EventArgs e)
        {
            try
            {
                frmManage dlg;
                using (new EnableThemingInScope(true))
                {
                    dlg = new frmManage(gVar);
                    dlg.CreateControl();
                    dlg.Show();
                }
            }
            catch(Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "BIGMAIL");
            }
        }

        private void btnOK_Click(object sender, System.EventArgs e)
        {
            try
            {
                SaveSettings();
                // Close runs only if SaveSettings returned normally. On an error the form stays
                // open with the user's input intact.
                Close();
            }
            catch(Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Error saving settings: " + ex.Message,"BIGMAIL");
            }
       }

        private void btnApply_Click(object sender, System.EventArgs e)
        {
            try
            {
                // A failed save keeps Apply enabled, because SaveSettings disables it only as its
                // last step.
                SaveSettings();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Error saving settings: " + ex.Message, "BIGMAIL");
            }
        }

        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            // Changes already written by an earlier Apply stay in gVar; only unsaved control edits
            // are discarded.
            Close();
        }

        private void txtDir_TextChanged(object sender, System.EventArgs e)
        {
            // Like most of the change handlers below, this only marks the form as changed. The
            // values are read when SaveSettings runs.
            btnApply.Enabled = true;
        }

        private void txtPort_TextChanged(object sender, System.EventArgs e)
        {
            btnApply.Enabled = true;
        }

        private void chkPassive_CheckedChanged(object sender, System.EventArgs e)
        {
            btnApply.Enabled = true;
        }

        private void txtUser_TextChanged(object sender, System.EventArgs e)
        {
            btnApply.Enabled = true;
        }

        private void txtPass_TextChanged(object sender, System.EventArgs e)
        {
            btnApply.Enabled = true;
        }

        private void txtADir_TextChanged(object sender, System.EventArgs e)
        {
            btnApply.Enabled = true;
        }

        private void txtAUser_TextChanged(object sender, System.EventArgs e)
        {
            btnApply.Enabled = true;
        }

        private void txtAPass_TextChanged(object sender, System.EventArgs e)
        {
            btnApply.Enabled = true;
        }

        private void radAll_CheckedChanged(object sender, System.EventArgs e)
        {
            btnApply.Enabled = true;
        }

        private void radNone_CheckedChanged(object sender, System.EventArgs e)
        {
            btnApply.Enabled = true;
        }

        private void radThreshold_CheckedChanged(object sender, System.EventArgs e)
        {
            btnApply.Enabled = true;
            // Checking either other radio unchecks this one, which raises this handler and
            // disables the number box.
            numThreshold.Enabled = radThreshold.Checked;
        }

        private void numThreshold_ValueChanged(object sender, System.EventArgs e)
        {
            btnApply.Enabled = true;
        }

        private void chkUpdate_CheckedChanged(object sender, System.EventArgs e)
        {
            btnApply.Enabled = true;
        }

        /// <summary>
        /// Deleting removes the record, selects the first remaining server, and then saves. For
        /// example, with servers A, B and C, deleting B on a licensed copy leaves A selected and
        /// saves it. If A is not the built-in server, A's record is re-added at the end, giving the
        /// order C, A.
        /// </summary>
        private void btnDelete_Click(object sender, System.EventArgs e)
        {
            try
            {
                btnApply.Enabled = true;
                // At least one server must remain, since SaveSettings and loadServerDetails look
                // records up by the combo text.
                if (cmbServer.Items.Count == 1)
                {
                    // This throw is caught by the catch at the end of this method and shown as a
                    // plain message.
                    throw (new Exception("There must be at least one server saved."));
                }
                DialogResult dlgResult = MessageBox.Show("Are you sure you want to delete " + cmbServer.Text + "?", "BIGMAIL", MessageBoxButtons.YesNo);
                if (dlgResult == DialogResult.Yes)
                {
                    ArrayList arServers = gVar.ServerArray;
                    foreach (string[] s in arServers)
                    {
                        if (s[0] == cmbServer.Text)
                        {
                            // Removing inside the foreach is allowed only because the break below
                            // ends the loop straight away.
                            arServers.Remove(s);
                            // Selecting index 0 changes the combo text, so the following
                            // SaveSettings stores whichever server is first.
                            cmbServer.Items.Remove(s[0]);
                            // This raises SelectedIndexChanged, which calls loadServerDetails, so
                            // the fields now show the first server's record before SaveSettings
                            // reads them.
                            cmbServer.SelectedIndex = 0;
                            break;
                        }
                    }
                    gVar.ServerArray = arServers;
                    // If no record matched the combo text, the list is unchanged, but SaveSettings
                    // still runs for the current text.
                    SaveSettings();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void radDownload_CheckedChanged(object sender, System.EventArgs e)
        {
            btnApply.Enabled = true;
            // When one radio of the pair unchecks the other, both handlers run. They reach the
            // same visibility, so exactly one set of the paired controls stays visible.
            bool enabled = radDownload.Checked;
            txtAUser.Visible = enabled;
            txtAPass.Visible = enabled;
            txtADir.Visible = enabled;
            chkAPassive.Visible = enabled;
            txtUser.Visible = !enabled;
            txtPass.Visible = !enabled;
            txtDir.Visible = !enabled;
            chkPassive.Visible = !enabled;


        }

        private void radUpload_CheckedChanged(object sender, System.EventArgs e)
        {
            btnApply.Enabled = true;
            // This mirrors radDownload_CheckedChanged. The upload view shows the main controls and
            // hides the "A" ones.
            bool enabled = radUpload.Checked;
            txtUser.Visible = enabled;
            txtPass.Visible = enabled;
            txtDir.Visible = enabled;
            chkPassive.Visible = enabled;
            txtAUser.Visible = !enabled;
            txtAPass.Visible = !enabled;
            txtADir.Visible = !enabled;
            chkAPassive.Visible = !enabled;
        }

        private void chkDiffUD_CheckedChanged(object sender, System.EventArgs e)
        {
            btnApply.Enabled = true;
            bool enabled = chkDiffUD.Checked;
            // Turning the option on or off always switches back to the upload view, so the main
            // fields become visible again.
            radUpload.Checked = true;
            // The radios and the anonymous box are only visible while separate settings are on.
            // When they are hidden, the main fields are the ones in view.
            radUpload.Visible = enabled;
            radDownload.Visible = enabled;
            chkAnonymous.Visible = enabled;
        }

        private void chkUrlBigMail_CheckedChanged(object sender, System.EventArgs e)
        {
            btnApply.Enabled = true;
        }
        private void chkUrlRetrieve_CheckedChanged(object sender, System.EventArgs e)
        {
            btnApply.Enabled = true;
        }

        /// <summary>
        /// Anonymous access fills in fixed download credentials and locks those boxes. Unchecking
        /// unlocks them but keeps the filled values.
        /// </summary>
        private void chkAnonymous_CheckedChanged(object sender, System.EventArgs e)
        {
            // Only the "A" fields are filled, so anonymous access affects only the download
            // credentials.
            btnApply.Enabled = true;
            if (chkAnonymous.Checked)
            {
                txtAUser.Text = "anonymous";
                txtAPass.Text = "bigmail@misabex.com";
            }
            bool anonymous = chkAnonymous.Checked;
            txtAUser.Enabled = !anonymous;
            txtAPass.Enabled = !anonymous;
      
        }

        /// <summary>
        /// Selecting the built-in server triggers loadServerDetails. Nothing is saved until OK or
        /// Apply.
        /// </summary>
        private void btnDefaultsServer_Click(object sender, System.EventArgs e)
        {
            btnApply.Enabled = true;
            // If the built-in server is already selected, the selection does not change, no
            // SelectedIndexChanged fires, and the fields are not reloaded.
            cmbServer.SelectedItem = gVar.CBigMailServer;
        }

        /// <summary>
        /// Unlike the other default buttons, this one sets controls only and does not itself touch
        /// gVar.
        /// </summary>
        private void btnDefaultBehav_Click(object sender, System.EventArgs e)
        {
            // Apply is enabled through the checkboxes' own handlers, but only for those whose
            // value actually changes.
            chkResume.Checked = true;
            chkShell.Checked = true;
            // On a freeware copy this box is disabled but still gets checked here. SaveSettings
            // stores "false" regardless.
            chkCompress.Checked = true;
        }

        private void btnDefaultOL_Click(object sender, System.EventArgs e)
        {
            // If radThreshold was not already checked, its handler enables numThreshold before the
            // value is set.
            radThreshold.Checked = true;
            // The default threshold is 100, which is within the 0 to 65000 range, so setting the
            // Value does not throw.
            numThreshold.Value = 100;
            chkUrlRetrieve.Checked = true;
            chkUrlBigMail.Checked = true;
        }
        #endregion
        #region link events
        /// <summary>
        /// Opens the page in the browser returned by getDefaultBrowser. Any failure is ignored
        /// silently.
        /// </summary>
        private void lnkBigmail_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // The browser path comes from getDefaultBrowser, and the page address is passed as
                // its command-line argument.
                Settings s = new Settings();
                // Disposing the Process object after Start releases this form's handle to the
                // process. The started browser keeps running.
                using (Process proc = new Process())
                {
                    proc.StartInfo.FileName = s.getDefaultBrowser();
                    proc.StartInfo.Arguments = "http://www.misabex.com/bigmail";
                    proc.Start();
                }
            }
            catch
            {
                return;
            }
        }

        /// <summary>
        /// This repeats the launch in lnkBigmail_LinkClicked with another page but has no catch, so
        /// a failure to start the browser propagates to the caller.
        /// </summary>
        private void lnkGuide_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            Settings s = new Settings();
            using (Process proc = new Process())
            {
                proc.StartInfo.FileName = s.getDefaultBrowser();
                proc.StartInfo.Arguments = "http://www.misabex.com/bigmail/guide.htm";
                proc.Start();
            }
        }

        #endregion
        private void radHttp_CheckedChanged(object sender, System.EventArgs e)
        {
            // Checking Http unchecks Ftp, and radFtp_CheckedChanged then hides the ftp group.
            btnApply.Enabled = true;
        }

        /// <summary>
        /// The ftp group visibility follows this radio alone. radHttp_CheckedChanged does not hide
        /// the group itself.
        /// </summary>
        private void radFtp_CheckedChanged(object sender, System.EventArgs e)
        {
            btnApply.Enabled = true;
            // The different-settings checkbox is hidden together with the group, so it cannot be
            // changed while Http is chosen.
            grpFtp.Visible = radFtp.Checked;
            chkDiffUD.Visible = radFtp.Checked;
        }

        private void chkResume_CheckedChanged(object sender, System.EventArgs e)
        {
            btnApply.Enabled = true;
        }

        /// <summary>
        /// Settings are saved first so the test runs against what is shown. A save error stops the
        /// test and is reported instead.
        /// </summary>
        private void btnTest_Click(object sender, System.EventArgs e)
        {
            try
            {
                // If saving fails, for example because of a non-integer port, the test dialog is
                // never created.
                SaveSettings();
                frmTest dlg = new frmTest(gVar);
                // The dialog is shown before the test starts so that it is visible while the test
                // runs.
                dlg.Show();
                if (radFtp.Checked)
                {
                    // After SaveSettings the combo text ends with "/", so the test receives the
                    // same name that the stored record uses.
                    dlg.RunFtpTest(cmbServer.Text);
                }
                else if (radHttp.Checked)
                {
                    dlg.RunHttpTest(cmbServer.Text);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "BIGMAIL");
            }
        }

        private void chkShell_CheckedChanged(object sender, System.EventArgs e)
        {
            // Ticking the box only marks the form as changed. The context menu is registered or
            // unregistered when SaveSettings runs.
            btnApply.Enabled = true;
        }

        private void chkCompress_CheckedChanged(object sender, System.EventArgs e)
        {
            btnApply.Enabled = true;
        }

        private void chkSplash_CheckedChanged(object sender, System.EventArgs e)
        {
            btnApply.Enabled = true;
        }

	}
}
