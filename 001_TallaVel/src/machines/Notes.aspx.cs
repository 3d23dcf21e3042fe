/*
 * Shows a machine's server, name and notes, looked up from the Server and ConfigID query values
 * and HTML-encoded before output.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Hyper.TallaVel;
using Hyper;

public partial class machines_Notes : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
		try
		{
			string serverName = Request.QueryString["Server"];
			string configID = Request.QueryString["ConfigID"];
			spnServer.InnerHtml = HttpUtility.HtmlEncode( serverName );
			VirtualMachine vm = Data.GetMachineInfo( serverName, configID );
			spnMachine.InnerHtml = HttpUtility.HtmlEncode( vm.Name );
			txtNotesValue.Text = HttpUtility.HtmlEncode( vm.Notes );
		}
		catch( Exception ex )
		{
			// Any exception from the lookup shows only the encoded message, and the fields not yet
			// filled stay empty.
			PageError.Text = HttpUtility.HtmlEncode( ex.Message );
		}
    }
}
