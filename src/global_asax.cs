// The application class that the page's ApplicationInstance names; there is no Global.asax (../shared/NOTES.md).
namespace ASP
{
	/// <summary>
	/// Empty, so the application has no handlers beyond HttpApplication's own.
	/// </summary>
	public class global_asax : System.Web.HttpApplication
	{
	}
}
