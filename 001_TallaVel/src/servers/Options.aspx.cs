/*
 * Fills the options page for the server named by the ServerName query value. It loads the stored
 * server info, queues a DiscoverServer command and shows the ISO path. It then warns when more
 * servers are registered than Data.License.ServerLimit allows. The account section is prefilled
 * from the stored login, and its fields are disabled when the global account applies.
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
/// Summary description for Options.
/// </summary>
public class servers_Options : Page
{
   protected HtmlGenericControl divServerName;
   protected Literal LicenseLimits;
   protected Literal ISOPathContent;
   protected DialogButton SaveSettings;
   protected DialogButton RescanVMs;
   protected DialogButton btnDelete;
   protected DialogButton btnCreate;
   protected HtmlInputRadioButton accountGlobal;
   protected HtmlInputRadioButton accountServer;
   protected HtmlInputText login;
   protected HtmlInputText domain;
   protected HtmlInputPassword password;
   protected DialogButton btnSetAccount;

   protected void Page_Load(object sender, System.EventArgs e)
   {
      string ServerName = Request.QueryString["ServerName"];
		
		Hyper.TallaVel.VirtualServer Server = Data.GetServerInfo(ServerName);
      // Server was read before this command is queued, so the page shows the info already stored.
      Data.PushCommand(new WorkerCommand(WorkerCommandCode.DiscoverServer, ServerName));

      divServerName.InnerHtml = "Server: " + HttpUtility.HtmlEncode(ServerName);

      ISOPathContent.Text = Server.ISOPath;

      VirtualServerList Servers = Data.GetServersInfo();
      // The warning appears only when the count exceeds the limit: a limit of 3 with 4 servers
      // warns, while 3 servers does not.
      if (Data.License.ServerLimit < Servers.Count)
      {
         LicenseLimits.Text = LicenseLimits.Text.Replace("[Warning]", "You have " + Servers.Count + " servers registered with TallaVel, but your license allows only " + Data.License.ServerLimit + " servers. Please remove some servers.");
         LicenseLimits.Visible = true;
      }

      login.Value = Server.Login;
      domain.Value = Server.Domain;
      // The stored password is never sent back to the page, so the field is always blank.
      password.Value = "";

      // An empty stored login means the global account is in use, and the per-server fields are
      // disabled to match.
      accountGlobal.Checked = Server.Login == "";
      accountServer.Checked = !accountGlobal.Checked;

      login.Disabled = accountGlobal.Checked;
      domain.Disabled = accountGlobal.Checked;
      password.Disabled = accountGlobal.Checked;
   }
}
