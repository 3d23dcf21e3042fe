/*
 * Shows the reconnect page for the server named by the Server query value. It queues a
 * DiscoverServer command and wires the Reconnect and Delete buttons to client-side functions that
 * receive the server name. If a connect error is stored, it shows a friendly version of it. The
 * account fields are prefilled the same way as on the options page: an empty login selects the
 * global account and disables the login, domain and password inputs.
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
/// Summary description for Reconnect.
/// </summary>
public class servers_Reconnect : Page
{
	protected HtmlGenericControl divServerName;
	protected HtmlGenericControl spnServerName;
	protected Literal litError;
	protected DialogButton btnReconnect;
	protected DialogButton btnDelete;
	protected HtmlInputRadioButton accountGlobal;
	protected HtmlInputRadioButton accountServer;
	protected HtmlInputText login;
	protected HtmlInputText domain;
	protected HtmlInputPassword password;
	protected DialogButton btnSetAccount;
	
	protected void Page_Load(object sender, System.EventArgs e)
	{
      string ServerName = Request.QueryString["Server"];
		
      divServerName.InnerHtml = "Server: " + HttpUtility.HtmlEncode(ServerName);

      Data.PushCommand(new WorkerCommand(WorkerCommandCode.DiscoverServer, ServerName));

      // The name is JavaScript-string-encoded so quotes in it cannot end the quoted argument, and
      // the result is then attribute-encoded for the markup around the handler. Ending with
      // "return false" stops the button's default action.
      btnReconnect.OnClick = "reconnectServerClick( '" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(ServerName)) + "' ); return false;";
      btnDelete.OnClick = "deleteServerClick( '" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(ServerName)) + "' ); return false;";

		spnServerName.InnerHtml = HttpUtility.HtmlEncode(ServerName);
		
      Hyper.TallaVel.VirtualServer Server = Data.GetServerInfo(ServerName);

      // An empty ConnectError means the last connection succeeded, so no error block is written.
      if (Server.ConnectError != "")
      {
         litError.Text = "<div class='messageError' style='font-weight: bold;'>Error: " + Hyper.TallaVel.Data.FriendlyConnectError(Server.ConnectError, Server.Name);
      }

      login.Value = Server.Login;
      domain.Value = Server.Domain;
      password.Value = "";

		Hyper.Log.Add("Login: '" + Server.Login + "'");

      accountGlobal.Checked = Server.Login == "";
      accountServer.Checked = !accountGlobal.Checked;

      login.Disabled = accountGlobal.Checked;
      domain.Disabled = accountGlobal.Checked;
      password.Disabled = accountGlobal.Checked;

	}
}
