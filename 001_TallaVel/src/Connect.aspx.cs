/*
 * Gates application startup behind a static lock. If Data reports ready, the page sends the
 * browser to default.aspx. Otherwise it shows a waiting message that reloads itself, works out the
 * application's URL path and physical path, stores both in Data and calls Data.Init. Every request
 * ends by writing a log entry. ShowServerVariables dumps every request server variable into the
 * response.
 */
using System;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Hyper;
using Hyper.TallaVel;

public class Connect : System.Web.UI.Page
{
    protected HtmlForm form1;
    protected HtmlGenericControl divMain;

    private static readonly object SyncRoot = new object();

    protected void Page_Load( object sender, EventArgs e )
    {
        // The static lock serializes the readiness check, path setup and Init call across all
        // concurrent requests to this page.
        lock ( SyncRoot )
        {

            if ( Data.Ready() )
            {
                divMain.InnerHtml = "Application loaded<br>Returning to site..<script>document.location.href=\"default.aspx\"</script>";
            }
            else
            {
                // The script reloads the page after 3000 ms, so the browser keeps polling until
                // Ready returns true.
                divMain.InnerHtml = "Initializing application<br>Please wait..<script>setTimeout( 'document.location.reload()', 3000 )</script>";

                // Get the relative path to the virtual server application
                string VPath = HttpContext.Current.Request.ServerVariables[ "SCRIPT_NAME" ];
                    // The match ignores case. For example, SCRIPT_NAME "/app/Connect.aspx" gives
                    // index 5, and VPath becomes "/app/".
                    int index = VPath.IndexOf( "connect.aspx", StringComparison.CurrentCultureIgnoreCase );
                    if ( index < 0 )
                        throw new Exception("Expected connect.aspx in URL");

                    VPath = VPath.Substring( 0, index );

                // Get the physical path to the virtual server application
                string PPath = Path.GetFullPath( System.Web.HttpContext.Current.Request.ServerVariables[ "APPL_PHYSICAL_PATH" ] + ".." + Path.DirectorySeparatorChar );

                // URL path, physical file path
                Data.VirtualPath = VPath;
                Data.PhysicalPath = PPath;

                // Start the main loading procedure
                Data.Init();

            }
            Log.Add( "connection check complete" );
        }
    }

    /// <summary>
    /// Keys are written raw, while each of their values is HTML-encoded and numbered from 0.
    /// </summary>
    protected void ShowServerVariables()
  {
    foreach (string key in Request.ServerVariables.AllKeys) {
      Response.Write("Key: " + key + "<br>");
      string[] values = Request.ServerVariables.GetValues(key);
      for (int i = 0; i < values.Length; i++) {
        Response.Write("Value " + i + ": " + Server.HtmlEncode(values[i]) + "<br>");
      }
    }
  }
}
