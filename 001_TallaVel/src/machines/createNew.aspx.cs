/*
 * Fills the NetworkAdapter drop-down for the new-machine page. It adds a "Not connected" entry
 * with an empty value, then one entry per virtual network on the named server. Each network entry
 * uses the network name as both text and value. The server is queried while impersonating, and
 * impersonation is reverted in finally.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using Hyper.TallaVel;
using Microsoft.VirtualServer.Interop;
using System.Security.Principal;

public class machines_createNew : System.Web.UI.Page
{
    protected Literal TitleText;
    protected Literal BusinessViewID;
    protected HtmlSelect NetworkAdapter;
    protected global::TallaVel.controls.DialogButton Cancel;
    protected global::TallaVel.controls.DialogButton Next;

    protected void Page_Load( object sender, EventArgs e )
    {

        string serverName = Request.QueryString[ "ServerName" ];
        WindowsImpersonationContext ImpoContext = null;
        IntPtr Token = IntPtr.Zero;
        Data.Impersonate( serverName, ref ImpoContext, ref Token );
        try
        {
            // The empty value stands for no network, and adding it first makes it the default
            // selection.
            NetworkAdapter.Items.Add( new System.Web.UI.WebControls.ListItem( "Not connected", "" ) );

            IVMVirtualServer VS = Data.GetServerConnection( serverName );
            foreach ( IVMVirtualNetwork Net in VS.VirtualNetworks )
            {
                NetworkAdapter.Items.Add( new System.Web.UI.WebControls.ListItem( Net.Name, Net.Name ) );
            }
        }
        finally
        {
            Data.StopImpersonating( ref ImpoContext, ref Token );
        }

    }
}
