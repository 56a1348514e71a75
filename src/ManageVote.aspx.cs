using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using System.Data.SqlClient;

namespace book08
{
	public class ManageVote : System.Web.UI.Page
	{

		//hide properties, used in the viewstate
		public int SelectedVoteID
		{
			get
			{
				if(ViewState["SelectedVoteID"]==null)
					return (-1);
				else
					return Convert.ToInt32(ViewState["SelectedVoteID"]);
			}
			set
			{
				ViewState["SelectedVoteID"]=value;
			}
		}
		
		public int EditVoteID
		{
			get
			{
				if(ViewState["EditVoteID"]==null)
					return (-1);
				else
					return Convert.ToInt32(ViewState["EditVoteID"]);
			}
			set
			{
				ViewState["EditVoteID"]=value;
			}
		}
		
		public int EditOptionID
		{
			get
			{
				if(ViewState["EditOptionID"]==null)
					return (-1);
				else
					return Convert.ToInt32(ViewState["EditOptionID"]);
			}
			set
			{
				ViewState["EditOptionID"]=value;
			}
		}
		
		
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.LinkButton lbReturn;
		protected System.Web.UI.WebControls.LinkButton lbAddVote;
		protected System.Web.UI.WebControls.DataGrid dgVotes;
		protected System.Web.UI.WebControls.Panel panelOption;
		protected System.Web.UI.WebControls.DataGrid dgOptions;
		protected System.Web.UI.WebControls.TextBox tbNewOption;
		protected System.Web.UI.WebControls.LinkButton lbAddOption;
		protected System.Web.UI.WebControls.Panel panelAddVote;
		protected System.Web.UI.WebControls.TextBox tbQuestionAdd;
		protected System.Web.UI.WebControls.TextBox tbStartdateAdd;
		protected System.Web.UI.WebControls.TextBox tbEnddateAdd;
		protected System.Web.UI.WebControls.CheckBox cbMultiAdd;
		protected System.Web.UI.WebControls.CheckBox cbActiveAdd;
		protected System.Web.UI.WebControls.LinkButton lbAdd;
		protected System.Web.UI.WebControls.LinkButton lbCancel;


		protected void Page_Load(object sender, System.EventArgs e)
		{
			if (! IsPostBack)
			{
				BindGrid();    //bind the page on start up the first time	
				panelOption.Visible=!(SelectedVoteID == (-1));
				panelAddVote.Visible=false;
			}
			//add javascript to validate the the add option text box
			string sControlName=tbNewOption.UniqueID;
			string sScript=string.Format("return (document.all('{0}').value != '');",sControlName);
			lbAddOption.Attributes.Add("onclick",sScript);
		}

		private void BindGrid()
		{
			String connectionString=System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
			SqlConnection conn=new SqlConnection(connectionString);
	
			SqlCommand cmd=conn.CreateCommand();
			cmd.CommandText="GetAllVotes";
			cmd.CommandType=CommandType.StoredProcedure;
	
			SqlDataAdapter ad=new SqlDataAdapter(cmd);
			DataSet ds=new DataSet();
            
			try
			{
				conn.Open();
				ad.Fill(ds);
				dgVotes.DataSource= ds.Tables[0].DefaultView;
				dgVotes.DataBind();
			}
			catch(SqlException eSQL)
			{
				Response.Write(eSQL.Message);
			}
			finally
			{
				conn.Close();
			}
		}
		
		private void BindOptionGrid()
		{
			String connectionString=System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
			SqlConnection conn=new SqlConnection(connectionString);
	
			SqlCommand cmd=conn.CreateCommand();
			cmd.CommandText="GetOptions";
			cmd.CommandType=CommandType.StoredProcedure;
			cmd.Parameters.Add("@vote_id",SelectedVoteID);
	
			SqlDataAdapter ad=new SqlDataAdapter(cmd);
			DataSet ds=new DataSet();
            
			try
			{
				conn.Open();
				ad.Fill(ds);
				dgOptions.DataSource= ds.Tables[0].DefaultView;
				dgOptions.DataBind();
			}
			catch(SqlException eSQL)
			{
				Response.Write(eSQL.Message);
			}
			finally
			{
				conn.Close();
			}
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.dgVotes.ItemCreated += new System.Web.UI.WebControls.DataGridItemEventHandler(this.dgVotes_ItemCreated);
            this.dgVotes.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.dgVotes_ItemCommand);
            this.dgVotes.CancelCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.dgVotes_CancelCommand);
            this.dgVotes.EditCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.dgVotes_EditCommand);
            this.dgVotes.UpdateCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.dgVotes_UpdateCommand);
            this.dgVotes.DeleteCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.dgVotes_DeleteCommand);
            this.dgOptions.ItemCreated += new System.Web.UI.WebControls.DataGridItemEventHandler(this.dgOptions_ItemCreated);
            this.dgOptions.CancelCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.dgOptions_CancelCommand);
            this.dgOptions.EditCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.dgOptions_EditCommand);
            this.dgOptions.UpdateCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.dgOptions_UpdateCommand);
            this.dgOptions.DeleteCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.dgOptions_DeleteCommand);

		}
		#endregion

		//VOTES -- Part 1: Display

		#region dgVotes: View, Select, and Add Votes
		//This method intializes the delete link button to prompt a message.
		private void dgVotes_ItemCreated(object sender, DataGridItemEventArgs e)
		{
			// Only work with data items, skip the rest
			if (((e.Item.ItemType == ListItemType.Item) ||
				(e.Item.ItemType == ListItemType.AlternatingItem) ||
				(e.Item.ItemType == ListItemType.EditItem)) || 
				(e.Item.ItemType == ListItemType.SelectedItem)) 
			{
				LinkButton linkDelete=(LinkButton) e.Item.Cells[7].Controls[0];
				linkDelete.Attributes.Add("onclick","return confirm('您确定要删除该项投票吗？');");
			}
		}

		//This method manuly selects a items in the Datagrid when "select options" is pressed
		private void dgVotes_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			//the SelectedIndex property of the DataGrid will not work when controls of EditTemplate
			//and SellectedTemplates are accessed in the code behind. This methodology is employed here
			//to manually select a row in the DataGrid
			if (e.CommandName=="EditOption")
			{
				if (dgVotes.SelectedIndex != e.Item.ItemIndex)
					dgVotes.SelectedIndex = e.Item.ItemIndex;
				else
					dgVotes.SelectedIndex = -1;
				BindGrid();
				if (dgVotes.SelectedIndex != -1)
				{
					//grab the hidden value
					HtmlInputHidden hidden = null;
					if (dgVotes.EditItemIndex != e.Item.ItemIndex)
					{
						//not edit mode
						hidden=(HtmlInputHidden ) e.Item.Cells[0].FindControl("vote_id");
					}
					else
					{
						//edit mode
						hidden=(HtmlInputHidden ) e.Item.Cells[0].FindControl("vote_id_Edit");
					}
					int intVoteID=Convert.ToInt32(hidden.Value);
					//save to the ViewState
					SelectedVoteID = intVoteID;
					panelOption.Visible=true;
					panelAddVote.Visible=false;
					BindOptionGrid();
				}
				else
				{
					SelectedVoteID = -1;
					panelOption.Visible=false;
				}
			}
		}

		//Votes -- Part 2: Edit a vote in the DataGrid
		private void dgVotes_EditCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			int intSelectedIndex=e.Item.ItemIndex;
			//Grab the hidden value of the data item being edited
			HtmlInputHidden hidden=(HtmlInputHidden) dgVotes.Items[intSelectedIndex].Cells[0].FindControl("vote_id");
			EditVoteID=Convert.ToInt32(hidden.Value);  //Store it in the viewstate
			dgVotes.EditItemIndex = intSelectedIndex;
			BindGrid();
		}

		//votes -- Part 3: Update a Record in the DataGrid
		private void dgVotes_UpdateCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			DataGridItem item=dgVotes.Items[e.Item.ItemIndex];
			string question=((TextBox) item.FindControl("tbQuestion")).Text;
			string startdate=((TextBox) item.FindControl("tbStartdate")).Text;
			string enddate=((TextBox) item.FindControl("tbEnddate")).Text;
			bool multi=((CheckBox) item.FindControl("cbMultiEdit")).Checked;
            bool active = ((CheckBox)item.FindControl("cbActiveEdit")).Checked;
            
			String connectionString=System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
			SqlConnection conn=new SqlConnection(connectionString);
	
			SqlCommand cmd=conn.CreateCommand();
			cmd.CommandText="UpdateVote";
			cmd.CommandType=CommandType.StoredProcedure;
			cmd.Parameters.Add("@id",EditVoteID);
			cmd.Parameters.Add("@question",question);
			cmd.Parameters.Add("@start_date",startdate);
			cmd.Parameters.Add("@end_date",enddate);
			cmd.Parameters.Add("@type",multi);
			cmd.Parameters.Add("@active",active);
            
			try
			{
				//Open Database Connection
				conn.Open();
				//Update database
				cmd.ExecuteNonQuery();
				//Cancel edit mode
				dgVotes.EditItemIndex = -1;
				//Rebind data
				BindGrid();
			}
			catch(SqlException eSQL)
			{
				Response.Write(eSQL.Message);
			}
			finally
			{
				conn.Close();
			}
		}

		//votes -- Part 4: Cancel an edit
		private void dgVotes_CancelCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			//Cancel edit mode
			dgVotes.EditItemIndex = -1;
			//Rebind data
			BindGrid();
		}

		//votes -- Part 5: Delete a record from the DataGrid
		private void dgVotes_DeleteCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			HtmlInputHidden hidden=(HtmlInputHidden ) e.Item.Cells[0].FindControl("vote_id");
			if (hidden==null)
				return;
			int intDeleteVoteId=Convert.ToInt32(hidden.Value);

			//Delete the vote
			String connectionString=System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
			SqlConnection conn=new SqlConnection(connectionString);
	
			SqlCommand cmd=conn.CreateCommand();
			cmd.CommandText="DeleteVote";
			cmd.CommandType=CommandType.StoredProcedure;
			cmd.Parameters.Add("@id",intDeleteVoteId);

			try
			{
				conn.Open();
				cmd.ExecuteNonQuery();
				if (intDeleteVoteId == SelectedVoteID)
				{
					dgVotes.SelectedIndex = -1;
					SelectedVoteID = -1;
					panelOption.Visible=false;
				}
				
			}
			catch(SqlException eSQL)
			{
				Response.Write(eSQL.Message + intDeleteVoteId.ToString());
			}
			finally
			{
				conn.Close();
			}
			
			//While Here Fix The Current Page Index
			dgVotes.CurrentPageIndex=0;
			//Rebind data
			BindGrid();
		}
		#endregion
		
		//OPTIONS -- Part 1: Display, Select and Add an Option in the DataGrid
		#region dgOptions: View, Select, Add, and Delete Options
		//This method initializes the delete link button to prompt a message.
		private void dgOptions_ItemCreated(object sender, DataGridItemEventArgs e)
		{
			// Only work with data items, skip the rest
			if (((e.Item.ItemType == ListItemType.Item) ||
				(e.Item.ItemType == ListItemType.AlternatingItem) ||
				(e.Item.ItemType == ListItemType.EditItem)) || 
				(e.Item.ItemType == ListItemType.SelectedItem)) 
			{
				LinkButton linkDelete=(LinkButton) e.Item.Cells[2].Controls[0];
				linkDelete.Attributes.Add("onclick","return confirm('您确定要删除该选项吗？');");
			}
		}

		//options -- Part 2; Delete an Option in the DataGrid
		private void dgOptions_DeleteCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			int intSelectedIndex=e.Item.ItemIndex;
			//Grab the hidden value of the data item being deleted
			DataGridItem item=dgOptions.Items[intSelectedIndex];
			HtmlInputHidden hidden=null;
			if (dgOptions.EditItemIndex != e.Item.ItemIndex)
			{
				hidden=(HtmlInputHidden) item.Cells[0].FindControl("option_id");
			}
			else
			{
				hidden=(HtmlInputHidden) item.Cells[0].FindControl("option_id_Edit");
			}
			int intDeleteOptionId=Convert.ToInt32(hidden.Value);
			
			String connectionString=System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
			SqlConnection conn=new SqlConnection(connectionString);
	
			SqlCommand cmd=conn.CreateCommand();
			cmd.CommandText="DeleteOption";
			cmd.CommandType=CommandType.StoredProcedure;
			cmd.Parameters.Add("@id",intDeleteOptionId);

			try
			{
				conn.Open();
				cmd.ExecuteNonQuery();
				BindOptionGrid();
				
			}
			catch(SqlException eSQL)
			{
				Response.Write(eSQL.Message);
			}
			finally
			{
				conn.Close();
			}
		}

		//options -- Part 3: Edit an Option in the DataGrid
		private void dgOptions_EditCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			int intSelectedIndex=e.Item.ItemIndex;
			//Grab the hidden value of the data item being edited
			HtmlInputHidden hidden=(HtmlInputHidden ) dgOptions.Items[intSelectedIndex].Cells[0].FindControl("option_id");
			EditOptionID=Convert.ToInt32(hidden.Value);
			dgOptions.EditItemIndex = intSelectedIndex;
			BindOptionGrid();
		}
		
		//options -- Part 4: Cancel an Option Edit
		private void dgOptions_CancelCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			//Cancel edit mode
			dgOptions.EditItemIndex = -1;
			//Rebind data
			BindOptionGrid();
		}

		//options -- Part 5: Update the Option in the DataGrid
		private void dgOptions_UpdateCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			TextBox tbContentEdit=(TextBox) e.Item.Cells[0].FindControl("tbContentEdit");
			String connectionString=System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
			SqlConnection conn=new SqlConnection(connectionString);
	
			SqlCommand cmd=conn.CreateCommand();
			cmd.CommandText="UpdateOption";
			cmd.CommandType=CommandType.StoredProcedure;
			cmd.Parameters.Add("@id",EditOptionID);
			cmd.Parameters.Add("@content",tbContentEdit.Text);
            
			try
			{
				//Open Database Connection
				conn.Open();
				//Update database
				cmd.ExecuteNonQuery();
				//Cancel edit mode
				dgOptions.EditItemIndex = -1;
				//Rebind data
				BindOptionGrid();
			}
			catch(SqlException eSQL)
			{
				Response.Write(eSQL.Message);
			}
			finally
			{
				conn.Close();
			}

		}
		#endregion

	
		protected void lbAddVote_Click(object sender, System.EventArgs e)
		{
			panelAddVote.Visible=true;
			panelOption.Visible=false;
			dgVotes.SelectedIndex = -1;
			BindGrid();
		}

		protected void lbAdd_Click(object sender, System.EventArgs e)
		{
			String connectionString=System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
			SqlConnection conn=new SqlConnection(connectionString);
	
			SqlCommand cmd=conn.CreateCommand();
			cmd.CommandText="AddVote";
			cmd.CommandType=CommandType.StoredProcedure;
			cmd.Parameters.Add("@question",tbQuestionAdd.Text);
			cmd.Parameters.Add("@start_date",tbStartdateAdd.Text);
			cmd.Parameters.Add("@end_date",tbEnddateAdd.Text);
			cmd.Parameters.Add("@type",cbMultiAdd.Checked);
			cmd.Parameters.Add("@active",cbActiveAdd.Checked);
			
			try
			{
				conn.Open();
				cmd.ExecuteNonQuery();
				BindGrid();
				panelAddVote.Visible=false;
			}
			catch(SqlException eSQL)
			{
				Response.Write(eSQL.Message);
			}
			finally
			{
				conn.Close();
			}
		}

		protected void lbCancel_Click(object sender, System.EventArgs e)
		{
			panelAddVote.Visible=false;
		}

		protected void lbAddOption_Click(object sender, System.EventArgs e)
		{
			String connectionString=System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
			SqlConnection conn=new SqlConnection(connectionString);
	
			SqlCommand cmd=conn.CreateCommand();
			cmd.CommandText="AddOption";
			cmd.CommandType=CommandType.StoredProcedure;
			cmd.Parameters.Add("@vote_id",SelectedVoteID);
			cmd.Parameters.Add("@content",tbNewOption.Text);
			
			try
			{
				conn.Open();
				cmd.ExecuteNonQuery();
				BindOptionGrid();
			}
			catch(SqlException eSQL)
			{
				Response.Write(eSQL.Message);
			}
			finally
			{
				conn.Close();
			}
		}

		protected void lbReturn_Click(object sender, System.EventArgs e)
		{
			Response.Redirect(@"~/ShowVote.aspx");
		}
	}
}
