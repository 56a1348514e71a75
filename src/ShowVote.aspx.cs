/*
 * Shows one vote with its options, its details and a grid of other votes, and records ballots.
 * VoteID and IsMulti are recomputed from the query string and the database on every read, so their
 * values are shared by all methods but never cached. On first load, Page_Load binds the other
 * votes. It then picks a panel, fills either the radio list or the check box list, and loads the
 * vote details. lbVote_Click checks the selection and a per-vote cookie, then calls DoVote before
 * refreshing the details.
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
	/// ShowVote Summary
	/// </summary>
	public class ShowVote : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.Label lblQuestion;
		protected System.Web.UI.WebControls.Panel panelMain;
		protected System.Web.UI.WebControls.Panel panelSingle;
		protected System.Web.UI.WebControls.RadioButtonList rblOptions;
		protected System.Web.UI.WebControls.Panel panelMulti;
		protected System.Web.UI.WebControls.CheckBoxList cblOptions;
		protected System.Web.UI.WebControls.LinkButton lbVote;
		protected System.Web.UI.WebControls.LinkButton lbView;
		protected System.Web.UI.WebControls.Panel panelNoVote;
		protected System.Web.UI.WebControls.Panel panelInfo;
		protected System.Web.UI.WebControls.Label lblStartdate;
		protected System.Web.UI.WebControls.Label lblEnddate;
		protected System.Web.UI.WebControls.Label lblTotalCount;
		protected System.Web.UI.WebControls.DataGrid dgOtherVotes;
		
		/// <summary>
		/// 投票主题ID
		/// </summary>
		public int VoteID
		{
			// Without an id query value, each read runs GetActiveVoteID again, so one request may
			// query the database several times.
			get
			{
				if (Request.QueryString["id"] == null)
					return this.GetActiveVoteID();
				else
					return Convert.ToInt32(Request.QueryString["id"]);
			}
		}
		/// <summary>
		/// 是否多选
		/// </summary>
		public bool IsMulti
		{
			// Each read queries Vote.type for the current VoteID. Type 1 means multiple choice.
			// Any other type counts as single choice, as does no row, because
			// Convert.ToInt32(null) gives 0. A SqlException also counts as single choice.
			get
			{
				string conn_str = ConfigurationSettings.AppSettings["ConnectionString"];
				SqlConnection conn = new SqlConnection(conn_str);
				SqlCommand cmd = conn.CreateCommand();
				cmd.CommandText = "SELECT type FROM Vote WHERE id = @id";
				cmd.Parameters.Add("@id",VoteID);
				
				int type =0;
				try
				{
					conn.Open();
					type = Convert.ToInt32(cmd.ExecuteScalar());
				}
				catch(SqlException ex)
				{
					Response.Write(ex.Message);
				}
				finally 
				{
					conn.Close();
				}

				return type == 1;
			}
		}
		
		/// <summary>
		/// 获得当前可用的投票主题ID
		/// </summary>
		/// <returns></returns>
		private int GetActiveVoteID()
		{
			string conn_str = ConfigurationSettings.AppSettings["ConnectionString"];
			SqlConnection conn = new SqlConnection(conn_str);
			SqlCommand cmd = conn.CreateCommand();
			cmd.CommandType = CommandType.StoredProcedure;
			cmd.CommandText = "GetActiveVoteID";
			int res = -1;

			try
			{
				conn.Open();
				res = (int)cmd.ExecuteScalar();
			}
			catch(SqlException ex)
			{
				Response.Write(ex.Message);
			}
			finally 
			{
				conn.Close();
			}

			// Stays -1 only when the procedure call raises a SqlException.
			return res;

		}
		protected void Page_Load(object sender, System.EventArgs e)
		{
			// 在此处放置用户代码以初始化页面
			if (!IsPostBack)
			{
				// Other votes are bound before the VoteID check, so that grid is filled even when
				// no vote is shown.
				this.BindOtherVotes();

				// A negative id means there is no vote to show, so only the no-vote panel stays
				// visible.
				if (this.VoteID < 0)
				{
					this.panelMain.Visible = false;
					this.panelNoVote.Visible = true;
					this.panelInfo.Visible = false;
					
				}
				else 
				{
					this.panelMain.Visible = true;
					this.panelNoVote.Visible = false;
					this.panelInfo.Visible = true;

					if (IsMulti)
					{
						this.panelMulti.Visible = true;
						this.panelSingle.Visible = false;
						
						BindMulti();

					}
					else	// single
					{
						this.panelMulti.Visible = false;
						this.panelSingle.Visible = true;
						
						BindSingle();

						
					}

					// Runs after the options are bound and fills the question, dates, total and
					// the results-link script.
					this.GetVoteInfo();

				}
			}
		}

		/// <summary>
		/// 绑定多选复选框
		/// </summary>
		private void BindMulti()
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
				adapter.Fill(ds);

				cblOptions.DataSource = ds.Tables[0].DefaultView;
				// The content column becomes each item's text and id becomes its value, which
				// DoVote later sends to VoteOption.
				cblOptions.DataTextField = "content";
				cblOptions.DataValueField = "id";
				cblOptions.DataBind();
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

		/// <summary>
		/// 绑定单选按钮
		/// </summary>
		private void BindSingle()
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
				adapter.Fill(ds);

				rblOptions.DataSource = ds.Tables[0].DefaultView;
				rblOptions.DataTextField = "content";
				rblOptions.DataValueField = "id";
				rblOptions.DataBind();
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

		/// <summary>
		/// 获得投票信息
		/// </summary>
		private void GetVoteInfo()
		{
			string conn_str = ConfigurationSettings.AppSettings["ConnectionString"];
			SqlConnection conn = new SqlConnection(conn_str);
			SqlCommand cmd = conn.CreateCommand();
			cmd.CommandText = "GetVote";
			cmd.CommandType = CommandType.StoredProcedure;
			cmd.Parameters.Add("@id",this.VoteID);

			try
			{
				conn.Open();
				SqlDataReader dr = cmd.ExecuteReader();

				if (dr.Read())
				{
					// Columns are read by position: 0 for the question, 1 and 2 for the dates and
					// 5 for the total count. GetVote must keep this column order.
					this.lblQuestion.Text = dr.GetString(0);
					this.lblStartdate.Text = dr.GetDateTime(1).ToShortDateString();
					this.lblEnddate.Text = dr.GetDateTime(2).ToShortDateString();
					this.lblTotalCount.Text = dr.GetInt32(5).ToString();

					// lbView's browser-side onclick opens ShowResult.aspx for the same vote id in
					// a new window.
					string script = string.Format("window.open('ShowResult.aspx?id={0}',null,'menubar=no,toolbar=no,width=500,height=300,fullscreen=2');",this.VoteID);
					this.lbView.Attributes.Add("onclick",script);
				}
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

		/// <summary>
		/// 绑定其他投票
		/// </summary>
		private void BindOtherVotes()
		{
			string conn_str = ConfigurationSettings.AppSettings["ConnectionString"];
			SqlConnection conn = new SqlConnection(conn_str);
			SqlCommand cmd = conn.CreateCommand();
			cmd.CommandText = "GetOtherVotes";
			cmd.CommandType = CommandType.StoredProcedure;
			cmd.Parameters.Add("@id",this.VoteID);

			SqlDataAdapter adapter = new SqlDataAdapter(cmd);
			DataSet ds = new DataSet();

			try
			{
				conn.Open();
				adapter.Fill(ds);

				dgOtherVotes.DataSource = ds.Tables[0].DefaultView;
				dgOtherVotes.DataBind();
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

		protected void lbVote_Click(object sender, System.EventArgs e)
		{
			if (!this.CheckInput())
			{
				Response.Write("<script>alert('请至少选择一个选项！');</script>");
				return ;
			}

			// A cookie named after the vote id marks this browser as having voted. It is only
			// added after DoVote succeeds, so a failed vote can be tried again.
			if (Request.Cookies[this.VoteID.ToString()] != null)
			{
				Response.Write("<script>alert('您已经投过票了，谢谢！');</script>");
			}
			else
			{
				HttpCookie cookie = new HttpCookie(this.VoteID.ToString());
				cookie.Value = "1";

				if (this.DoVote())
				{
					Response.Cookies.Add(cookie);
					Response.Write("<script>alert('投票成功！');</script>");
				}
			}

			// Reloads the labels so the total count reflects the vote just cast.
			this.GetVoteInfo();
		}

		/// <summary>
		/// 投票
		/// </summary>
		private bool DoVote()
		{
			// ok starts true and turns false if any VoteOption call fails. In multiple-choice
			// mode, options already counted stay counted, and each selected option uses its own
			// connection.
			bool ok = true;
			if (IsMulti)
			{
				foreach(ListItem item in cblOptions.Items)
				{
					if (item.Selected)
					{
						string conn_str = ConfigurationSettings.AppSettings["ConnectionString"];
						SqlConnection conn = new SqlConnection(conn_str);
						SqlCommand cmd = conn.CreateCommand();
						cmd.CommandText = "VoteOption";
						cmd.CommandType = CommandType.StoredProcedure;
						// item.Value is the option id bound from the id column in BindMulti.
						cmd.Parameters.Add("@id",Convert.ToInt32(item.Value));
			
						try
						{
							conn.Open();
							cmd.ExecuteNonQuery();
						}
						catch(SqlException ex)
						{
							Response.Write(ex.Message);
							ok = false;
						}
						finally 
						{
							conn.Close();
						}
					}
				}
			}
			else
			{
				string conn_str = ConfigurationSettings.AppSettings["ConnectionString"];
				SqlConnection conn = new SqlConnection(conn_str);
				SqlCommand cmd = conn.CreateCommand();
				cmd.CommandText = "VoteOption";
				cmd.CommandType = CommandType.StoredProcedure;
				// SelectedValue is the option id bound in BindSingle; CheckInput has already
				// required a selection.
				cmd.Parameters.Add("@id",Convert.ToInt32(rblOptions.SelectedValue));
			
				try
				{
					conn.Open();
					cmd.ExecuteNonQuery();
				}
				catch(SqlException ex)
				{
					Response.Write(ex.Message);
					ok = false;
				}
				finally 
				{
					conn.Close();
				}
			}
			return ok;
		}

		private bool CheckInput()
		{
			if (IsMulti)
			{
				// For a list control, SelectedIndex is the lowest selected index, so -1 means
				// nothing is checked.
				return cblOptions.SelectedIndex != -1;
			}
			else
			{
				return rblOptions.SelectedIndex != -1;
			}
		}
	}
}
