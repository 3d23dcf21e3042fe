/*
 * Renders the business views as a table with one row per view. Each row has an edit link showing
 * the encoded view name and a delete icon. Both call client-side functions with the numeric view
 * ID. An empty list yields the plain text "No view created" instead of the table.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Hyper;
using Hyper.TallaVel;
using TallaVel.controls;

/// <summary>
/// Summary description for List.
/// </summary>
public class views_List : System.Web.UI.Page
{
	protected DialogButton CreateView;
	protected Literal litViews;

	protected void Page_Load(object sender, System.EventArgs e)
	{
		BusinessViewList Views = Data.GetViewsInfo();
		string sViews;

		if (Views.Count == 0)
			sViews = "No view created";
		else
		{
			sViews = "<table border=0 cellpadding=5 cellspacing=0 class='detailsTable'>";
			sViews += "<tr class='head'><td>Edit</td><td>Delete</td></tr>";
			foreach( BusinessView View in Views)
			{
				sViews += "<tr>";
				// The ID is passed as an unquoted number. Ending with "return false" keeps href=#
				// from navigating.
				sViews += "<td><a href=# onclick='editBusinessViewClick( " + View.BusinessViewID + " ); return false;'>" + HttpUtility.HtmlEncode(View.Name) + "</a></td>";
				sViews += "<td><a href=# onclick='deleteBusinessViewClick( " + View.BusinessViewID + " ); return false;'><img src=images/icons/hyperRemoveSmall.gif width=17 height=16 border=0 alt='Remove'></a></td>";
				sViews += "</tr>";
			}
			sViews += "</table>";
		}
		litViews.Text = sViews;
	}
}
