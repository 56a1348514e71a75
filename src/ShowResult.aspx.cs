/*
 * Lists the option rows of one vote in a grid. The id query value picks the vote. On first load
 * only, BindGrid passes that id to the GetOptions stored procedure and binds the first result
 * table to dgOptions. A SqlException is caught and its message is written into the page instead of
 * the grid data.
 */
namespace book08 
{
	using System;
	using System.Data;
	using System.Web;
	using System.Web.SessionState;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	using System.Data.SqlClient;
	using System.Configuration;
	
	/// <summary>
	/// ShowResult Summary
	/// </summary>
	public class ShowResult : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.DataGrid dgOptions;
		
		
		/// <summary>
		/// 投票id
		/// </summary>
		public int VoteID
		{
			get
			{
				// A missing id yields -1, which is passed to GetOptions unchanged rather than
				// stopping the query.
				if (Request.QueryString["id"] == null)
					return -1;

				return Convert.ToInt32(Request.QueryString["id"]);
			}
		}
		protected void Page_Load(object sender, System.EventArgs e)
		{
			// 在此处放置用户代码以初始化页面
			if (!IsPostBack)
			{
				this.BindGrid();
			}
		}

		/// <summary>
		/// 绑定投票结果
		/// </summary>
		private void BindGrid()
		{
			string conn_str = ConfigurationSettings.AppSettings["ConnectionString"];
			SqlConnection conn = new SqlConnection(conn_str);
			SqlCommand cmd = conn.CreateCommand();
			cmd.CommandText = "GetOptions";
			cmd.CommandType = CommandType.StoredProcedure;
			cmd.Parameters.Add("@vote_id",this.VoteID);

			SqlDataAdapter adapter = new SqlDataAdapter(cmd);
			DataSet ds = new DataSet();

			try
			{
				conn.Open();
				// The connection is opened before Fill, so the adapter leaves it open afterwards;
				// the Close in finally is what releases it.
				adapter.Fill(ds);

				// Only the first result table is shown; any further tables the procedure returns
				// are ignored.
				dgOptions.DataSource = ds.Tables[0].DefaultView;
				dgOptions.DataBind();
			}
			catch(SqlException ex)
			{
				Response.Write(ex.Message);
			}
			finally 
			{
				conn.Close();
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
