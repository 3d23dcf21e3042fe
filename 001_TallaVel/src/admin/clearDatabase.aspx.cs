/*
 * Queues a ClearDatabase command, tagged with the session ID, every time the page loads; the page
 * itself only queues it.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Hyper.TallaVel;

public partial class admin_clearDatabase : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        Data.PushCommand( new WorkerCommand( WorkerCommandCode.ClearDatabase, "" ), Session.SessionID );
    }
}
