/*
 * Each page load calls VisitCounter.AddVisitCounter and discards any exception, so loading
 * continues.
 */
using System;

public partial class CallCounter : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            VisitCounter.AddVisitCounter();
        }
        catch { }
    }
}
