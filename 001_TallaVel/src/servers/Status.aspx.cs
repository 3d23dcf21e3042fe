/*
 * Builds a server's status page as HTML strings appended to four page controls. It looks up the
 * server's info and queues a DiscoverServer command. It then writes a table of its machines,
 * showing each machine's state icon and small CPU, heartbeat and memory graphs. Next comes a
 * layout holding large CPU and memory graphs for virtual machines, other processes and the total,
 * beside the server's hard disk section. Last, it lists the server's recent events in reverse list
 * order. Data supplies the server info, counter graph HTML, drive HTML and event list.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Diagnostics;

using Hyper;
using Hyper.TallaVel;

public class servers_Status : System.Web.UI.Page
{
    protected HtmlGenericControl divServerName;
    protected HtmlGenericControl ServerStatus;
    protected HtmlGenericControl Machines;
    protected HtmlGenericControl ServerEvents;

    protected void Page_Load( object sender, EventArgs e )
    {
        string ServerName = Request.QueryString[ "ServerName" ];
        VirtualServer Server = Data.GetServerInfo( ServerName );

        divServerName.InnerHtml = "Server: " + HttpUtility.HtmlEncode( ServerName );

        // The command is only queued here, and the tables below are built from the Server object
        // fetched above.
        Data.PushCommand( new WorkerCommand( WorkerCommandCode.DiscoverServer, ServerName ) );

        // Cleared first because the rows below are appended with +=.
        Machines.InnerHtml = "";
        if ( Server.Machines.Count == 0 )
        {
            Machines.InnerHtml = "None";
        }
        else
        {
            // With fixed layout, the first column (Name) takes whatever width the five sized
            // columns leave. The six col elements match the six header cells.
            Machines.InnerHtml += "<table border=0 cellpadding=5 cellspacing=0 class='detailsTable' style='table-layout: fixed;' id='machinesTable'>" +
                                  "<col><col width='52px'><col width='80px'>" +
                                  "<col width='140px'><col width='140px'><col width='140px'>"+
                                  "<tr class='head'><td>Name</td><td>State</td><td>Running time</td><td>Heartbeat</td><td>CPU</td><td>RAM</td></tr>";
            foreach ( VirtualMachine Machine in Server.Machines )
            {
        
                // These defaults stay for every state other than running.
                string cpuText = "Not running";
                string hbText = "Not running";
                string memText = "Not running";

                if ( Machine.State == Microsoft.VirtualServer.Interop.VMVMState.vmVMState_Running )
                {
                    // Counter names embed the ConfigID, so ConfigID "abc" gives "VM_abc_CPU",
                    // "VM_abc_HB" and "VM_abc_Memory".
                    cpuText = Data.GetServerCounterHTML( ServerName, "VM_" + Machine.ConfigID + "_CPU", GraphSize.Small );
                    hbText = Data.GetServerCounterHTML( ServerName, "VM_" + Machine.ConfigID + "_HB", GraphSize.Small );
                    memText = Data.GetServerCounterHTML( ServerName, "VM_" + Machine.ConfigID + "_Memory", GraphSize.Small );
                }

                // The icon file is the state text with spaces removed plus "32.png". A state text
                // "Saved State" would give "SavedState32.png". The name is encoded, but the title
                // attribute takes the state text as is.
                Machines.InnerHtml += "<tr class='machine'><td>" + 
                    HttpUtility.HtmlEncode( Machine.Name ) + "</td><td class='status'><img src='images/icons/" +
                    Data.MachineStateToString( Machine.State ).Replace( " ", "" ) +
                    "32.png' title='" +
                    Data.MachineStateToString( Machine.State ) +
                    "' width='29' height='31' class=png_trans  hspace='0' vspace='0'></td><td>" +
                    Machine.UpTimeText() + "</td><td style='text-align: center;'>" +
                    hbText + "</td><td style='text-align: center;'>" +
                    cpuText + "</td><td style='text-align: center;'>" +
                    memText +
                    "</td></tr>";

            }

            // The closing tag is only added in this branch, because the empty case writes plain
            // text and no table.
            Machines.InnerHtml += "</table>";
        }

        // The outer table has two cells: the left one holds the counters table opened here, and
        // the right one (hddCell) holds the disks. Both tables are closed in the hard-disk step
        // below.
        ServerStatus.InnerHtml = "<table align=center border=0 cellpadding=0 cellspacing=0><tr valign=top><td><table border=0 cellpadding=0 cellspacing=0 class='statusTable'><tr class='head'><td>CPU</td><td>Memory</td></tr>";

        // Virtual machines counters
        ServerStatus.InnerHtml += "<tr style='height: 20px'><td colspan=2 class='subHead'>Virtual Machines</td></tr>" +
                                  "<tr class='counters'><td>" +
                                  Data.GetServerCounterHTML( ServerName, "VSCPU", GraphSize.Big ) + "</td><td>" +
                                  Data.GetServerCounterHTML( ServerName, "VSMemory", GraphSize.Big ) +
                                  "</td></tr>";

        // Other processes counters
        ServerStatus.InnerHtml += "<tr style='height: 20px'><td colspan=2 class='subHead'>Other</td></tr>" +
                                  "<tr class='counters'><td>" +
                                  Data.GetServerCounterHTML( ServerName, "OtherCPU", GraphSize.Big ) + "</td><td>" +
                                  Data.GetServerCounterHTML( ServerName, "OtherMemory", GraphSize.Big ) +
                                  "</td></tr>";

        // All machines counters (total)
        ServerStatus.InnerHtml += "<tr style='height: 20px'><td colspan=2 class='subHead'>Total</td></tr>" +
                                  "<tr class='counters'><td>" +
                                  Data.GetServerCounterHTML( ServerName, "CPU", GraphSize.Big ) + "</td><td>" +
                                  Data.GetServerCounterHTML( ServerName, "Memory", GraphSize.Big ) +
                                  "</td></tr>";

        // Closing counters table and starting of the hard drives
        ServerStatus.InnerHtml += "</table></td><td class='hddCell'>" +
                                  "<div class='head'>HARD DISKS</div>" +
                                  Data.GetServerDrivesHTML( ServerName ) +
                                  "</td></tr></table>";

        // Events
        ArrayList Events = Data.ServerLastEvents( ServerName );
        // When there are no events, ServerEvents is left with whatever content the markup gave it.
        if ( Events != null && Events.Count > 0 )
        {
            ServerEvents.InnerHtml = "<table border=0 cellpadding=5 cellspacing=0 class='detailsTable'>" +
                                     "<tr class='head'><td>Type</td><td>Date / Time</td><td>Message</td></tr>";
            // Walking from the last index down to 0 shows the final list entry at the top.
            for ( int i = Events.Count - 1; i >= 0; i-- )
            {
                Hyper.TallaVel.EventEntry Event = Events[ i ] as Hyper.TallaVel.EventEntry;

                // The success icon is used for every entry type other than Error and Warning, such
                // as Information.
                string imgName = "success24.png";
                switch ( Event.EntryType )
                {
                    case EventLogEntryType.Error:
                        imgName = "error24.png";
                        break;
                    case EventLogEntryType.Warning:
                        imgName = "warning24.png";
                        break;
                }
                // The variable is reused to hold the full img tag built around the chosen file
                // name.
                imgName = @"<img src=images/icons/" + imgName + @" border=0  class=png_trans  width=24 height=24>";

                // The date uses the default ToString format of the current culture, and only the
                // message is HTML-encoded.
                ServerEvents.InnerHtml += "<tr><td style='text-align: center; vertical-align: middle;'>" + imgName + "</td><td>" + Event.Date.ToString() + "</td><td>" + HttpUtility.HtmlEncode( Event.Message ) + "</td></tr>";
            }
            ServerEvents.InnerHtml += "</table>";
        }


    }
}
