namespace TallaVel.info
{
    public partial class workerStats
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Literal Stats;
        protected global::System.Web.UI.WebControls.Button ResetButton;
    }
}
