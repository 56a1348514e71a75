/*
 * Supplies the control's appearance in the visual designer. GetDesignTimeHtml returns a fixed blue
 * heading reading Login Control, so the designer shows that heading instead of the control's
 * runtime output.
 */
namespace book08 
{
	using System;
	using System.Web;
	using System.Web.SessionState;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	using System.Web.UI.Design;
	
	/// <summary>
	/// LoginControlDesigner Summary
	/// </summary>
	public class LoginControlDesigner : System.Web.UI.Design.ControlDesigner
	{
		/// <summary>
		/// 重写GetDesignTimeHtml方法
		/// </summary>
		/// <returns></returns>
		public override String GetDesignTimeHtml()
		{
			return "<h3  style=\"COLOR: dodgerblue\">Login Control</h3>";
		}
	}
}
