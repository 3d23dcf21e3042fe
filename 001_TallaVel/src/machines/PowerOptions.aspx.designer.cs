public partial class machines_PowerOptions
{
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden rows;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl powerMenu;
}
