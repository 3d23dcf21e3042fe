/*
 * Fills the global settings form with the library and ISO paths, the list of library images, the
 * update and account fields, and the license status. Library images are the subfolders of LibPath.
 * A folder holding info.xml, which the image task writes last, shows as Ready; any other shows as
 * Incomplete. The account section shows a prompt when no password is stored, and otherwise the
 * result of a login check. License output depends on three nested checks (loaded, parsed, valid)
 * and is built as table rows.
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
using System.IO;

public partial class servers_GlobalSettings : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        GlobalSettings settings = Data.GetGlobalSettings();
        ISOPath.Value = settings.ISOPath;
        LibPath.Value = settings.LibPath;

        // A missing library folder counts as empty rather than making GetDirectories throw.
        string[] LibDirs = Directory.Exists( settings.LibPath ) ? Directory.GetDirectories( settings.LibPath ) : new string[0];
        if( LibDirs.Length == 0 )
            LibImages.Text = "No images in library";
        else
        {
            string output =
                "<table border=0 cellpadding=5 cellspacing=0 class='detailsTable'>" +
                    "<tr class='head'>" +
                        "<td>Library image</td>" +
                        "<td>State</td>" +
                        "<td>Actions</td>" +
                    "</tr>";
            foreach( string Dir in LibDirs )
            {
                string state = "Incomplete";
                if( File.Exists( Path.Combine( Dir, "info.xml" ) ) )
                    state = "Ready";

                // The browser decodes the attribute first and then parses the JavaScript, so the
                // folder name is JavaScript-encoded first and attribute-encoded around that.
                output +=
                    "<tr>" +
                        "<td>" + HttpUtility.HtmlEncode( Dir ) + "</a></td>" +
                        "<td>" + state + "</td>" +
                        "<td><a href=# onclick=\"deleteLibraryImageClick( '" + HttpUtility.HtmlAttributeEncode( HttpUtility.JavaScriptStringEncode( Path.GetFileName(Dir) ) ) + "' ); return false;\"><img src=images/icons/hyperRemoveSmall.gif width=17 height=16 border=0 alt='Remove'></a></td>" +
                    "</tr>";
            }
            output += "</table>";
            LibImages.Text = output;
        }

        // The form fields take the stored values; the password inputs are not filled here.
        autoUpdate.Checked = settings.AutoUpdate;
        login.Value = settings.Login;
        domain.Value = settings.Domain;

        // An empty stored password means no account is set, and the hidden passwordRequired input
        // signals this to client script.
        if( settings.Password == "" )
            loginInfo.Text = "<div class='messageERROR'><b>Please specify account to use for Virtual Server connections</b></div><input type=hidden id=passwordRequired value=1><br>";
        else
		{
			loginInfo.Text = "";
			// An empty result means the login check passed; any other text is shown as the error.
			string check_login_result = Data.CheckLogin();
			if( check_login_result != "" )
				loginInfo.Text = "<div class='messageERROR'><b>Error: " + check_login_result + "</b></div><br>";
		}

        // Not loaded shows No license, and loaded but unparsed shows the parse error. A parsed
        // license shows a valid or invalid notice followed by the detail rows.
        if( Data.License.Loaded )
        {
            if( Data.License.Parsed )
            {
                if( Data.License.Valid() )
                {
                    // LicenseInfo holds table rows, so each branch assigns or appends tr
                    // fragments.
                    LicenseInfo.Text =
                        "<tr><td align=center colspan=2><table cellspacing=0 cellpadding=0 border=0 class=noBorders><tr>" +
                        "<td><img width=24 height=24 border=0 class=png_trans src=" + Data.VirtualPath + "images/icons/success24.png></td>" +
                        "<td>&nbsp;</td>" +
                        "<td style='color: green; font-weight: bold; vertical-align: middle;'>This instance of TallaVel has a valid license";

                    // Warnings are logged on every page load and shown inside the valid notice.
                    if( Data.License.HaveWarnings() )
                    {
                        Log.Add( "license warnings: " + Data.License.Warning() );
                        LicenseInfo.Text += "<div class='messageWARNING'><b>WARNING: " + Data.License.Warning() + "</b></div>";
                    }

                    LicenseInfo.Text += "</td>" +
                        "</tr></table></td></tr>";
                    Log.Add( "license is valid" );
                }
                else
                {
                    Log.Add( "license is invalid" );
                    LicenseInfo.Text =
                        "<tr><td align=center colspan=2><table cellspacing=0 cellpadding=0 border=0 class=noBorders><tr>" +
                        "<td><img  width=24 height=24 border=0 class=png_trans  src=images/icons/error24.png></td>" +
                        "<td>&nbsp;</td>" +
                        "<td style='color: #ff5555;font-weight: bold; vertical-align: middle;'>Invalid license: " + Data.License.Error + "</td>" +
                        "</tr></table></td></tr>";
                }

                // Added for both valid and invalid parsed licenses, so the owner, dates and limits
                // still show when validation fails.
                LicenseInfo.Text +=
                    "<tr><td>License owner:</td><td>" + Data.License.OwnerText() + "</td></tr>" +
                    "<tr><td>License Expiration Date:</td><td>" + Data.License.LicenseExpirationDate.ToShortDateString() + "</td></tr>" +
                    "<tr><td>Support Expiration Date:</td><td>" + Data.License.SupportExpirationDate.ToShortDateString() + "</td></tr>" +
                    "<tr><td>VM Limit:</td><td>" + Data.License.VMLimit.ToString() + "</td></tr>" +
                    "<tr><td>Server Limit:</td><td>" + Data.License.ServerLimit.ToString() + "</td></tr>";
            }
            else
            {
                LicenseInfo.Text =
                    "<tr><td align=center colspan=2><table cellspacing=0 cellpadding=0 border=0 class=noBorders><tr>" +
                    "<td><img  width=24 height=24 border=0 class=png_trans src=images/icons/error24.png></td>" +
                    "<td>&nbsp;</td>" +
                    "<td style='color: #ff5555; font-weight: bold; vertical-align: middle;'>Can't parse license: " + Data.License.Error + "</td>" +
                    "</tr></table></td></tr>";
            }
        }
        else
        {
            // There are no detail rows here, because nothing was parsed to show.
            LicenseInfo.Text =
                "<tr><td align=center colspan=2><table cellspacing=0 cellpadding=0 border=0 class=noBorders><tr>" +
                "<td><img  width=24 height=24 border=0 class=png_trans src=images/icons/error24.png></td>" +
                "<td>&nbsp;</td>" +
                "<td style='color: #ff5555; font-weight: bold; vertical-align: middle;'>No license" +
				"<br>Please upload new license. TallaVel will not work without license" +
				"</td>" +
                "</tr></table></td></tr>";
        }
    }
}
