/*
 * Renders a horizontal progress bar as a PNG image instead of HTML. The per query value sets the
 * bitmap width, a pink one-pixel outline is drawn, and the encoded bytes replace the page's
 * response body. Page_Load builds the image only on the first request, not on postbacks.
 */
namespace book08 
{
	using System;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.Web;
	using System.Web.SessionState;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	using System.IO;
	
	/// <summary>
	/// Image 摘要。
	/// </summary>
	public class Image : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
	
		protected void Page_Load(object sender, System.EventArgs e)
		{
			// 在此处放置用户代码以初始化页面
			if (!IsPostBack)
			{
				this.CreateImage();
			}
		}

		/// <summary>
		/// 进度条的长度
		/// </summary>
		public int Length
		{
			get
			{
				if (Request.QueryString["per"] == null)
					return 1;
				
				// Example: per=40 gives 150*40/100 = 60 pixels, and per=150 is clamped to 100,
				// giving the full 150 pixels.
				int per = Convert.ToInt32(Request.QueryString["per"]);
				if (per <= 0)
					return 1;
				if (per > 100)
					per = 100;

				// Multiplying before dividing keeps integer precision: per=1 gives 150/100 = 1,
				// while dividing first would give 0.
				return 150 * per /100;
			}
		}

		/// <summary>
		/// 创建图片
		/// </summary>
		private void CreateImage()
		{
			Bitmap bmp = new Bitmap(this.Length,15);
			Graphics g = Graphics.FromImage(bmp);
			
			// set ring
			try
			{
				// Width and height minus one keep the outline's right and bottom edges inside the
				// bitmap.
				g.DrawRectangle(System.Drawing.Pens.Pink,0,0,bmp.Width - 1,bmp.Height - 1);
				
				using (MemoryStream ms = new MemoryStream())
				{
					bmp.Save(ms,System.Drawing.Imaging.ImageFormat.Png);
				
					// ClearContent drops any buffered page markup so the response body holds only
					// the PNG bytes.
					Response.ClearContent();
					Response.ContentType = "image/Png";
					Response.BinaryWrite(ms.ToArray());
				}
			}
			finally 
			{
				// Disposing in finally releases the GDI+ objects even if saving or writing throws.
				g.Dispose();
				bmp.Dispose();
			}
		}

		#region Web 窗体设计器生成的代码
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		设计器支持所需的方法 - 不要使用代码编辑器修改
		///		此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    

		}
		#endregion
	}
}
