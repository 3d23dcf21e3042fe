/*
 * Builds the create-or-edit form for a business view. An ID of 0 selects create mode; any other ID
 * loads that view. The page emits a hidden input carrying the ID and lists every machine as a
 * checkbox under its server's heading. Machines already in the view are prechecked. ViewName is
 * public and initialized in both modes because page script reads it.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Hyper;
using Hyper.TallaVel;
using TallaVel.controls;

public class views_Edit : System.Web.UI.Page
{
	protected Literal TitleText;
	protected Literal BusinessViewID;
	protected Literal Machines;
	protected controls_FormButton Next;
	protected controls_FormButton Finish;
	protected controls_FormButton Back;

	public string ViewName;

    protected void Page_Load(object sender, System.EventArgs e)
    {
      int BusinessViewID;
		
      // Convert.ToInt32 returns 0 for a missing ID, which gives create mode. A non-numeric value
      // throws.
      BusinessViewID = Convert.ToInt32(Request.QueryString["ID"]);
      // The value is a formatted int, so it is only digits and an optional minus sign.
      this.BusinessViewID.Text = "<input type=hidden id=BusinessViewID value=" + BusinessViewID.ToString() + ">";

      BusinessView View;

      if (BusinessViewID == 0)
      {
         TitleText.Text = "Create VM View";
			View = null;
			this.ViewName = ""; // need to be initialized for javascript
      }
      else
      {
         TitleText.Text = "Edit VM View";
         View = Data.GetViewInfo(BusinessViewID);
			this.ViewName = View.Name;
      }
		Hyper.Log.Add("view name: " + this.ViewName);

      VirtualServerList Servers = Data.GetServersInfo();

      string sMachines = "";

      foreach (VirtualServer Server in Servers)
      {
			// A heading is written only for servers that have machines, so empty servers leave no
			// row.
			if (Server.Machines.Count > 0)
			{
				sMachines += "<div class=viewServerRow>" + HttpUtility.HtmlEncode(Server.Name) + "</div>"; 
			}
			foreach (VirtualMachine Machine in Server.Machines)
         {
            // Every checkbox shares the name VirtualMachineID, so a submitted form posts all
            // checked IDs under that one field.
            sMachines += "<div class=viewMachineRow><input type=checkbox name=VirtualMachineID value=" + Machine.MachineID;
            // View is null in create mode, so nothing is prechecked.
            if (View != null && View.Machines.GetByID(Machine.MachineID) != null)
            {
					Hyper.Log.Add("view contains machine " + Machine.MachineID);
               sMachines += " checked";
            }
            sMachines += "> " + HttpUtility.HtmlEncode(Machine.Name) + "</div>";
         }
      }

		Machines.Text = sMachines;
	}

}
