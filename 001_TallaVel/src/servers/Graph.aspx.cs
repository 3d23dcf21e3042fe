/*
 * Serves a server counter's graph as a PNG, or a not-available image when there is no counter or
 * graph.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Drawing;
using System.IO;
using Hyper.TallaVel;

public partial class servers_graph : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        bool Ready = false;
        HistoryCounter counter = Data.GetServerCounter(
            Request.QueryString["ServerName"],
            Request.QueryString["Source"],
            ref Ready);

        int width;
        int height;
        // Only the exact value "Big" picks the big size; any other or missing Size value gives the
        // small one.
        if (Request.QueryString["Size"] == "Big")
        {
            width = Data.BigGraphWidth;
            height = Data.BigGraphHeight;
        }
        else
        {
            width = Data.SmallGraphWidth;
            height = Data.SmallGraphHeight;
        }


        Bitmap graph;
        if (counter != null && counter.Graph != null)
            graph = counter.Graph.GetBitmap(width, height);
        else
            graph = Graph.DrawNA(width, height);


        Response.ContentType = "image/png";
        // Expired and uncached, so every request redraws the graph from current data.
        Response.Cache.SetExpires(DateTime.Now.AddSeconds(-10));
        Response.Cache.SetCacheability(HttpCacheability.NoCache);

        // Saving a PNG through GDI+ needs a seekable stream, so the image is written to memory
        // first and then copied to the response.
        using (MemoryStream memoryStream = new MemoryStream())
        {
            graph.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Png);
            memoryStream.WriteTo(Response.OutputStream);
        }
    }
}
