// Stand-in for the outside control library FTWebControl: its literal is a plain Literal.
namespace FTWebControl
{
	public class FTWebLiteral : System.Web.UI.WebControls.Literal
	{
	}
}
