public partial class servers_GlobalSettings
{
    protected global::System.Web.UI.WebControls.Literal LicenseInfo;
    protected global::TallaVel.controls.DialogButton btnCheckUpdate;
    protected global::System.Web.UI.HtmlControls.HtmlInputCheckBox autoUpdate;
    protected global::System.Web.UI.WebControls.Literal loginInfo;
    protected global::System.Web.UI.HtmlControls.HtmlInputText login;
    protected global::System.Web.UI.HtmlControls.HtmlInputText domain;
    protected global::System.Web.UI.HtmlControls.HtmlInputPassword password;
    protected global::System.Web.UI.HtmlControls.HtmlInputPassword confirmPassword;
    protected global::TallaVel.controls.DialogButton saveSettingsButton;
    protected global::System.Web.UI.HtmlControls.HtmlTextArea ISOPath;
    protected global::System.Web.UI.HtmlControls.HtmlTextArea LibPath;
    protected global::System.Web.UI.WebControls.Literal LibImages;
}
