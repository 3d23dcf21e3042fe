/*
 * Renders the detail panel for one virtual machine, chosen by the Server and ConfigID query
 * values. Data.GetMachineInfo supplies the name, state and notes, and they are written into the
 * page HTML-encoded. Data.License then decides which action buttons appear. With no license
 * warnings, the buttons depend on the machine state. With warnings, only Remove is shown, along
 * with the warning text. Any exception discards the page and returns a single encoded error line
 * instead.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Hyper;
using Microsoft.VirtualServer.Interop;
using Hyper.TallaVel;
using TallaVel.controls;

/// <summary>
/// Summary description for Info.
/// </summary>
public class machines_Info : Page
{
	protected HtmlGenericControl divServerName;
	protected Literal LicenseLimits;
	protected HtmlGenericControl div2;
	protected HtmlGenericControl spnMachine;
	protected HtmlGenericControl spnServer;
	protected HtmlGenericControl spnState;
	protected HtmlGenericControl div3;
	protected HtmlGenericControl divNotes;
	protected HtmlGenericControl div4;
	protected DialogButton btnUnPause;
	protected DialogButton btnRestore;
	protected DialogButton btnPowerOn;
	protected DialogButton btnPause;
	protected DialogButton btnSave;
	protected DialogButton btnPowerOff;
	protected DialogButton btnCreateImage;
	protected DialogButton btnRemove;

	protected void Page_Load(object sender, System.EventArgs e)
   {
      try
      {
         string ServerName = Request.QueryString["Server"];
         string ConfigID = Request.QueryString["ConfigID"];
         
			this.spnServer.InnerHtml = HttpUtility.HtmlEncode(ServerName);
			this.divServerName.InnerHtml = "Server: " + HttpUtility.HtmlEncode(ServerName);
		
			Hyper.TallaVel.VirtualMachine Machine = Data.GetMachineInfo(ServerName, ConfigID);
         
         spnMachine.InnerHtml = HttpUtility.HtmlEncode(Machine.Name);
			spnState.InnerHtml = Hyper.TallaVel.Data.MachineStateToString( Machine.State );

			if (Machine.Notes == "")
				divNotes.Visible = false;
			else
			{
				// The notes are encoded before newlines become <br/>, so the inserted breaks are
				// the only markup that reaches the page.
				divNotes.InnerHtml = HttpUtility.HtmlEncode( Machine.Notes ).Replace( "\n", "<br/>" );
				divNotes.Visible = true;
			}

			Data.GetServersInfo();

			if (! Data.License.HaveWarnings() )
			{
				// A state with no case here makes no button visible.
				switch( Machine.State )
				{
					case VMVMState.vmVMState_Saved :
						btnRestore.Visible = true;
						break;
					case VMVMState.vmVMState_Paused :
						btnUnPause.Visible = true;
						break;
					case VMVMState.vmVMState_Running :
						btnPause.Visible = true;
						btnPowerOff.Visible = true;
						btnSave.Visible = true;
						break;
					case VMVMState.vmVMState_TurnedOff :
						btnPowerOn.Visible = true;
						btnCreateImage.Visible = true;
						break;
				}
			}
			else
			{
				btnRemove.Visible = true;
				// The markup's LicenseLimits text holds a "[Warning]" placeholder, which is
				// replaced with the current license warning.
				LicenseLimits.Text = LicenseLimits.Text.Replace( "[Warning]", Data.License.Warning() );
				LicenseLimits.Visible = true;
			}

			// An expiry ten seconds in the past plus NoCache makes the browser refetch, so the
			// state and buttons are never shown stale.
			Response.Cache.SetExpires(DateTime.Now.AddSeconds(-10));
			Response.Cache.SetCacheability(HttpCacheability.NoCache);
		}
		catch (Exception ex)
		{
			// Clear drops the output buffered so far, so the response holds only the error text.
			Response.Clear();
			Response.Write( "Error: " + HttpUtility.HtmlEncode( ex.Message ) );
		}
	}
}
