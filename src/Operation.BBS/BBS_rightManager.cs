/*
 * Reads and writes forum board access rights for roles and employees through the DBConnection
 * inherited from DB. GetRightByBoard runs an inline query joining boards, rights, roles and role
 * membership, then copies the first row into a BBS_RightInfo and turns text flags into booleans.
 * The paged and role listings return raw DataSets from stored procedures. The two update methods
 * send a BBS_RightInfo's values to stored procedures by position.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Specialized;
using ZalvoLio.Frame.Data;
using Operation.Dal;
using Operation.BBS;
namespace Operation.BBS
{
	/// <summary>
	/// 类BBS_rightManager繼承數據庫管理類Operation.Dal.DB。。
	/// </summary>
	public class BBS_rightManager : DB
	{
		
		/// <summary>
		/// 類構造器
		/// </summary>
		/// <param name="UserID">當前用戶編號</param>
		public BBS_rightManager(string UserID):base(UserID)
		{
			
		}
		/// <summary>
		/// Keeps the collection given to the second constructor; only its UserID entry reaches the
		/// base class, and a missing key passes null there, since the NameValueCollection indexer
		/// returns null for absent names.
		/// </summary>
		NameValueCollection m_datas;
		/// <summary>
		/// 構造方法
		/// </summary>
		/// <param name="datas">包昑UserID的NameValueCollection集合</param>
		public  BBS_rightManager(NameValueCollection datas):base(datas["UserID"]) 
		{
			m_datas=datas;
		}

		

		/// <summary>
		/// 通過版塊ID和當前用戶ID審出權限
		/// </summary>
		/// <param name="boardID">版塊ID</param>
		/// <param name="emId">員工ID</param>
		/// <returns>權限信息BBS_RightInfo</returns>
		public   BBS_RightInfo  GetRightByBoard(int boardID,int emId)  
		{
			// Only rights rows that link this employee, through one of their roles, to this board
			// survive the inner joins, so an employee with no such role gets no rows and the
			// method returns null.
			DataSet ds = DBConnection.ExecuteDataSet(CommandType.Text,"select b.* from bbs_board a "
				+" join bbs_right b on a.Id=b.boardId join role c on c.rlId=b.roleId"
				+" join roleUser d on d.rlId=c.rlId and d.emId="+emId
				+" where a.id="+boardID);
			BBS_RightInfo model=new BBS_RightInfo();
			// When the employee belongs to several roles with rights on the board, only the first
			// returned row is read; the query has no ORDER BY, so which role's row comes first is
			// up to the database.
			if(ds.Tables[0].Rows.Count>0)
			{
				model.ID=int.Parse(ds.Tables[0].Rows[0]["ID"].ToString());
				if(ds.Tables[0].Rows[0]["RoleID"].ToString()!="")
				{
					model.RoleID=int.Parse(ds.Tables[0].Rows[0]["RoleID"].ToString());
				}
				if(ds.Tables[0].Rows[0]["BoardID"].ToString()!="")
				{
					model.BoardID=int.Parse(ds.Tables[0].Rows[0]["BoardID"].ToString());
				}
				// Each flag follows the same rule: "1" or any casing of "true" gives true, and any
				// other non-empty text such as "0" or "False" gives false. An empty value, which
				// is what a database null becomes after ToString, leaves the model's default of
				// false. For example "TRUE" lowers to "true" and sets IsReadOnly.
				if(ds.Tables[0].Rows[0]["IsReadOnly"].ToString()!="")
				{
					if((ds.Tables[0].Rows[0]["IsReadOnly"].ToString()=="1")||(ds.Tables[0].Rows[0]["IsReadOnly"].ToString().ToLower()=="true"))
					{
						model.IsReadOnly=true;
					}
					else
					{
						model.IsReadOnly=false;
					}
				}
				if(ds.Tables[0].Rows[0]["IsReply"].ToString()!="")
				{
					if((ds.Tables[0].Rows[0]["IsReply"].ToString()=="1")||(ds.Tables[0].Rows[0]["IsReply"].ToString().ToLower()=="true"))
					{
						model.IsReply=true;
					}
					else
					{
						model.IsReply=false;
					}
				}
				if(ds.Tables[0].Rows[0]["IsAdd"].ToString()!="")
				{
					if((ds.Tables[0].Rows[0]["IsAdd"].ToString()=="1")||(ds.Tables[0].Rows[0]["IsAdd"].ToString().ToLower()=="true"))
					{
						model.IsAdd=true;
					}
					else
					{
						model.IsAdd=false;
					}
				}
				if(ds.Tables[0].Rows[0]["IsDelete"].ToString()!="")
				{
					if((ds.Tables[0].Rows[0]["IsDelete"].ToString()=="1")||(ds.Tables[0].Rows[0]["IsDelete"].ToString().ToLower()=="true"))
					{
						model.IsDelete=true;
					}
					else
					{
						model.IsDelete=false;
					}
				}
				if(ds.Tables[0].Rows[0]["IsShowBoard"].ToString()!="")
				{
					if((ds.Tables[0].Rows[0]["IsShowBoard"].ToString()=="1")||(ds.Tables[0].Rows[0]["IsShowBoard"].ToString().ToLower()=="true"))
					{
						model.IsShowBoard=true;
					}
					else
					{
						model.IsShowBoard=false;
					}
				}
				if(ds.Tables[0].Rows[0]["IsShowTitle"].ToString()!="")
				{
					if((ds.Tables[0].Rows[0]["IsShowTitle"].ToString()=="1")||(ds.Tables[0].Rows[0]["IsShowTitle"].ToString().ToLower()=="true"))
					{
						model.IsShowTitle=true;
					}
					else
					{
						model.IsShowTitle=false;
					}
				}
				if(ds.Tables[0].Rows[0]["IsShowAuthor"].ToString()!="")
				{
					if((ds.Tables[0].Rows[0]["IsShowAuthor"].ToString()=="1")||(ds.Tables[0].Rows[0]["IsShowAuthor"].ToString().ToLower()=="true"))
					{
						model.IsShowAuthor=true;
					}
					else
					{
						model.IsShowAuthor=false;
					}
				}
				if(ds.Tables[0].Rows[0]["IsShowRelation"].ToString()!="")
				{
					if((ds.Tables[0].Rows[0]["IsShowRelation"].ToString()=="1")||(ds.Tables[0].Rows[0]["IsShowRelation"].ToString().ToLower()=="true"))
					{
						model.IsShowRelation=true;
					}
					else
					{
						model.IsShowRelation=false;
					}
				}
				if(ds.Tables[0].Rows[0]["IsManager"].ToString()!="")
				{
					if((ds.Tables[0].Rows[0]["IsManager"].ToString()=="1")||(ds.Tables[0].Rows[0]["IsManager"].ToString().ToLower()=="true"))
					{
						model.IsManager=true;
					}
					else
					{
						model.IsManager=false;
					}
				}
				// The column is named here in lower case; the DataRow string indexer matches
				// column names without regard to case.
				if(ds.Tables[0].Rows[0]["epId"].ToString()!="")
				{
					model.EpId=int.Parse(ds.Tables[0].Rows[0]["epId"].ToString());
				}
				return model;
			}
			else
			{
				return null;
			}
		}
		
		/// <summary>
		/// 通過版塊編號取得人員訪問權限
		/// </summary>
		/// <param name="boardID">版塊編號</param>
		/// <param name="epId">企業編號</param>
		/// <param name="pageSize">每頁顯示記錄數</param>
		/// <param name="pageIndex">當前頁數</param>
		/// <param name="total">總記錄數</param>
		/// <returns>數據集</returns>
		public DataSet  GetUserBBS_RightByBoardID(int boardID,int epId,int pageSize,int pageIndex,out int total)
		{
			// A page index of 0 returns early with total set to 0 and a null DataSet, so callers
			// must handle null.
			if (pageIndex == 0)
			{
				total = 0;
				return null;
			}
			string strReturnColumn = "a.emName as userName,a.emId,d.*";
			// The left join keeps every employee of the enterprise, so employees without a
			// matching rights row come back with null right columns; a rights row matches when its
			// roleId equals the employee's emId.
			string strFromTables = "employee a left join bbs_right d on d.roleId=a.emId and d.boardId="+boardID;
			string strWhere = "where a.isOp=1 and a.epId="+epId;
			string strOrderBy = "a.emId";
			// The same table and where text are reused to build a separate count query, which is
			// handed to the procedure along with the paging values.
			string totalStr="select count(a.emId) from "+strFromTables+strWhere; 
			DbCommand cmd = DBConnection.GetStoredProcCommand("spCRM_GetRecordByPageWithOrderby");
			DBConnection.AddInParameter(cmd, "returnColumns", DbType.AnsiString, strReturnColumn);
			DBConnection.AddInParameter(cmd, "tblName", DbType.AnsiString, strFromTables);
			DBConnection.AddInParameter(cmd, "strWhere", DbType.AnsiString, strWhere);
			DBConnection.AddInParameter(cmd, "fldName", DbType.AnsiString, strOrderBy);
			DBConnection.AddInParameter(cmd, "PageSize", DbType.Int32, pageSize);
			DBConnection.AddInParameter(cmd, "PageIndex", DbType.Int32, pageIndex);
			DBConnection.AddInParameter(cmd, "totalStr", DbType.AnsiString, totalStr);
			DBConnection.AddOutParameter(cmd, "total", DbType.Int32, 0);
			DataSet ds =DBConnection.ExecuteDataSet(cmd);
			// An output parameter only holds its value after the command has run, so this read
			// must stay after ExecuteDataSet.
			total = Convert.ToInt32(DBConnection.GetParameterValue(cmd, "total"));
			return ds;
		}
		/// <summary>
		/// 通過版塊編號取得角色訪問權限
		/// </summary>
		/// <param name="epId">企業編號</param>
		/// <param name="boardId">版塊編號</param>
		/// <returns></returns>
		public DataSet GetRoleRightByBoard(int epId,int boardId)
		{
			// Arguments are passed by position, so their order has to follow the stored
			// procedure's parameter list; the same holds for the call below.
			return DBConnection.ExecuteDataSet("spBBS_GetRoleRightByBoard",epId,boardId);
		}
		public DataSet GetRightByRole(int epId,int rlId)
		{
			return DBConnection.ExecuteDataSet("spBBS_GetRightByRole",epId,rlId);
		}
		/// <summary>
		/// 通過權限ID 更新訪問權限
		/// </summary>
		/// <param name="model">權限信息</param>
		public  void UpdateRightsByID(BBS_RightInfo model)
		{
			try
			{
				// Values go by position: model.EpId comes first and the manager's own EpId comes
				// last, so the order of this list has to follow the procedure's parameters.
				DBConnection.ExecuteNonQuery("spBBS_UpdateRightByID",
					model.EpId,
					model.ID,
					model.IsReadOnly,
					model.IsReply,
					model.IsAdd,
					model.IsDelete,
					model.IsShowBoard,
					model.IsShowTitle,
					model.IsShowAuthor,
					model.IsShowRelation,
					model.IsManager,
					EpId
					);
			}
			catch(Exception err)
			{
				throw err;
			}
		}
		public void UpdateRightByRole(BBS_RightInfo model,int newRoleId,string type)
		{
			// Only the exact, case-sensitive text "easy" forces the three display flags to true,
			// and it does so on the caller's own model object before saving; any other type keeps
			// the flags as passed.
			if(type=="easy")
			{
				model.IsShowTitle=true;
				model.IsShowAuthor=true;
				model.IsShowRelation=true;
			}
			try
			{
				// newRoleId is sent first, ahead of the model's own RoleID, so the procedure
				// receives both values.
				DBConnection.ExecuteNonQuery("spBBS_UpdateRightByRole",
					newRoleId,
					model.ID,
					model.BoardID,
					model.RoleID,
					model.IsReadOnly,
					model.IsReply,
					model.IsAdd,
					model.IsDelete,
					model.IsShowBoard,
					model.IsShowTitle,
					model.IsShowAuthor,
					model.IsShowRelation,
					model.IsManager,
					model.EpId
					);
			}
			catch(Exception err)
			{
				throw err;
			}
		}

		
	}
}
