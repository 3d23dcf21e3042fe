/*
 * An empty ASP.NET page class that adds nothing to Page.
 */
#define LICENSED

using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

using Microsoft.VirtualServer.Interop;
using Hyper;

public class StatusPage : System.Web.UI.Page
{
	public StatusPage()
	{
	}
}
