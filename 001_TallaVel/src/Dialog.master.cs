/*
 * Master page with six placeholders that content pages fill: the title icon, title, header,
 * content, buttons and error.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public partial class Dialog : System.Web.UI.MasterPage
{
    protected ContentPlaceHolder cphTitleIcon;
    protected ContentPlaceHolder cphTitle;
    protected ContentPlaceHolder cphHeader;
    protected ContentPlaceHolder cphContent;
    protected ContentPlaceHolder cphButtons;
    protected ContentPlaceHolder cphError;

    protected void Page_Load(object sender, EventArgs e)
    {
    }
}
