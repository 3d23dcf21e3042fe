/*
 * Shows the worker's timing statistics as an HTML table and lets the user reset them.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Hyper;
using Hyper.TallaVel;

namespace TallaVel.info
{
    public partial class workerStats : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            string output = "<div>Start date: " + Data.TimeStatsStartDate + ", commands processed: " + Data.TimeStatsCommandCount + "</div>" +
                "<table border=1 cellpadding=3>";

            foreach (DictionaryEntry Entry in Data.TimeStats)
            {
                // Each entry's value is a TimeStatInfo, which gives the operation name, Duration
                // and Count for one table row.
                TimeStatInfo info = Entry.Value as TimeStatInfo;
                output +=
                    "<tr>" +
                        "<td>" + info.Operation + "</td>" +
                        "<td>" + info.Duration + "</td>" +
                        "<td>" + info.Count + "</td>" +
                    "</tr>";
            }

            output += "</table>";

            Stats.Text = output;
        }

        protected void ResetStats( object sender, EventArgs e )
        {
            Data.ClearTimeStats();
            // Redirecting after the reset reloads the page with a GET, so the table is built from
            // the cleared stats and a browser refresh does not post the reset again.
            Response.Redirect( Data.VirtualPath + "info/workerStats.aspx" );
        }
    }
}
