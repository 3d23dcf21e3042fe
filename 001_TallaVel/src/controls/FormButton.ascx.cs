/*
 * Renders a button by filling the bracketed placeholders in the html Literal's template with this
 * control's fields.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class controls_FormButton : System.Web.UI.UserControl
{
    public string Caption;
    public string OnClick;
    public string Width = "auto";
    public string Align = "right";
    public string LeftMargin = "20";

    protected void Page_Load(object sender, EventArgs e)
    {
        // A null Caption or OnClick removes its placeholder, because Replace with a null value
        // inserts nothing.
        html.Text = html.Text.Replace("[id]", this.ID);
        html.Text = html.Text.Replace("[OnClick]", OnClick);
        html.Text = html.Text.Replace("[Caption]", Caption);
        html.Text = html.Text.Replace("[Width]", Width);
        html.Text = html.Text.Replace("[Align]", Align);
        html.Text = html.Text.Replace("[LeftMargin]", LeftMargin);

        string applicationPath = Request.ApplicationPath;
        if (!applicationPath.EndsWith("/"))
            applicationPath += "/";

        // Runs after the placeholders, so a ~/ inside OnClick or Caption is rewritten too. An
        // ApplicationPath of "/app" becomes "/app/", while the root "/" stays as it is.
        html.Text = html.Text.Replace("~/", applicationPath);
    }
}
