/*
 * Lists a user's uploaded attachments on a chosen server and deletes the ticked ones. Picking a
 * server downloads the user's record file (TempDir + UsersEmail + ".txt") over FTP or HTTP, as set
 * by field 12 of the server's entry in Globals.ServerArray. Each line of that file becomes a row
 * of FileTable, shown through FileView. Deleting rewrites the local record without the ticked
 * lines, deletes each remote file and its ".bmc" companion, uploads the record back and reloads
 * the grid. Every network call is an asynchronous delegate polled with Sleep and DoEvents, so form
 * events can run mid-operation; the Deleting flag coordinates that.
 */
using System;
using System.IO;
using System.Drawing;
using BigMailCmn;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using CyberMint.Logical;

namespace BigMail
{
	/// <summary>
	/// The form relies on gVar being set in the constructor before Load runs, since Load reads
	/// ServerArray and every later step takes paths and page names from it.
	/// </summary>
	public class frmManage : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox txtStatus;
		private System.Windows.Forms.Button btnDelete;
		private System.Windows.Forms.Label lblInfo;
		private System.Windows.Forms.Button btnClose;
		private System.Windows.Forms.DataGrid gridManage;
		private System.Windows.Forms.Label lblUsedSpace;
		private System.Windows.Forms.TextBox txtUsedSpace;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox cmbServer;
		private System.Windows.Forms.Timer timer1;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// True only from the user's confirmation in btnDelete_Click until its finally block;
		/// frmManage_Closing reads it to ask before closing mid-delete.
		/// </summary>
		private bool Deleting;
		private Globals gVar;
		/// <summary>
		/// Columns by position: 0 Select (bool), 1 file name, 2 date, 3 expiry, 4 size, 5
		/// encryption, 6 remote file. The parse in updateGrid and the delete both address columns
		/// by these indexes, so reordering the Columns.Add calls breaks both.
		/// </summary>
		private DataTable FileTable;
		private DataView FileView;
		/// <summary>
		/// FW and HW hold the wrapper created by the latest FTP or HTTP call and are replaced on
		/// each one; Closing calls EndTransfer on whichever is set, and updateGrid reads HW.Status
		/// after a failed HTTP download.
		/// </summary>
		private BigMailCmn.Ftp.ftpSocketsWrap FW;
		private BigMailCmn.Http.httpWrap HW;

		/// <summary>
		/// Globals supplies the server list, the user's email, the temp directory and the remote
		/// folder and page names used throughout the form.
		/// </summary>
		public frmManage(Globals GV)
		{
			InitializeComponent();

			gVar = GV;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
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
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmManage));
			this.btnDelete = new System.Windows.Forms.Button();
			this.cmbServer = new System.Windows.Forms.ComboBox();
			this.txtStatus = new System.Windows.Forms.TextBox();
			this.lblInfo = new System.Windows.Forms.Label();
			this.btnClose = new System.Windows.Forms.Button();
			this.gridManage = new System.Windows.Forms.DataGrid();
			this.lblUsedSpace = new System.Windows.Forms.Label();
			this.txtUsedSpace = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			((System.ComponentModel.ISupportInitialize)(this.gridManage)).BeginInit();
			this.SuspendLayout();
			// 
			// btnDelete
			// 
			this.btnDelete.Image = ((System.Drawing.Image)(resources.GetObject("btnDelete.Image")));
			this.btnDelete.Location = new System.Drawing.Point(8, 264);
			this.btnDelete.Name = "btnDelete";
			this.btnDelete.Size = new System.Drawing.Size(72, 32);
			this.btnDelete.TabIndex = 2;
			this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
			// 
			// cmbServer
			// 
			this.cmbServer.Location = new System.Drawing.Point(64, 40);
			this.cmbServer.Name = "cmbServer";
			this.cmbServer.Size = new System.Drawing.Size(200, 21);
			this.cmbServer.TabIndex = 3;
			this.cmbServer.Text = "Servers";
			this.cmbServer.SelectedIndexChanged += new System.EventHandler(this.cmbServer_SelectedIndexChanged);
			// 
			// txtStatus
			// 
			this.txtStatus.Enabled = false;
			this.txtStatus.Location = new System.Drawing.Point(288, 40);
			this.txtStatus.Name = "txtStatus";
			this.txtStatus.Size = new System.Drawing.Size(144, 20);
			this.txtStatus.TabIndex = 4;
			this.txtStatus.Text = "";
			this.txtStatus.Visible = false;
			// 
			// lblInfo
			// 
			this.lblInfo.Location = new System.Drawing.Point(8, 8);
			this.lblInfo.Name = "lblInfo";
			this.lblInfo.Size = new System.Drawing.Size(392, 16);
			this.lblInfo.TabIndex = 5;
			this.lblInfo.Text = "Select a server from the combo box to view your attachments on that server.";
			// 
			// btnClose
			// 
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnClose.Image = ((System.Drawing.Image)(resources.GetObject("btnClose.Image")));
			this.btnClose.Location = new System.Drawing.Point(624, 264);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(72, 32);
			this.btnClose.TabIndex = 1;
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// gridManage
			// 
			this.gridManage.CaptionVisible = false;
			this.gridManage.DataMember = "";
			this.gridManage.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.gridManage.Location = new System.Drawing.Point(8, 80);
			this.gridManage.Name = "gridManage";
			this.gridManage.Size = new System.Drawing.Size(688, 176);
			this.gridManage.TabIndex = 7;
			// 
			// lblUsedSpace
			// 
			this.lblUsedSpace.Location = new System.Drawing.Point(456, 40);
			this.lblUsedSpace.Name = "lblUsedSpace";
			this.lblUsedSpace.Size = new System.Drawing.Size(144, 16);
			this.lblUsedSpace.TabIndex = 8;
			this.lblUsedSpace.Text = "Space used on this server:";
			// 
			// txtUsedSpace
			// 
			this.txtUsedSpace.Enabled = false;
			this.txtUsedSpace.Location = new System.Drawing.Point(600, 40);
			this.txtUsedSpace.Name = "txtUsedSpace";
			this.txtUsedSpace.Size = new System.Drawing.Size(96, 20);
			this.txtUsedSpace.TabIndex = 9;
			this.txtUsedSpace.Text = "";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 40);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(56, 16);
			this.label1.TabIndex = 10;
			this.label1.Text = "Servers:";
			// 
			// timer1
			// 
			this.timer1.Interval = 10;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// frmManage
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(704, 310);
			this.Controls.Add(this.txtUsedSpace);
			this.Controls.Add(this.txtStatus);
			this.Controls.Add(this.lblUsedSpace);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.gridManage);
			this.Controls.Add(this.btnClose);
			this.Controls.Add(this.lblInfo);
			this.Controls.Add(this.cmbServer);
			this.Controls.Add(this.btnDelete);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MinimumSize = new System.Drawing.Size(540, 250);
			this.Name = "frmManage";
			this.Text = "Manage Attachments";
			this.Resize += new System.EventHandler(this.frmManage_Resize);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.frmManage_Closing);
			this.Load += new System.EventHandler(this.frmManage_Load);
			this.Closed += new System.EventHandler(this.frmManage_Closed);
			((System.ComponentModel.ISupportInitialize)(this.gridManage)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private void frmManage_Load(object sender, System.EventArgs e)
		{
			try
			{
				// Same offsets as frmManage_Resize, so the first layout matches later ones; e.g. a
				// form 400 pixels high gives a grid 239 high and 32-pixel buttons at top 328. The
				// grid width keeps its designer value here.
				gridManage.Height = this.Height - 161;
				btnClose.Left = this.Width - btnClose.Width - 16;
				btnClose.Top = this.Height - btnClose.Height - 40;
				btnDelete.Left = 8;
				btnDelete.Top = this.Height - btnDelete.Height - 40;
				txtUsedSpace.Left = this.Width - txtUsedSpace.Width - 16;
				txtUsedSpace.Top = 40;
				lblUsedSpace.Left = this.Width - lblUsedSpace.Width - 120;
				lblUsedSpace.Top = 40;
				Deleting = false;

				#region Set up the combo box
				// Each entry is a string array whose element 0 is the display name;
				// getServerDetails later finds the entry by matching the combo box text against
				// that element.
				ArrayList SL = gVar.ServerArray;

				foreach (string[] Server in SL)
				{
					cmbServer.Items.Add(Server[0]);
				}
				#endregion

				#region Set up the grid
				FileTable = new DataTable("Files");

				FileTable.Columns.Add("Select", typeof(bool));
				FileTable.Columns.Add("File name");
				FileTable.Columns.Add("Date");
				FileTable.Columns.Add("Expiry");
				FileTable.Columns.Add("Size");
				FileTable.Columns.Add("Encryption");
				FileTable.Columns.Add("Remote file");

				DataSet ds = new DataSet();
				ds.Tables.Add(FileTable);
				gridManage.SetDataBinding(ds, "Files");
				// The style is tied to the table by MappingName "Files"; only the Select column is
				// editable, so ticking boxes is the only change a user can make in the grid.
				DataGridTableStyle TableStyle = new DataGridTableStyle();
				TableStyle.MappingName = "Files";

				DataGridBoolColumn SelectStyle = new DataGridBoolColumn();
				SelectStyle.HeaderText = "Select";
				SelectStyle.MappingName = "Select";
				SelectStyle.AllowNull = false;
				SelectStyle.Width = 40;
				SelectStyle.ReadOnly = false;
				TableStyle.GridColumnStyles.Add(SelectStyle);

				DataGridTextBoxColumn FileNameStyle = new DataGridTextBoxColumn();
				FileNameStyle.MappingName = "File name";
				FileNameStyle.HeaderText = "File name";
				FileNameStyle.Width = 170;
				FileNameStyle.ReadOnly = true;
				TableStyle.GridColumnStyles.Add(FileNameStyle);

				DataGridTextBoxColumn DateStyle = new DataGridTextBoxColumn();
				DateStyle.MappingName = "Date";
				DateStyle.HeaderText = "Date";
				DateStyle.Width = 70;
				DateStyle.ReadOnly = true;
				TableStyle.GridColumnStyles.Add(DateStyle);
				DataGridTextBoxColumn ExpiryStyle = new DataGridTextBoxColumn();
				ExpiryStyle.MappingName = "Expiry";
				ExpiryStyle.HeaderText = "Expiry";
				ExpiryStyle.Width = 70;
				ExpiryStyle.ReadOnly = true;
				TableStyle.GridColumnStyles.Add(ExpiryStyle);

				DataGridTextBoxColumn SizeStyle = new DataGridTextBoxColumn();
				SizeStyle.MappingName = "Size";
				SizeStyle.HeaderText = "Size";
				SizeStyle.Width = 70;
				SizeStyle.ReadOnly = true;
				TableStyle.GridColumnStyles.Add(SizeStyle);
	
				DataGridTextBoxColumn EncryptionStyle = new DataGridTextBoxColumn();
				EncryptionStyle.MappingName = "Encryption";
				EncryptionStyle.HeaderText = "Encryption";
				EncryptionStyle.Width = 60;
				EncryptionStyle.ReadOnly = true;
				TableStyle.GridColumnStyles.Add(EncryptionStyle);

				DataGridTextBoxColumn RemoteFileStyle = new DataGridTextBoxColumn();
				RemoteFileStyle.MappingName = "Remote file";
				RemoteFileStyle.HeaderText = "Remote file";
				RemoteFileStyle.Width = 168;
				RemoteFileStyle.ReadOnly = true;
				TableStyle.GridColumnStyles.Add(RemoteFileStyle);

				gridManage.TableStyles.Add(TableStyle);

				// AllowNew false stops the grid from offering a blank new row; updateGrid rebuilds
				// and rebinds the same kind of view after each load.
				FileView = new DataView(FileTable);
				FileView.AllowNew = false;
				gridManage.DataSource = FileView;
				#endregion

				// Starting the timer here defers choosing the default server until after Load has
				// returned; see timer1_Tick.
				ticks = 0;
				timer1.Enabled = true;
			}
			catch (Exception Ex)
			{
				MessageBox.Show(Ex.Message);
			}
		}

		/// <summary>
		/// Steps run in order: confirm, write the record without the ticked lines to temp.txt,
		/// delete each ticked file and its ".bmc" companion from the server, swap temp.txt in as
		/// the local record, upload it, then reload the grid. Because the record is rewritten
		/// before the server deletes, lines are dropped even for files whose deletion fails; those
		/// names are only reported in a message.
		/// </summary>
		private void btnDelete_Click(object sender, System.EventArgs e)
		{
			// Deleting guards against re-entry. The polling loops below call DoEvents, so the
			// button and the form's Closing event can fire while a delete is still running; a
			// click then leaves the flag to the running delete.
			if (Deleting)
				return;
			try
			{
				if (!Deleting)
				{
					bool Found = false;
					foreach(DataRow row in FileTable.Rows)
					{
						object[] MyRow = row.ItemArray;
						// Select cells are never null (AllowNull is false and every row starts
						// false), so the cell text parses as a bool; the scan stops at the first
						// ticked row.
						if (bool.Parse(MyRow[0].ToString()))
						{
							Found = true;
							break;
						}
					}

					if (Found)
					{
						DialogResult Answer = MessageBox.Show("Are you sure you want to delete the selected files?", "BIGMAIL", MessageBoxButtons.YesNo);

						if (Answer == DialogResult.Yes)
						{
							Deleting = true;
							#region Update user file
							// This is the copy updateGrid downloaded for the selected server, so
							// the delete works against the list last shown rather than a fresh
							// download.
							string LocalPath = gVar.TempDir + gVar.UsersEmail + ".txt";
							string TempFile = gVar.TempDir + "temp.txt";

							ArrayList FilesToDelete = new ArrayList();

							using (StreamReader SR = File.OpenText(LocalPath))
							{
								using (StreamWriter SW =  File.CreateText(TempFile))
								{
									SW.NewLine = "\r\n";
									// The header line, whose text after the last ';' updateGrid
									// reads as a date, is copied unchanged.
									SW.WriteLine(SR.ReadLine());

									// The grid leaves out lines it cannot read, so lines are matched
									// to rows by their remote file, the third field. Each ticked
									// row's line is dropped, and every other line is copied across.
									foreach(DataRow row in FileTable.Rows)
									{
										object[] MyRow = row.ItemArray;
										if (bool.Parse(MyRow[0].ToString()))
										{
											FilesToDelete.Add(MyRow[6]);
										}
									}
									string Line;
									while ((Line = SR.ReadLine()) != null)
									{
										string[] Fields = Line.Split(';');
										// E.g. with "a.zip" ticked, a line "d;30;a.zip;..." has
										// Fields[2] equal to "a.zip" and is left out of temp.txt.
										if (Fields.Length < 3 || !FilesToDelete.Contains(Fields[2]))
										{
											SW.WriteLine(Line);
										}
									}
							
									SW.Close();
								}
								SR.Close();
							}

							#region Delete the selected files from the server

							txtStatus.Visible = true;
							txtStatus.Text = "Deleting files";

							// If the combo text matches no server this is null and the index below
							// throws; the catch then shows the message with temp.txt already
							// written and the local record untouched.
							string[] ServerDetails = getServerDetails(cmbServer.Text);

							ArrayList NoGo = new ArrayList();

							bool Result = false;

							// Any protocol value other than "ftp" or "http" skips both the deletes
							// and the upload, leaving Result false so the check after the upload
							// throws.
							switch (ServerDetails[12])
							{
								case "ftp" :

									FW = new BigMailCmn.Ftp.ftpSocketsWrap();
									BigMailCmn.Ftp.AsyncDelegateFtpDelete FtpDelete;
									
									FtpDelete = new BigMailCmn.Ftp.AsyncDelegateFtpDelete(FW.DeleteFile);

									IAsyncResult PollForCompleteD;
									int FtpMessageD;
								
									foreach(string RemoteFile in FilesToDelete)
									{
										// FTP deletes pass host (field 0), port (field 1), fields
										// 6 and 5, the flag in field 4 and a path of field 3 plus
										// the remote name; the download in updateGrid uses fields
										// 7 to 10 instead.
										PollForCompleteD = FtpDelete.BeginInvoke(ServerDetails[0], int.Parse(ServerDetails[1]), ServerDetails[6], ServerDetails[5], bool.Parse(ServerDetails[4]), ServerDetails[3] + RemoteFile, out FtpMessageD, null, null);

										// Polling with a 1 ms sleep and DoEvents keeps the form
										// painting and lets clicks and Closing run while the
										// delegate works on a pool thread.
										while (!PollForCompleteD.IsCompleted)
										{
											System.Threading.Thread.Sleep(1);
											System.Windows.Forms.Application.DoEvents();
										}

										Result = FtpDelete.EndInvoke(out FtpMessageD, PollForCompleteD);

										if (!Result)
										{
											NoGo.Add(RemoteFile);
										}

										// The companion name swaps the last three characters for
										// "bmc", e.g. "report.zip" becomes "report.bmc"; a name
										// shorter than three characters throws here.
										string BMCFile = RemoteFile.Substring(0, RemoteFile.Length - 3) + "bmc";

										PollForCompleteD = FtpDelete.BeginInvoke(ServerDetails[0], int.Parse(ServerDetails[1]), ServerDetails[6], ServerDetails[5], bool.Parse(ServerDetails[4]), ServerDetails[3] + BMCFile, out FtpMessageD, null, null);

										while (!PollForCompleteD.IsCompleted)
										{
											System.Threading.Thread.Sleep(1);
											System.Windows.Forms.Application.DoEvents();
										}

										Result = FtpDelete.EndInvoke(out FtpMessageD, PollForCompleteD);

										if (!Result)
										{
											NoGo.Add(BMCFile);
										}
									}

									break;

								case "http" :

									HW = new BigMailCmn.Http.httpWrap();
									BigMailCmn.Http.AsyncDelegateHttpDelete HttpDelete;
									
									HttpDelete = new BigMailCmn.Http.AsyncDelegateHttpDelete(HW.DeleteFile);

									IAsyncResult PollForCompleteHD;
									int HttpMessageD;
								
									foreach(string RemoteFile in FilesToDelete)
									{
										// HTTP deletes send the bare remote name to the server URL
										// plus CUploadPage, with no folder prefix.
										PollForCompleteHD = HttpDelete.BeginInvoke(ServerDetails[0] + gVar.CUploadPage, RemoteFile, out HttpMessageD, null, null);

										while (!PollForCompleteHD.IsCompleted)
										{
											System.Threading.Thread.Sleep(1);
											System.Windows.Forms.Application.DoEvents();
										}

										Result = HttpDelete.EndInvoke(out HttpMessageD, PollForCompleteHD);

										if (!Result)
										{
											NoGo.Add(RemoteFile);
										}

										string BMCFile = RemoteFile.Substring(0, RemoteFile.Length - 3) + "bmc";

										PollForCompleteHD = HttpDelete.BeginInvoke(ServerDetails[0] + gVar.CUploadPage, BMCFile, out HttpMessageD, null, null);

										while (!PollForCompleteHD.IsCompleted)
										{
											System.Threading.Thread.Sleep(1);
											System.Windows.Forms.Application.DoEvents();
										}

										Result = HttpDelete.EndInvoke(out HttpMessageD, PollForCompleteHD);

										if (!Result)
										{
											NoGo.Add(BMCFile);
										}
									}

									break;
							}
							#endregion

							// The rewritten record replaces the local copy only after the server
							// deletes; after the Move the last Delete finds no file, and
							// File.Delete does not throw for a missing file.
							File.Delete(LocalPath);
							File.Move(TempFile, LocalPath);
							File.Delete(TempFile);

							#region Upload the new file
							txtStatus.Text = "Saving details";

							switch (ServerDetails[12])
							{
								case "ftp" :
									
									BigMailCmn.Ftp.AsyncDelegateFtpUpload FtpUpload;
									FW = new BigMailCmn.Ftp.ftpSocketsWrap();
									FtpUpload = new BigMailCmn.Ftp.AsyncDelegateFtpUpload(FW.Upload);

									// For FTP the record goes under field 3 plus CDirUsers, the
									// same base folder used by the deletes; HTTP sends only the
									// CDirUsers path.
									string TheFile1 = ServerDetails[3] + gVar.CDirUsers + gVar.UsersEmail + ".txt";

									IAsyncResult PollForCompleteU;
									int FtpMessageU;
								
									PollForCompleteU = FtpUpload.BeginInvoke(ServerDetails[0], int.Parse(ServerDetails[1]), ServerDetails[6], ServerDetails[5], bool.Parse(ServerDetails[4]), LocalPath, TheFile1, false, "", out FtpMessageU, null, null);

									while (!PollForCompleteU.IsCompleted)
									{
										System.Threading.Thread.Sleep(1);
										System.Windows.Forms.Application.DoEvents();
									}

									Result = FtpUpload.EndInvoke(out FtpMessageU, PollForCompleteU);

									break;

								case "http" :
									
									BigMailCmn.Http.AsyncDelegateHttpUpload HttpUpload;
									HW = new BigMailCmn.Http.httpWrap();
									HttpUpload = new BigMailCmn.Http.AsyncDelegateHttpUpload(HW.Upload);

									string TheFile2 = gVar.CDirUsers + gVar.UsersEmail + ".txt";

									IAsyncResult PollForCompleteHU;
									int HttpMessageU;
								
									PollForCompleteHU = HttpUpload.BeginInvoke(ServerDetails[0] + gVar.CUploadPage, LocalPath, TheFile2, false, false, "", out HttpMessageU, null, null);

									while (!PollForCompleteHU.IsCompleted)
									{
										System.Threading.Thread.Sleep(1);
										System.Windows.Forms.Application.DoEvents();
									}

									Result = HttpUpload.EndInvoke(out HttpMessageU, PollForCompleteHU);

									break;
							}

							// Result reflects only the upload, since each earlier assignment is
							// overwritten; a failed upload throws past the NoGo report and the
							// grid reload.
							if (!Result)
							{
								throw new Exception("Could not upload user file");
							}
							if (NoGo.Count > 0)
							{
								MessageBox.Show("Could not delete from the server:\r\n" + String.Join("\r\n", (string[])NoGo.ToArray(typeof(string))), "BIGMAIL");
							}
							#endregion

							// Reloading downloads the record again, so the grid shows what the
							// server now holds.
							updateGrid();
							#endregion
						}
					}
					else
					{
						MessageBox.Show("No files are selected.", "BIGMAIL");
					}
				}
			}
			catch (Exception Ex)
			{
				MessageBox.Show(Ex.Message, "BIGMAIL");
			}
			finally
			{
				// Runs on every exit, including a throw, so a failed delete never leaves later
				// deletes blocked or the close prompt stuck on.
				Deleting = false;
			}
		}

		/// <summary>
		/// Linear search by name: the first entry whose element 0 equals the text wins, and null is
		/// returned when none does.
		/// </summary>
		private string[] getServerDetails(string server)
		{
			ArrayList SL = gVar.ServerArray;

			foreach (string[] Server in SL)
			{
				if (Server[0] == server)
				{
					return Server;
				}
			}

			return null;
		}

		private void cmbServer_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			try
			{
				Application.DoEvents();

				// updateGrid rethrows its failures, and this handler turns them into a message
				// box.
				updateGrid();
			}
			catch (Exception Ex)
			{
				MessageBox.Show(Ex.Message);
			}
		}

		/// <summary>
		/// Downloads the user's record for the server named in the combo box into TempDir and
		/// rebuilds FileTable from it, also filling the used-space box.
		/// </summary>
		private void updateGrid()
		{
			try
			{
				// Update the grid:

				Application.DoEvents();

				// Cleared first so a failed or thrown download never leaves the previous server's
				// rows on screen.
				FileTable.Clear();

				string[] ServerDetails = getServerDetails(cmbServer.Text);
				string MyFileRootName = gVar.UsersEmail;
				string MyFileUsers = MyFileRootName + ".txt";
				string DLRemoteFile = gVar.CDirUsers + MyFileUsers;
				string LocalPath = gVar.TempDir + MyFileUsers;

				txtStatus.Visible = true;
				txtStatus.Text = "Retrieving details...";

				int FtpMessage;
				IAsyncResult PollForComplete;
				bool Result = false;

				switch (ServerDetails[12])
				{
					case "ftp" :

						BigMailCmn.Ftp.AsyncDelegateFtpDownload FtpDownload;
						FW = new BigMailCmn.Ftp.ftpSocketsWrap();
						FtpDownload = new BigMailCmn.Ftp.AsyncDelegateFtpDownload(FW.Download);

						// Only FTP prefixes the path with field 7; HTTP passes the CDirUsers path
						// unchanged to the download page.
						DLRemoteFile = ServerDetails[7] + DLRemoteFile;

						// Beside host and port, the FTP download uses fields 10, 9 and 8, not the
						// 6, 5 and 4 used for deletes and uploads.
						PollForComplete = FtpDownload.BeginInvoke(ServerDetails[0], int.Parse(ServerDetails[1]), ServerDetails[10], ServerDetails[9], bool.Parse(ServerDetails[8]), DLRemoteFile, LocalPath, false, "", out FtpMessage, null, null);

						while (!PollForComplete.IsCompleted)
						{
							System.Threading.Thread.Sleep(1);
							System.Windows.Forms.Application.DoEvents();
						}

						Result = FtpDownload.EndInvoke(out FtpMessage, PollForComplete);

						break;

					case "http" :
						
						BigMailCmn.Http.AsyncDelegateHttpDownload HttpDownload;
						HW = new BigMailCmn.Http.httpWrap();
						HttpDownload = new BigMailCmn.Http.AsyncDelegateHttpDownload(HW.Download);

						int HttpMessage;
									
						PollForComplete = HttpDownload.BeginInvoke(ServerDetails[0] + gVar.CDownloadPage, DLRemoteFile, LocalPath, false, false, "", out HttpMessage, null, null);

						while (!PollForComplete.IsCompleted)
						{
							System.Threading.Thread.Sleep(1);
							System.Windows.Forms.Application.DoEvents();
						}

						Result = HttpDownload.EndInvoke(out HttpMessage, PollForComplete);

						break;
				}

				txtStatus.Visible = false;

				if (Result)
				{
					string FileContents = "";
					using (StreamReader SR = File.OpenText(LocalPath))
					{
						FileContents = SR.ReadToEnd();
						SR.Close();
					}
					string FileTxt = FileContents;
					Logic L = new Logic();
					// The first line is a header; taking it off FileTxt here means the row loop
					// starts at the first file line. Its text after the last ';' is parsed as a
					// date, and a parse failure is ignored.
					string FirstLine = L.nextSubString(ref FileTxt, "\r\n");

					string ExpDate = FirstLine.Substring(FirstLine.LastIndexOf(";") + 1);

					string ExpiryDate = "";
					try
					{
						DateTime EDate = DateTime.Parse(ExpDate);

						if (gVar.Registered == "Licensed")
						{
							int Days = gVar.CPurchasedDays;
							DateTime RDate = EDate.AddDays(Days);
							ExpiryDate = RDate.ToShortDateString();
						}
					}
					catch{}

					FileTable.Clear();

					long SpaceUsed = 0;

					if (FileTxt != "")
					{
						#region Add rows to the grid
						// Each line yields fields in this order: date, expiry, remote file, file
						// name, encryption, size in bytes; the rest of the line is then skipped. A
						// line that throws, e.g. with a non-numeric size, is skipped without
						// adding a row. The loop ends once only line breaks remain.
						do
						{
							try
							{
								DataRow NewRow = FileTable.NewRow();
								NewRow[0] = false;
								NewRow[2] = L.nextSubString(ref FileTxt, ";");
								string Expiry = L.nextSubString(ref FileTxt, ";");
								NewRow[6] = L.nextSubString(ref FileTxt, ";");
								NewRow[1] = L.nextSubString(ref FileTxt, ";");
								NewRow[5] = L.nextSubString(ref FileTxt, ";");
								long Size = long.Parse(L.nextSubString(ref FileTxt, ";"));
								// Integer division truncates, e.g. 5000 bytes shows as 4 kb, and
								// SpaceUsed sums the truncated values, so the total can be below
								// the true size.
								Size = Size / 1024;
								SpaceUsed += Size;
								NewRow[4] = Convert.ToString(Size) + " kb";
								try
								{
									// An expiry that parses as an integer is a day count and gets
									// " days" appended, e.g. "30" shows as "30 days"; any other
									// text is shown as it stands.
									int.Parse(Expiry);
									NewRow[3] = Expiry + " days";
								}
								catch
								{
									NewRow[3] = Expiry;
								}

								FileTable.Rows.Add(NewRow);
								L.nextSubString(ref FileTxt, "\r\n");
							}
							catch
							{
								L.nextSubString(ref FileTxt, "\r\n");
							}
						}while(FileTxt.Replace("\r\n", "") != "");
						#endregion
					}
					else
					{
						txtStatus.Visible = true;
						txtStatus.Text = "No files on this server.";
					}

					txtUsedSpace.Text = SpaceUsed.ToString() + " kb";
					// AcceptChanges marks the loaded rows unchanged, and a new view is bound so
					// the grid shows the rebuilt table.
					FileTable.AcceptChanges();

					FileView = new DataView(FileTable);
					FileView.AllowNew = false;
					gridManage.DataSource = FileView;
				}
				else
				{
					// A server without a record, a failed connection and an unknown protocol all
					// leave Result false; only the HTTP wrapper's Status text separates a
					// connection failure, so FTP failures always show the "no record" message.
					if (ServerDetails[12] == "http" && HW != null && HW.Status == "Could not establish connection")
					{
						MessageBox.Show("Could not establish connection");
					}
					else
					{
						MessageBox.Show("This server has no record for " + MyFileRootName);
					}
					FileTable.Clear();
					txtUsedSpace.Text = "";
				}
			}
			catch (Exception Ex)
			{
				txtStatus.Text = "";
				// The message is rethrown as a new exception for the calling handler to show;
				// txtStatus is blanked first but stays visible.
				throw new Exception(Ex.Message);
			}
		}


		private void btnClose_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// The grid fills the form width less 24 pixels and height less 161; the buttons and
		/// used-space controls stay pinned to the bottom and right edges.
		/// </summary>
		private void frmManage_Resize(object sender, System.EventArgs e)
		{
			try
			{
				Size GridSize = gridManage.Size;
				GridSize.Height = this.Height - 161;
				GridSize.Width = this.Width - 24;
				gridManage.Size = GridSize;
				btnClose.Top = this.Height - btnClose.Height - 40;
				btnClose.Left = this.Width - btnClose.Width - 16;
				btnDelete.Top = this.Height - btnDelete.Height - 40;
				txtUsedSpace.Left = this.Width - txtUsedSpace.Width - 16;
				lblUsedSpace.Left = this.Width - lblUsedSpace.Width - 120;
			}
			catch (Exception Ex)
			{
				MessageBox.Show(Ex.Message);
			}
		}

		private void frmManage_Closed(object sender, System.EventArgs e)
		{
			// The record downloaded by updateGrid and rewritten by a delete is removed when the
			// form closes.
			string LocalPath = gVar.TempDir + gVar.UsersEmail + ".txt";
			if (File.Exists(LocalPath))
			{
				File.Delete(LocalPath);
			}
		}

		private void frmManage_Closing(object sender, CancelEventArgs e)
		{
			// Because the delete loops call DoEvents, this can run mid-delete; answering Yes asks
			// both wrappers to end their transfers and lets pending events run before the close
			// goes ahead.
			if (Deleting)
			{
				DialogResult Answer = MessageBox.Show("BIGMAIL is busy deleting files.\r\nDo you wish to close anyway?", "BIGMAIL", MessageBoxButtons.YesNo);

				if (Answer == DialogResult.Yes)
				{
					if (FW != null)
					{
						FW.EndTransfer();
					}
					if (HW != null)
					{
						HW.EndTransfer();
					}
					Application.DoEvents();
				}
				else
				{
					e.Cancel = true;
					return;
				}
			}
		}

		/// <summary>
		/// Counts timer1 ticks since Load, which resets it to zero.
		/// </summary>
		int ticks;

		private void timer1_Tick(object sender, System.EventArgs e)
		{
			// At the 10 ms interval, the third tick disables the timer and sets the combo box to
			// the default server from Globals; nothing re-enables the timer afterwards.
			ticks++;
			if (ticks > 2)
			{
				timer1.Enabled = false;

				Application.DoEvents();

				cmbServer.Text = gVar.Server;
			}
		}
	}
}
