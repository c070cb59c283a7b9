using System;
using System.Reflection;
using System.Threading;

using Outlook = Microsoft.Office.Interop.Outlook;
using Office = Microsoft.Office.Interop.Office;

namespace BigMail
{
	public partial class Connect
	{
		/// <summary>
		/// Starts a registered add-in: the BIGMAIL button, the window and mail events, the splash
		/// screen and the update check.
		/// </summary>
		private void HandleStartUp()
		{
			Outlook.Explorer explorer = olApp.ActiveExplorer();
			if (explorer != null)
			{
				commandBars = explorer.CommandBars;
				btnSettings = (Office.CommandBarButton)commandBars["Standard"].Controls.Add(Office.MsoControlType.msoControlButton, Missing.Value, Missing.Value, Missing.Value, true);
				btnSettings.Caption = "BIGMAIL";
				btnSettings.Style = Office.MsoButtonStyle.msoButtonCaption;
				btnSettings.Click += new Office._CommandBarButtonEvents_ClickEventHandler(btnSettings_Click);
			}

			foreach (Outlook.Explorer exp in olExplorers)
			{
				((Outlook.ExplorerEvents_10_Event)exp).Close += new Outlook.ExplorerEvents_10_CloseEventHandler(Explorer_Close);
			}
			((Outlook.InspectorsEvents_Event)olInspectors).NewInspector += new Outlook.InspectorsEvents_NewInspectorEventHandler(Inspectors_NewInspector);
			foreach (Outlook.Inspector inspector in olInspectors)
			{
				Inspectors_NewInspector(inspector);
			}

			showSplash();
			updateTimer = new System.Threading.Timer(new TimerCallback(checkUpdate), null, 30000, System.Threading.Timeout.Infinite);
		}

		/// <summary>
		/// Hooks the close event of every inspector, and the attachment events of the mail it
		/// shows. The mail and its event sink are kept so the hooks stay alive.
		/// </summary>
		private void Inspectors_NewInspector(Outlook.Inspector inspector)
		{
			((Outlook.InspectorEvents_10_Event)inspector).Close += new Outlook.InspectorEvents_10_CloseEventHandler(Inspector_Close);
			Outlook.MailItem mail = inspector.CurrentItem as Outlook.MailItem;
			if (mail != null)
			{
				Outlook.ItemEvents_10_Event itemEvents = (Outlook.ItemEvents_10_Event)mail;
				itemEvents.AttachmentAdd += new Outlook.ItemEvents_10_AttachmentAddEventHandler(mail_AttachmentAdd);
				itemEvents.AttachmentRead += new Outlook.ItemEvents_10_AttachmentReadEventHandler(mail_AttachmentRead);
				itemEvents.BeforeAttachmentSave += new Outlook.ItemEvents_10_BeforeAttachmentSaveEventHandler(itemEvents_BeforeAttachmentSave);
				mailItems.Add(mail);
				eventSinks.Add(itemEvents);
			}
		}
	}
}
