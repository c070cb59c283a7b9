#region Using directives

using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Diagnostics;
using System.Collections;
using System.Runtime.InteropServices;

using Extensibility;

using Outlook = Microsoft.Office.Interop.Outlook;
using Office = Microsoft.Office.Interop.Office;
using System.Text;

using BigMailCmn;
using System.Windows.Forms;
using CyberMint.Crypto;
#endregion

namespace BigMail
{
    /// <summary>
    /// The object for implementing an Add-in.
    /// The public class must be named "Connect".
    /// </summary>
    [GuidAttribute("BDD33B5B-BDBF-456C-8B60-B5FD27C8A648"), ProgId("BigMail.Connect")]
    public partial class Connect : IDTExtensibility2
    {
        private Outlook.Application olApp;
        private Outlook.Explorers olExplorers;
        private Outlook.Inspectors olInspectors;
        private ArrayList eventSinks;
        private Office.CommandBars commandBars;
        private Office.CommandBarButton btnSettings;
        private ArrayList mailItems;
        private Outlook.NameSpace olNS;
        private Globals gVar;
        private int ticks = 0;
        private System.Threading.Timer updateTimer;
        private System.Threading.Timer splashTimer;

        /// <summary>
        /// Implements the constructor for the Add-in object.
        /// Place your initialization code within this method.
        /// </summary>
        public Connect()
        {

        }

        /// <summary>
        /// Implements the OnConnection method of the IDTExtensibility2 interface.
        /// Receives notification that the Add-in is being loaded.
        /// </summary>
        /// <param term='application'>
        /// Root object of the host application.
        /// </param>
        /// <param term='connectMode'>
        /// Describes how the Add-in is being loaded.
        /// </param>
        /// <param term='addInInst'>
        /// Object representing this Add-in.
        /// </param>
        /// <seealso class='IDTExtensibility2' />
        public void OnConnection(object application, Extensibility.ext_ConnectMode connectMode, object addInInst, ref Array custom)
        {
            olApp = (Outlook.Application)application;
            // When the add-in is loaded after the host has started, the host never raises
            // OnStartupComplete, so it is called here. This also covers the reconnect done in
            // RegistrationForm_Register.
            if (connectMode != Extensibility.ext_ConnectMode.ext_cm_Startup)
            {
                OnStartupComplete(ref custom);
            }
        }

        /// <summary>
        /// Handles the settings button click.
        /// </summary>
        private void btnSettings_Click(Microsoft.Office.Interop.Office.CommandBarButton barButton, ref bool someBool)
        {
            try
            {
                // Allows only one settings window at a time. ShowDialog blocks until that window
                // closes.
                if (!gVar.SettingsOpen)
                {
                    frmSettings frm = null;
                    using (new EnableThemingInScope(true))
                    {
                        frm = new frmSettings(gVar);
                        frm.CreateControl();
                        frm.ShowDialog();
                    }
                }
                else
                    MessageBox.Show("A settings window is already open.", "BIGMAIL");
            }
            catch (Exception excep)
            {
                MessageBox.Show(excep.Message, "BIGMAIL");
            }
        }

        /// <summary>
        /// Implements the OnDisconnection method of the IDTExtensibility2 interface.
        /// Handles disconnect asynchronously (see OnBeginShutdown).
        /// </summary>
        /// <param term='disconnectMode'>
        /// Describes how the Add-in is being unloaded.
        /// </param>
        /// <param term='custom'>
        /// Array of parameters that are host application specific.
        /// </param>
        /// <seealso class='IDTExtensibility2' />
        public void OnDisconnection(Extensibility.ext_DisconnectMode disconnectMode, ref System.Array custom)
        {
            // On host shutdown the host raises OnBeginShutdown itself. Only other unloads are
            // forwarded here.
            if (disconnectMode != Extensibility.ext_DisconnectMode.ext_dm_HostShutdown)
            {
                OnBeginShutdown(ref custom);
            }
        }

        /// <summary>
        /// Implements the OnAddInsUpdate method of the IDTExtensibility2 interface.
        /// Receives notification when the collection of Add-ins has changed.
        /// </summary>
        /// <param term='custom'>
        /// Array of parameters that are host application specific.
        /// </param>
        /// <seealso class='IDTExtensibility2' />		
        public void OnAddInsUpdate(ref System.Array custom)
        {
        }

        /// <summary>
        /// Implements the OnStartupComplete method of the IDTExtensibility2 interface.
        /// </summary>
        /// <param term='custom'>
        /// Array of parameters that are host application specific. 
        /// </param>
        /// <seealso class='IDTExtensibility2' />
        public void OnStartupComplete(ref System.Array custom)
        {
            try
            {
                olExplorers = olApp.Explorers;
                olInspectors = olApp.Inspectors;

                // With no explorer or inspector window open, all setup is skipped and gVar stays
                // null.
                if (olExplorers.Count > 0 || olInspectors.Count > 0)
                {
                    // gVar must exist before loadRegistry runs, because loadRegistry writes into
                    // it.
                    gVar = new Globals();
                    olNS = olApp.GetNamespace("MAPI");
                    eventSinks = new ArrayList();
                    mailItems = new ArrayList();

                    loadRegistry();

                    // Only these two exact values start normally. Any other value, including null,
                    // shows the registration form instead.
                    switch (gVar.Registered)
                    {
                        case "Freeware":
                            HandleStartUp();
                            break;
                        case "Licensed":
                            HandleStartUp();
                            break;
                        default:
                            using (new EnableThemingInScope(true))
                            {
                                frmRegistration frmReg = new frmRegistration(gVar);
                                frmReg.CreateControl();
                                frmReg.Register += new RegisterEventHandler(RegistrationForm_Register);
                                // Shown non-modally so the host's startup is not blocked while the
                                // user registers.
                                frmReg.Show();
                            }
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("Error loading BIGMAIL: " + e.Message, "BIGMAIL");
            }
        }

        /// <summary>
        /// Handles registration form event
        /// </summary>
        /// <param name="source">Event source</param>
        private void RegistrationForm_Register(Object source)
        {
            Microsoft.Office.Interop.Office.COMAddIn ca;
            object strConnect = "BigMail.Connect";

            // Disconnecting and reconnecting reloads the add-in. The reconnect arrives with a
            // non-startup mode, so OnConnection runs OnStartupComplete again and the registration
            // state is read afresh.
            ca = olApp.COMAddIns.Item(ref strConnect);
            ca.Connect = false;
            // Lets the disconnect be processed before the add-in is connected again.
            Application.DoEvents();
            ca.Connect = true;
        }

        /// <summary>
        /// Implements the Explorer close event
        /// </summary>
        private void Explorer_Close()
        {
            // The closing explorer is still counted while this runs, so a count of 1 means it is
            // the last one.
            if (olApp.Explorers.Count <= 1 && olApp.Inspectors.Count == 0)    //no explorers remaining
            {
                HandleShutdown();
            }
        }

        /// <summary>
        /// Implements the function to handle an Inspector close event
        /// </summary>
        private void Inspector_Close()
        {
            try
            {
                int nExpCount = olApp.Explorers.Count;
                int nInsCount = olApp.Inspectors.Count;

                // As with explorers, the closing inspector is still counted, hence <= 1.
                if (nExpCount == 0 && nInsCount <= 1)    //no explorers remaining
                    HandleShutdown();
            }
            catch (Exception excep)
            {
                MessageBox.Show(excep.Message, "BIGMAIL");
            }
        }

        /// <summary>
        /// Implements the function to handle add-in shut down gracefully
        /// </summary>
        private void HandleShutdown()
        {
            // Any exception ends the method quietly, and the remaining steps are skipped.
            try
            {
                olApp = null;
                olNS = null;
                olInspectors = null;
                olExplorers = null;
                eventSinks.Clear();
                eventSinks = null;
                mailItems.Clear();
                mailItems = null;
                btnSettings.Delete(System.Reflection.Missing.Value);
                btnSettings = null;
                commandBars = null;
                gVar = null;
                updateTimer = null;
                // Collecting and waiting for finalizers releases the COM wrappers for the
                // references cleared above.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                // Each Outlook that shows a main window is asked to close it, as a user would, so
                // it can save its work and end by itself; none is terminated.
                Process[] processes = Process.GetProcessesByName("OUTLOOK");
                foreach (Process instances in processes)
                {
                    if (instances.MainWindowHandle != IntPtr.Zero)
                        instances.CloseMainWindow();
                }
            }
            catch (Exception)
            {
                return;
            }
        }

        /// <summary>
        /// Implements the OnBeginShutdown method of the IDTExtensibility2 interface.
        /// Receives notification that the Add-in is being unloaded.
        /// </summary>
        /// <param term='custom'>
        /// Array of parameters that are host application specific.
        /// </param>
        /// <seealso class='IDTExtensibility2' />
        public void OnBeginShutdown(ref System.Array custom)
        {
        }

        /// <summary>
        /// Implements the function to handle the add-in when an attachment has been added to an olMail item
        /// </summary>
        /// <param name="attachment">Attachment addition event parameters</param>
        private void mail_AttachmentAdd(Outlook.Attachment attachment)
        {
            string filePath = "";
            try
            {
                // Only the file name is kept. It is joined to TempDir by plain concatenation, so
                // TempDir must end with a separator; for example "C:\Temp\" + "a.doc".
                if (!Directory.Exists(gVar.TempDir))
                    Directory.CreateDirectory(gVar.TempDir);
                string fileName = Path.GetFileName(attachment.FileName);
                filePath = gVar.TempDir + fileName;
                attachment.SaveAsFile(filePath);
                string content = isBmc(filePath);
                int startTime = Environment.TickCount;

                // Packages are never offered for packing again. A set Attached flag swallows one
                // add event, and both else branches reset it.
                if (content == null && !gVar.Attached)
                {
                    if (ticks == 0 || startTime - ticks > 50)
                    {
                        // "None" turns the offer off, and "All" offers it for every attachment.
                        // Otherwise the size in whole KiB must exceed Threshold. For example, with
                        // Threshold "500", a 614400-byte file gives 600 and is offered, while
                        // 513000 bytes gives 500 and is not. A non-numeric Threshold makes
                        // long.Parse throw, and the message box below reports it.
                        if (gVar.Useage != "None")        //size based encryption
                        {
                            long fileSize = long.Parse(gVar.Threshold);
                            attachment.SaveAsFile(filePath);
                            FileInfo attFile = new FileInfo(filePath);
                            long size = attFile.Length;
                            if (((size / 1024) > fileSize) || (gVar.Useage == "All"))
                            {
                                // Assumes the attachment belongs to the item in the active
                                // inspector. A non-mail item makes the cast throw, which is caught
                                // below.
                                Outlook.MailItem olMail = (Outlook.MailItem)olApp.ActiveInspector().CurrentItem;
                                gVar.OlApp = olApp;
                                gVar.MailItem = olMail;
                                gVar.Attachment = attachment;
                                // Controls created inside this scope get visual styles, so
                                // CreateControl has to run inside it.
                                using (new EnableThemingInScope(true))
                                {
                                    frmAttachment frmMyAttach = new frmAttachment(gVar);
                                    frmMyAttach.CreateControl();
                                    frmMyAttach.Show();
                                }
                            }
                            else
                            {
                                // The temporary copy is removed only when no offer is made. When
                                // the form is shown, the file is left in place for the form.
                                if (File.Exists(filePath))
                                    File.Delete(filePath);
                            }
                        }
                    }
                    else
                        gVar.Attached = false;
                }
                else
                {
                    gVar.Attached = false;
                }
            }
            catch (Exception excep)
            {
                MessageBox.Show(excep.Message, "BIGMAIL");
            }
        }

        /// <summary>
        /// Handles attachment save event
        /// </summary>
        /// <param name="Attachment">Attachment save event parameters</param>
        /// <param name="Cancel">Cancel flag</param>
        private void itemEvents_BeforeAttachmentSave(Outlook.Attachment Attachment, ref bool Cancel)
        {
        }

        /// <summary>
        /// Implements the function to handle the add-in when an attachment has been opened on an olMail item
        /// </summary>
        /// <param name="attachment">Attachment open event parameters</param>
        private void mail_AttachmentRead(Outlook.Attachment attachment)
        {
            try
            {
                if (!Directory.Exists(gVar.TempDir))
                    Directory.CreateDirectory(gVar.TempDir);
                string fileName = Path.GetFileName(attachment.FileName);
                string filePath = gVar.TempDir + fileName;

                attachment.SaveAsFile(filePath);
                string content = isBmc(filePath);
                // Only a recognised package opens the receive form, which gets both the saved path
                // and the decrypted text.
                if (content != null)
                {
                    Outlook.MailItem olMail = (Outlook.MailItem)olApp.ActiveInspector().CurrentItem;
                    gVar.MailItem = olMail;
                    gVar.Attachment = attachment;
                    using (new EnableThemingInScope(true))
                    {
                        frmReceive frmUnZip = new frmReceive(filePath, content, gVar);
                        frmUnZip.CreateControl();
                        frmUnZip.Show();
                    }
                }
            }
            catch (Exception excep)
            {
                MessageBox.Show(excep.Message, "BIGMAIL");
            }
        }

        /// <summary>
        /// Implements the function to check the header of the file if its a Bmc
        /// </summary>
        /// <param name="FilePath">Path to file being checked</param>
        /// <returns></returns>
        private string isBmc(String FilePath)
        {
            try
            {
                string fileType = Path.GetExtension(FilePath);
                // The extension check is case-sensitive, so ".BMC" is not recognised.
                if (fileType != ".bmc")
                {
                    return null;
                }

                FileInfo fileInfo = new FileInfo(FilePath);

                // Files larger than 1024 bytes are never treated as packages, which keeps this
                // check cheap for ordinary attachments.
                if (fileInfo.Length > 1024)
                    return null;

                byte[] buffer;
                using (FileStream fileStrm = File.OpenRead(FilePath))
                {
                    // send the data through the decryption
                    buffer = new byte[fileStrm.Length];
                    fileStrm.Read(buffer, 0, (int)fileStrm.Length);
                    fileStrm.Close();
                }
                CryptoWrap tempCw = new CryptoWrap();
                // The algorithm and key names must match the ones used when packages are produced,
                // or the header test fails.
                byte[] enResContent = tempCw.Decrypt(buffer, "Rijndael", "Bmc_Rij");
                UTF8Encoding enc = new UTF8Encoding();
                string fileContent = enc.GetString(enResContent);

                // Decrypted text shorter than 7 characters makes Substring throw, and the catch
                // below turns that into null.
                string fileHeader = fileContent.Substring(0, 7);                
                if (fileHeader == "BigMail")
                {
                    return fileContent;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception)
            {
                // Any failure means "not a package". Callers treat null as an ordinary attachment.
                return null;
            }
        }

        /// <summary>
        /// Handles update check on timer tick event
        /// </summary>
        /// <param name="state"></param>
        private void checkUpdate(object state)
        {
            try
            {
                // AutoUpdate is stored as text and must parse as "True" or "False". Anything else
                // throws and is swallowed, so no update runs. Updating prevents a second run from
                // starting while one is in progress.
                if (bool.Parse(gVar.AutoUpdate) && !gVar.Updating)
                {
                    frmUpdate frm = new frmUpdate(gVar);
                    try
                    {
                        frm.runUpdate(true);
                    }
                    catch
                    {
                        frm.Close();
                    }
                }
            }
            catch { }
        }

        #region Registry Loader
        /// <summary>
        /// Implements the function to load the users registry and dynamically generate if not exists
        /// </summary>
        private void loadRegistry()
        {
            Settings regObj = new Settings();
            try
            {
                string versionKey;
                Assembly asy = Assembly.GetExecutingAssembly();
                string vr = asy.FullName;
                string Manifest = vr.Substring(vr.IndexOf("Version=") + 8);
                Manifest = Manifest.Substring(0, Manifest.IndexOf(","));
                gVar.BigmailVersion = Manifest;
                gVar.OutlookVersion = olApp.Version.Substring(0, olApp.Version.IndexOf("."));

                versionKey = regObj.getSetting("Registration");
                if (versionKey == "" || versionKey == null)
                {
                    gVar.RegistrationCode = "";
                    gVar.UsersEmail = "";
                }
                else
                {
                    // The email is read only when a registration code exists. Otherwise both
                    // values are blanked together.
                    string usrMail = regObj.getSetting("Email");
                    if (usrMail == "" || usrMail == null)
                        gVar.UsersEmail = "";
                    else
                        gVar.UsersEmail = usrMail;

                    gVar.RegistrationCode = versionKey;
                }

                //Initialise registry with defaults
                SettingsInit init = new SettingsInit();
                // Runs after the registration values are set, and fills any settings that are
                // still absent with defaults.
                init.Initialise(gVar);
            }
            catch (Exception e)
            {
                // Only the message survives. The original exception type and stack are lost before
                // OnStartupComplete shows it.
                throw new Exception(e.Message);
            }
        }
        #endregion

        /// <summary>
        /// Displays splash screen
        /// </summary>
        private void showSplash()
        {
            try
            {
                if (gVar.Splash)    //create splash screen
                {
                    SplashScreen.ShowSplashScreen();
                    Application.DoEvents();
                    // A period of Infinite makes this a one-shot timer that fires once, after 3000
                    // ms.
                    splashTimer = new System.Threading.Timer(new TimerCallback(hideSplash), null, 3000, System.Threading.Timeout.Infinite);
                }
            }
            catch 
            { 
                /* Ignore */
            }
        }

        /// <summary>
        /// Hides splashscreen
        /// </summary>
        /// <param name="state"></param>
        private void hideSplash(System.Object state)
        {
            try
            {
                // Runs on a thread-pool thread. Errors are ignored so that a splash failure never
                // affects the add-in.
                SplashScreen.CloseForm();
            }
            catch 
            { 
                /* Ignore*/ 
            }
        }
    }
}
