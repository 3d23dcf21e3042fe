public partial class controls_FormButton
{
    protected global::System.Web.UI.WebControls.Literal html;
}
