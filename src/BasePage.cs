/*
 * Adds nothing to System.Web.UI.Page, so a page deriving from it behaves as a plain ASP.NET page.
 */
namespace LORVETRO.iNetNet
{
	public class BasePage : System.Web.UI.Page
	{
	}
}
