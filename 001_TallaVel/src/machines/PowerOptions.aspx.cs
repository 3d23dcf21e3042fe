/*
 * Builds the power menu for one machine as an HTML table whose rows depend on the machine's
 * current state. Each optionsRow call renders one row, using the shared Row counter for its
 * element ids and hover handler, and then increments it. Rows must therefore be added in display
 * order after Row is reset. The final count goes to the hidden rows field; when the count is zero,
 * no state matched and a wait message replaces the table.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Microsoft.VirtualServer.Interop;
using Hyper.TallaVel;

public partial class machines_PowerOptions : System.Web.UI.Page
{
    /// <summary>
    /// Index of the next menu row, and the row total once Page_Load has finished.
    /// </summary>
    protected int Row;

    protected void Page_Load( object sender, EventArgs e )
    {
        string serverName = Request.QueryString["Server"];
        string configID = Request.QueryString["ConfigID"];

		try
		{
			VirtualMachine vm = Data.GetMachineInfo( serverName, configID );
			powerMenu.InnerHtml += "<table cellpadding=0 cellspacing=0 border=0 id=powerOptionsTable>\n";

			// Reset before any row is added, because the ids popupRow0, popupRow1 and so on come
			// from it.
			Row = 0;

			if( vm.State == VMVMState.vmVMState_TurnedOff )
			{
				powerMenu.InnerHtml += optionsRow( VirtualPath + "images/icons/hyperRunningSmall.gif", "Turn On", "parent.changeMachineState( 'Running' )" );

				if( vm.Undoable )
					powerMenu.InnerHtml += optionsRow( VirtualPath + "images/icons/hyperDiscardSavedSmall.gif", "Discard Undo Disks", "parent.machineAction( 'DiscardDisks' )" );
			}

			if( vm.State == VMVMState.vmVMState_Paused )
				powerMenu.InnerHtml += optionsRow( VirtualPath + "images/icons/hyperRunningSmall.gif", "Resume", "parent.changeMachineState( 'Running' )" );

			if( vm.State == VMVMState.vmVMState_Running )
				powerMenu.InnerHtml += optionsRow( VirtualPath + "images/icons/hyperPausedSmall.gif", "Pause", "parent.changeMachineState( 'Paused' )" );

			// Running and Paused share these entries. A running machine with a guest OS gets
			// Pause, Save state, Shutdown Guest OS, Turn Off and Reset, so rows becomes 5.
			if( vm.State == VMVMState.vmVMState_Running || vm.State == VMVMState.vmVMState_Paused )
			{
				powerMenu.InnerHtml += optionsRow( VirtualPath + "images/icons/hyperSavedSmall.gif", "Save state", "parent.changeMachineState(  'Saved' )" );

				if( vm.HaveGuestOS )
					powerMenu.InnerHtml += optionsRow( VirtualPath + "images/icons/hyperTurnedOffSmall.gif", "Shutdown Guest OS", "parent.machineAction( 'Shutdown' )" );

				powerMenu.InnerHtml += optionsRow( VirtualPath + "images/icons/hyperTurnedOffSmall.gif", "Turn Off", "parent.changeMachineState( 'TurnedOff' )" );

				powerMenu.InnerHtml += optionsRow( VirtualPath + "images/icons/hyperResetSmall.gif", "Reset", "parent.machineAction( 'Reset' )" );
			}

			if( vm.State == VMVMState.vmVMState_Saved )
			{
				powerMenu.InnerHtml += optionsRow( VirtualPath + "images/icons/hyperRunningSmall.gif", "Restore From Saved State", "parent.changeMachineState( 'Running' )" );
				powerMenu.InnerHtml += optionsRow( VirtualPath + "images/icons/hyperDiscardSavedSmall.gif", "Discard Saved State", "parent.machineAction( 'DiscardSavedState' )" );
			}

			// Merge is offered only while the machine is turned off or saved, after the rows for
			// its state.
			if( vm.Undoable )
			{
				if( vm.State == VMVMState.vmVMState_TurnedOff || vm.State == VMVMState.vmVMState_Saved )
					powerMenu.InnerHtml += optionsRow( VirtualPath + "images/icons/hyperMergingDrivesSmall.gif", "Merge Undo Disks", "parent.machineAction( 'MergeDisks' )" );
			}

			powerMenu.InnerHtml += "</table>";
			rows.Value = Convert.ToString( Row );

			// None of the checked states matched, as during a state transition, so a notice
			// replaces the menu.
			if( Row == 0 )
				powerMenu.InnerHtml = "Machine is changing state, please wait..";
		}
		catch( Exception ex )
		{
			// The error text replaces the whole menu.
			powerMenu.InnerHtml = "Error: " + ex.Message;
		}

        // An expiry in the past plus NoCache makes the browser fetch the menu again each time, so
        // it reflects the current state.
        Response.Cache.SetExpires( DateTime.Now.AddSeconds( -10 ) );
        Response.Cache.SetCacheability( HttpCacheability.NoCache );
    }

    protected string optionsRow( string icon, string caption, string action )
    {
        string output = "";

        string actionStart;
        string actionEnd;

        // An empty action renders the icon and caption as plain content without a link.
        if( action != "" )
        {
            // Each link first calls parent.showPowerOptions() and then the given action, and
            // returns false so the # href is not followed.
            actionStart = "<a href=# onclick=\"parent.showPowerOptions(); " + action + "; return false\">";
            actionEnd = "</a>";
        }
        else
        {
            actionStart = "";
            actionEnd = "";
        }

        output +=
            "<tr onmouseover=\"highlightPopupRow( " + Row + ", 1 )\" onmouseout=\"highlightPopupRow( " + Row + ", 0 )\">\n" +
            "<td id=popupRow" + Row + "icon class=icon>" + actionStart + "<img src=" + icon + " width=17 height=16 border=0 />" + actionEnd + "</td>\n";

        output +=
            "<td id=popupRow" + Row + "caption class=caption>" + actionStart + caption + actionEnd + "</td>\n" +
            "</tr>\n";

        Row++;

        return output;
    }

    /// <summary>
    /// Copied from Data.VirtualPath when the page object is created, and used as the prefix for
    /// icon paths.
    /// </summary>
    public string VirtualPath = Data.VirtualPath;
}
