/*
 * Shows the configuration page for one virtual machine, identified by the ServerName and ConfigID
 * query values. It queues a DiscoverServer worker command for the server and shows the encoded
 * server name. Then, while impersonating for that server, it opens a server connection and looks
 * up the machine by ConfigID. Impersonation is undone in a finally block. The many control fields
 * are page controls bound from the markup.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using Microsoft.VirtualServer.Interop;

using Hyper.TallaVel;

using System.Security.Principal;

public class machines_Configuration : System.Web.UI.Page
{
    protected HtmlGenericControl divServerName;
    protected HtmlInputCheckBox cbVSScriptsEnabled;
    protected HtmlInputCheckBox cbVMScriptsEnabled;
    protected global::TallaVel.controls.DialogButton SaveEnabledButton;
    protected HtmlTextArea VirtualServerStarted;
    protected HtmlTextArea VirtualServerStopped;
    protected HtmlTextArea VirtualMachineLaunched;
    protected HtmlTextArea VirtualMachineStateRestored;
    protected HtmlTextArea VirtualMachineStateSaved;
    protected HtmlTextArea VirtualMachineTurnedOff;
    protected HtmlTextArea VirtualMachineTurnedOffByGuest;
    protected HtmlTextArea VirtualMachineReset;
    protected HtmlTextArea VirtualMachineNoHeartbeat;
    protected HtmlTextArea VirtualMachineProcessorError;
    protected HtmlTextArea VirtualMachineHostDiskSpaceWarning;
    protected HtmlTextArea VirtualMachineHostDiskSpaceError;
    protected global::TallaVel.controls.DialogButton SaveScriptsButton;

    protected void Page_Load( object sender, EventArgs e )
    {

        // Both values come straight from the query string and are passed on as read.
        string serverName = Request.QueryString[ "ServerName" ];
        string ConfigID = Request.QueryString[ "ConfigID" ];

        Data.PushCommand( new WorkerCommand( WorkerCommandCode.DiscoverServer, serverName ) );

        // HtmlEncode keeps characters in the query value from being treated as markup.
        divServerName.InnerHtml = "Machine: " + HttpUtility.HtmlEncode( serverName );

        // Impersonate fills the context and token through ref, and the same variables are handed
        // back to StopImpersonating.
        WindowsImpersonationContext ImpoContext = null;
        IntPtr Token = IntPtr.Zero;
        Data.Impersonate( serverName, ref ImpoContext, ref Token );
        try
        {

            // Open the server connection
            IVMVirtualServer VS = Data.GetServerConnection( serverName );

            // Get a machine object
            Data.GetServerMachine( VS, ConfigID );

        }
        finally
        {
            // Placed in finally so impersonation ends even if opening the connection or the
            // machine lookup throws.
            Data.StopImpersonating( ref ImpoContext, ref Token );
        }
    }
}
