/*
 * Builds the popup menu of ISO images that can be inserted into a virtual machine's CD-ROM drive.
 * Page_Load reads the server name and ConfigID from the query string and looks up the machine and
 * its server. It then lists the images found in each directory of the server's ISO path list. Each
 * image becomes a table row built by optionsRow, and clicking it calls parent.insertISOImage with
 * values escaped by jsString. A "No media captured" row is placed first, and the hidden rows field
 * reports the row count.
 */
using System;
using System.IO;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using AjaxPro;

using Hyper;
using Hyper.TallaVel;

public partial class machines_MediaOptions : System.Web.UI.Page
{
	//
	// PUBLIC VARIABLES
	//

	public String VirtualPath = Data.VirtualPath;

	//
	// CONTROLS
	//

	protected HtmlInputHidden	rows;
	protected HtmlGenericControl	mediaMenu;

	//
	// PROTECTED VARIABLES
	//

	protected int Row;

	//
	// EVENT HANDLERS
	//


	/// <summary>
	/// Raised when the page loads.
	/// </summary>
	protected void Page_Load(object sender, EventArgs e)
	{
		//
		// Load the data
		//

		String server = Request.QueryString["Server"];
		String configId = Request.QueryString["ConfigID"];

		Log.Add("MediaOptions, Server: " + server + ", ConfigID: " + configId);

		String script =
			"'" + server.Replace("'", "\\'") + "', '" +
			configId.Replace("'", "\\'") + "', ";


		try
		{
			VirtualMachine VM = Data.GetMachineInfo(server, configId);
			VirtualServer VS = Data.GetServerInfo(server);


			mediaMenu.InnerHtml = "";


			//
			// Get the ISO images from the registered ISO repositories.
			//

			String[] dirs = Data.ParsePathList(VS.ISOPath);
			Log.Add("Server.ISOPath: " + VS.ISOPath);

			// Counts image rows and error rows. This local hides the rows field, so the field is
			// reached through this.rows below.
			int rows = 0;

			foreach (String dir in dirs)
			{
				// Each directory has its own try, so a failing directory adds one unclickable
				// error row and the remaining directories are still listed.
				try
				{
					String[] images = Data.GetISOImages(dir);

					foreach (String image in images)
					{
						String display = Path.GetFileName(image);

						// The row is marked selected only when the machine's ISOImage equals this
						// full path exactly.
						mediaMenu.InnerHtml += optionsRow(
							VirtualPath + "images/pixel.gif",
							display,
							"parent.insertISOImage( '" + jsString(server) + "', '" + jsString(configId) + "', " +
							"'" + jsString(image) + "' )",
							VM.ISOImage == image
						);

						rows++;
					}
				}
				catch (Exception errImages)
				{
					mediaMenu.InnerHtml += optionsRow(
						VirtualPath + "images/pixel.gif",
						"Error: " + errImages.Message,
						"",
						false
					);

					rows++;
				}
			}


			//
			// Add a "None" row.
			//

			mediaMenu.InnerHtml =
				optionsRow(
					VirtualPath + "images/pixel.gif",
					"No media captured",
					"parent.insertISOImage( '" + jsString(server) + "', '" + jsString(configId) + "', '' )",
					VM.ISOImage == ""
				)
				+ mediaMenu.InnerHtml;


			//
			// Render the objects
			//

			if (rows > 0)
			{
				mediaMenu.InnerHtml =
					"<table cellpadding=0 cellspacing=0 border=0 id=mediaOptionsTable>\n" +
					mediaMenu.InnerHtml +
					"</table>";

				// The count is plus one for the "No media captured" row, so two images give 3.
				// That row is numbered last (popupRow2) although it is shown first.
				this.rows.Value = (rows + 1).ToString();
			}
			else
			{
				mediaMenu.InnerHtml =
					"No ISO images found";
			}
		}
		catch (Exception errMedia)
		{
			Log.Add("ERROR loading ISO images: " + errMedia.Message);
			mediaMenu.InnerHtml = "Error: " + HttpUtility.HtmlEncode(errMedia.Message);
		}


		//
		// Remove page caching for IE and Firefox
		//

		Response.Cache.SetExpires(DateTime.Now.AddSeconds(-10));
		Response.Cache.SetCacheability(HttpCacheability.NoCache);
	}


	//
	// PROTECTED METHODS
	//


	/// <summary>
	/// Generates an option menu item.
	/// </summary>
	protected String optionsRow(String icon, String caption, String action, Boolean selected)
	{
		String table = "";
		
		String actionBegin, actionEnd;
		if (action != "")
		{
			// The click hides the popup, runs the action, and returns false so that href=# does
			// not navigate.
			actionBegin = "<a href=# onclick=\"parent.showMediaOptions('hidden'); " + HttpUtility.HtmlAttributeEncode(action) + "; return false\">";
			actionEnd = "</a>";
		}
		else
		{
			actionBegin = "";
			actionEnd = "";
		}

		table += "<tr onmouseover=\"highlightPopupRow( " + Row + ", 1 )\" onmouseout=\"highlightPopupRow( " + Row + ", 0 )\">\n" +
			"<td id=popupRow" + Row + "icon class=icon>" + actionBegin + "<img src=" + icon + " width=17 height=16 border=0 />" + actionEnd + "</td>\n";

		String cssClass = "caption";
		if (selected)
		{
			cssClass = "selectedCaption";
		}
		
		table += "<td id=popupRow" + Row + "caption class=" + cssClass + ">" + actionBegin + HttpUtility.HtmlEncode(caption) + actionEnd + "</td>\n</tr>\n";
		// Row advances after each call, so every row gets distinct popupRow ids for
		// highlightPopupRow.
		Row++;

		return table;
	}

	/// <summary>
	/// Escapes a value for use inside a single-quoted JavaScript string.
	/// </summary>
	private static String jsString(String value)
	{
		if (value == null)
			return "";

		// Backslashes are doubled first, so the backslashes added by the later replacements are
		// not doubled again. For example, a'b becomes a\'b.
		return value
			.Replace("\\", "\\\\")
			.Replace("'", "\\'")
			.Replace("\"", "\\\"")
			.Replace("<", "\\x3c")
			.Replace(">", "\\x3e")
			.Replace("\r", "\\r")
			.Replace("\n", "\\n");
	}
}
