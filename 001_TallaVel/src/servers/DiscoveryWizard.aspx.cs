/*
 * ASP.NET Web Forms code-behind for a page with forward buttons numbered one to five and back
 * buttons for steps two to five; it has no load-time logic.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public class servers_DiscoveryWizard : System.Web.UI.Page
{
   /// <summary>
   /// ASP.NET fills each protected field from the page control whose ID matches its name.
   /// </summary>
   protected controls_FormButton Discover1;
   protected controls_FormButton Discover2;
   protected controls_FormButton Discover2Back;
   protected controls_FormButton Discover3;
   protected controls_FormButton Discover3Back;
   protected controls_FormButton Discover4;
   protected controls_FormButton Discover4Back;
   protected controls_FormButton Discover5;
   protected controls_FormButton Discover5Back;

   /// <summary>
   /// Runs on each request, postbacks included.
   /// </summary>
   protected void Page_Load(object sender, EventArgs e)
   {

   }
}
