/*
 * Lists the known Virtual Servers as a sortable table with one checkbox per server, or a notice
 * when there are none.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Hyper;
using Hyper.TallaVel;

public partial class servers_List : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        VirtualServerList serverList = Data.GetServersInfo();
        string output = "";
        foreach (VirtualServer Server in serverList)
        {
            // Each checkbox is named Server plus the server ID and carries that ID as its value,
            // so a posted form reports each selected server under its own key.
            output += "<tr>" +
                "<td><input type=checkbox name=Server" + Server.ServerID + " value='" + Server.ServerID + "'></td>" +
                "<td>" + Server.Name + "</td>" +
                "<td>" + Server.StateText() + "</td>" +
                "</tr>";
        }

        // Output is still empty only when the list had no servers; the header and Select All
        // footer wrap real rows only.
        if (output != "")
        {
            // The sort classes mark which header columns client script may sort, excluding the
            // checkbox column. Select All calls selectServers with its checked state.
            output =
                "<table  cellpadding=5 cellspacing=0 class='sortable'>" +
                    "<thead>" +
                        "<tr class=serversHeader>" +
                            "<th class=\"sorttable_nosort\">&nbsp;</th>" +
                            "<th class=\"sorttable_sort\">Server Name</th>" +
                            "<th class=\"sorttable_sort\">State</th>" +
                        "</tr>" +
                    "</thead>" +
                    "<tbody>" + output + "</tbody>" +
                    "<tfoot>" +
                        "<tr>" +
                            "<td colspan=3><input type=checkbox name=selectAllServers id=selectAllServers onclick='selectServers(this.checked);'> Select All</td>" +
                        "</tr>" +
                    "</tfoot>" +
                "</table>";
        }
        else
            output = "No servers found";

        Servers.Text = output;
    }
}
