/*
 * Master page whose write-only properties let content pages show or hide the header, logout, menu
 * and navigator areas by setting Visible on the matching div controls.
 */
using System.Web.UI.HtmlControls;

namespace LORVETRO.iNetNet
{
	public class UserMaster : System.Web.UI.MasterPage
	{
		protected HtmlGenericControl divUserHeader;
		protected HtmlGenericControl divUserLogout;
		protected HtmlGenericControl divMenu;
		protected HtmlGenericControl divNavigator;

		public bool DisplayUserHeader { set { divUserHeader.Visible = value; } }
		public bool DisplayUserLogout { set { divUserLogout.Visible = value; } }
		public bool DisplayMenu { set { divMenu.Visible = value; } }
		public bool DisplayNavigator { set { divNavigator.Visible = value; } }
	}
}
