/*
 * Reports whether VMRC is enabled on the server named by the ServerName query value, after queuing
 * a DiscoverServer command. When VMRC is disabled, rcButton is changed to call enableVMRC with the
 * encoded server name and relabeled "Enable VMRC". When it is enabled, the button keeps whatever
 * its markup defines.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;


using Hyper;
using Hyper.TallaVel;
using TallaVel.controls;

/// <summary>
/// Summary description for RemoteControl.
/// </summary>
public class servers_RemoteControl : Page
{
   protected HtmlGenericControl spnServer;
   protected HtmlGenericControl divServerName;
   protected Literal Message;
   protected DialogButton rcButton;

   protected void Page_Load(object sender, System.EventArgs e)
   {
      String ServerName;
      Hyper.TallaVel.VirtualServer Server;
      string sMessage;

      ServerName = Request.QueryString["ServerName"];
      divServerName.InnerHtml = HttpUtility.HtmlEncode(ServerName);

      Data.PushCommand(new WorkerCommand(WorkerCommandCode.DiscoverServer, ServerName));

      Server = Data.GetServerInfo(ServerName);
      // Both messages embed the HTML-encoded name, because a Literal writes its text into the page
      // as markup.
      if (Server.VMRCEnabled == true)
      {
         sMessage = "VMRC is enabled on server " + HttpUtility.HtmlEncode(ServerName) + ". You can remote control machines on this server.";
      }
      else
      {
			sMessage = "VMRC is disabled on server " + HttpUtility.HtmlEncode(ServerName) + ". You can't remote control machines on this server.<br/> Enable VMRC to allow connections with virtual machines.";
			// The name is JavaScript-encoded first and then attribute-encoded, the same way as on
			// the reconnect page.
			rcButton.OnClick = "enableVMRC( '" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(ServerName)) + "' )";
			rcButton.Caption = "Enable VMRC";
      }

      Message.Text = sMessage;
   }
}
