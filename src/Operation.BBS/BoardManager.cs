/*
 * Reads and maintains forum boards in BBS_Board. Every board is scoped to an epId and placed in a
 * tree through ParentID and a ClassID code that begins with its parent's code. Read queries are
 * built as SQL text and run through the inherited DBConnection, and most filtered lookups go
 * through the two GetList overloads. Adding, updating, deleting and saving favorites go to stored
 * procedures. Merging and deleting run several statements in one transaction, so that moving
 * subjects, removing the row, decrementing the parent's child_count and renumbering sibling codes
 * either all apply or none do. Some methods take epId as an argument and others use the inherited
 * EpId.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Collections.Specialized;
using System.Text;
using System.Data.SqlClient;
using Operation.Dal;

namespace Operation.BBS
{
	/// <summary>
	/// [版块维护]数据层
	/// </summary>
	public class BoardManager :DB
	{
		/// <summary>
		/// Holds the collection given to the second constructor; it stays null when the object is
		/// built from a user ID alone.
		/// </summary>
		NameValueCollection m_datas;

		public BoardManager(string UserID)
			: base(UserID)
		{ 
		}

		/// <summary>
		/// The user ID handed to the base class is read from the "UserID" key of the collection.
		/// </summary>
		public BoardManager(NameValueCollection datas):base( datas["UserID"])
		{
			m_datas = datas;
		}

		#region  BasicMethod

		/// <summary>
		/// 获取当前帐套所有版块
		/// </summary>
		public DataSet GetListAllBoards(int epId)
		{
			// A child's ClassID extends its parent's, so sorting by ClassID puts each board
			// directly after its parent, e.g. "A" before "A1" before "B".
			return GetList("epId=" + epId + " order by ClassID ");
		}

		/// <summary>
		/// 获取当前帐套指定分类码下的版块
		/// </summary>
		public DataSet GetListByClass(int epId,string classId)
		{
			// The LIKE prefix match returns the board with this code together with every board
			// whose code starts with it, which means all its descendants.
			return GetList("epId=" + epId + " and classId like '" + EscapeSql(classId) + "%'  order by ClassID ");
		}

		/// <summary>
		/// 获取记录列表
		/// </summary>
		public DataSet GetList(string strWhere)
		{
			StringBuilder strSql = new StringBuilder();
			strSql.Append("select * ");
			strSql.Append(" FROM BBS_Board ");
			// The filter is appended verbatim after "where", so it may carry an order by clause.
			// An empty or blank filter returns every row of every epId, and a null filter throws
			// on Trim.
			if (strWhere.Trim() != "")
			{
				strSql.Append(" where " + strWhere);
			}
			return DBConnection.ExecuteDataSet(CommandType.Text, strSql.ToString());
		}

		/// <summary>
		/// 获取记录列表
		/// </summary>
		public IDataReader GetListDDL()
		{
			// Reads theme IDs and names from BBS_Theme, not from boards; the caller owns the
			// returned reader and must dispose it.
			string strSql = "select ID,Name from BBS_Theme ";
			return DBConnection.ExecuteReader(CommandType.Text, strSql);
		}


		/// <summary>
		/// 得到一个对象实体
		/// </summary>
		public Board GetModel(int ID)
		{			
			Board model = new Board();
			// The lookup is limited to the inherited EpId, so a board from another epId is treated
			// as not found.
			DataSet ds = DBConnection.ExecuteDataSet(CommandType.Text, "select * from BBS_Board where ID=" + ID + " and epId=" + EpId);

			// ID is set before the row check, but the model is returned only when a row exists;
			// otherwise the method returns null.
			model.ID = ID;
			if (ds.Tables[0].Rows.Count > 0)
			{
				model.Name = ds.Tables[0].Rows[0]["Name"].ToString();
				model.ClassID = ds.Tables[0].Rows[0]["ClassID"].ToString();
				model.ParentID = ds.Tables[0].Rows[0]["ParentID"].ToString();
				// Flag columns count as true for "1" or any casing of "true". An empty value, such
				// as a DBNull, leaves the property at its default.
				if (ds.Tables[0].Rows[0]["IsBoard"].ToString() != "")
				{
					if ((ds.Tables[0].Rows[0]["IsBoard"].ToString() == "1") || (ds.Tables[0].Rows[0]["IsBoard"].ToString().ToLower() == "true"))
					{
						model.IsBoard = true;
					}
					else
					{
						model.IsBoard = false;
					}
				}
				// Numeric columns are parsed only when non-empty; non-numeric text makes int.Parse
				// throw.
				if (ds.Tables[0].Rows[0]["Child_number"].ToString() != "")
				{
					model.Child_number = int.Parse(ds.Tables[0].Rows[0]["Child_number"].ToString());
				}
				if (ds.Tables[0].Rows[0]["Child_count"].ToString() != "")
				{
					model.Child_count = int.Parse(ds.Tables[0].Rows[0]["Child_count"].ToString());
				}
				if (ds.Tables[0].Rows[0]["SortNum"].ToString() != "")
				{
					model.SortNum = int.Parse(ds.Tables[0].Rows[0]["SortNum"].ToString());
				}
				model.Note = ds.Tables[0].Rows[0]["Note"].ToString();
				model.FontColor = ds.Tables[0].Rows[0]["FontColor"].ToString();
				model.ImgUrl = ds.Tables[0].Rows[0]["ImgUrl"].ToString();
				if (ds.Tables[0].Rows[0]["IsSystem"].ToString() != "")
				{
					if ((ds.Tables[0].Rows[0]["IsSystem"].ToString() == "1") || (ds.Tables[0].Rows[0]["IsSystem"].ToString().ToLower() == "true"))
					{
						model.IsSystem = true;
					}
					else
					{
						model.IsSystem = false;
					}
				}
				if (ds.Tables[0].Rows[0]["IsNewArticle"].ToString() != "")
				{
					if ((ds.Tables[0].Rows[0]["IsNewArticle"].ToString() == "1") || (ds.Tables[0].Rows[0]["IsNewArticle"].ToString().ToLower() == "true"))
					{
						model.IsNewArticle = true;
					}
					else
					{
						model.IsNewArticle = false;
					}
				}
				model.Master = ds.Tables[0].Rows[0]["Master"].ToString();
				if (ds.Tables[0].Rows[0]["IsExpand"].ToString() != "")
				{
					if ((ds.Tables[0].Rows[0]["IsExpand"].ToString() == "1") || (ds.Tables[0].Rows[0]["IsExpand"].ToString().ToLower() == "true"))
					{
						model.IsExpand = true;
					}
					else
					{
						model.IsExpand = false;
					}
				}
				if (ds.Tables[0].Rows[0]["IsReply"].ToString() != "")
				{
					if ((ds.Tables[0].Rows[0]["IsReply"].ToString() == "1") || (ds.Tables[0].Rows[0]["IsReply"].ToString().ToLower() == "true"))
					{
						model.IsReply = true;
					}
					else
					{
						model.IsReply = false;
					}
				}
				if (ds.Tables[0].Rows[0]["ThemeID"].ToString() != "")
				{
					model.ThemeID = int.Parse(ds.Tables[0].Rows[0]["ThemeID"].ToString());
				}
				return model;
			}
			else
			{
				return null;
			}
		}


        /// <summary>
        /// 版块名称是否已存在
        /// </summary>
        public bool CheckName(string Name)
        {
            string strSql = "select ID from BBS_Board where Name='" + EscapeSql(Name) + "' and epId=" + EpId;
            // ExecuteScalar yields null when no row matches, so any board with this exact name in
            // the current EpId makes this return true.
            if (DBConnection.ExecuteScalar(CommandType.Text, strSql) != null)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

		/// <summary>
		/// 获得当前职工所在同一级的下一递增分类码
		/// </summary>
		public void GetNewCurrentClassId(int epId,int emId,string tableName, string parentId, out string classId)
		{
            classId = "";
			// The procedure's rows are read in order and classId keeps the value of the last row;
			// it stays "" when no row comes back.
			IDataReader reader = DBConnection.ExecuteReader("spCRM_GetNewCurrentClassId", epId, emId, tableName, parentId);
			try
			{
				while (reader.Read())
				{
					classId = (string)reader["classId"];
				}
			}
			finally
			{
				// Disposing in finally releases the reader even when the string cast fails on a
				// non-string value.
				reader.Dispose();
			}
		}

		/// <summary>
		/// 获取名称是否重复
		/// </summary>
		public bool IsBoardExists(string boardName, int epId)
		{
			// Unlike CheckName, this uses the epId argument and counts rows, so a missing name
			// gives 0 rather than null.
			int count = (int)DBConnection.ExecuteScalar(CommandType.Text,"select count(ID) as total from BBS_Board where epId=" + epId + " and Name='" + EscapeSql(boardName) + "'");
			if (count > 0) return true;
			else
				return false;
		}

        /// <summary>
        /// 增加一条数据
        /// </summary>
        public int Add(Board model)
        {
            // Arguments bind to the procedure's parameters by position, so their order must match
            // the procedure; here Child_count comes before Child_number, the reverse of Update.
            // The procedure's scalar result is returned as an int.
            return (int)DBConnection.ExecuteScalar("spBBS_AddBoard", 
                model.Name,model.ClassID,model.ParentID,model.IsBoard,model.Child_count,
                model.Child_number,model.SortNum,model.Note,model.FontColor,model.ImgUrl,
                model.IsSystem,model.IsNewArticle,model.Master,model.IsExpand,
                model.IsReply,model.ThemeID,model.TypeID,model.EpId);
        }

        /// <summary>
        /// 更新一条数据
        /// </summary>
        public void Update(Board model)
        {
            // Uses the inherited EpId rather than model.EpId and passes no TypeID.
            DBConnection.ExecuteNonQuery("spBBS_UpdateBoard", 
                model.ID, model.Name, model.ClassID, model.ParentID, model.IsBoard, 
                model.Child_number, model.Child_count, model.SortNum, model.Note, model.FontColor, 
                model.ImgUrl, model.IsSystem, model.IsNewArticle, model.Master, model.IsExpand, 
                model.IsReply, model.ThemeID,EpId);
        }


		/// <summary>
		/// 版块主题数
		/// </summary>
		public int TotalSubjectByBoard(int boardID)
		{
            string strSql = "select count(ID) as Total from BBS_Subject where boardId=" + boardID + " and epId=" + EpId;
			int total=(int)DBConnection.ExecuteScalar(CommandType.Text,strSql);
			// count(ID) gives 0 when the board has no subjects, so the result is either 0 or the
			// count.
			if (total< 1)
			{
				return 0;
			}
			else
			{
				return total;
			}
		}


		/// <summary>
		/// 获取可合并的版块
		/// </summary>
		public DataSet GetListCanMergeBoard(int epId,int boardId)
		{
            string strSelect = "ID,Name";
			// The order by clause rides inside the filter string and relies on GetList appending
			// it verbatim. IsBoard=1 and ID<> keep only boards other than the one being merged.
			string strWhere="IsBoard=1 and ID<>" + boardId + " and epId=" + epId + " order by ClassID,SortNum";
			return GetList(strSelect,strWhere);
		}


		/// <summary>
		/// 获取记录列表
		/// </summary>
		public DataSet GetList(string strSelect,string strWhere)
		{
			StringBuilder strSql=new StringBuilder();
			strSql.Append("select " + strSelect + " ");
			strSql.Append(" FROM BBS_Board ");
			if(strWhere.Trim()!="")
			{
				strSql.Append(" where "+strWhere);
			}
			return DBConnection.ExecuteDataSet(CommandType.Text,strSql.ToString());
		}


		/// <summary>
		/// 获取版块的分类码
		/// </summary>
		public string GetClassIDbyBoardID(int epId,int boardID)
		{
			// Returns null when no board matches.
			return (string)DBConnection.ExecuteScalar(CommandType.Text,"select ClassID from BBS_Board where epId=" + epId + " and ID=" + boardID);
		}


		/// <summary>
		/// 存在下级版块
		/// </summary>
		public bool GetListHasSonByBoard(int boardId)
		{
            string strSql = "select child_number from BBS_Board where Id=" + boardId + " and epId=" + EpId;
			// Convert.ToInt32 turns a null scalar into 0, so a missing board reports no children.
			if (Convert.ToInt32(DBConnection.ExecuteScalar(CommandType.Text, strSql)) > 0)
			{
				return true;
			}
			else
			{
				return false;
			}
		}


		/// <summary>
		/// 同级版块合并
		/// </summary>
		/// <param name="sourceID">被合并的版块</param>
		/// <param name="destID">合并到的版块</param>
		public bool MergeBoardSameLevel(int epId, int sourceID,int destID,string parentID, int sortNum)
		{
			string sourceClassId=GetClassIDbyBoardID(epId,sourceID);
			string destClassId=GetClassIDbyBoardID(epId,destID);
			// Merging a board into itself changes nothing and reports false.
			if (sourceID==destID)
			{
				return false;
			}

			using (DbConnection connection = DBConnection.CreateConnection())
			{
				connection.Open();
				// All statements below pass tran, so they commit or roll back together.
				DbTransaction tran = connection.BeginTransaction();
				try
				{
                    // Subjects are moved to the destination before the source row is deleted, so
                    // none are left pointing at a removed board.
                    DBConnection.ExecuteNonQuery(tran, CommandType.Text, "update BBS_Subject set boardId=" + destID + " where epId=" + epId + " and boardId=" + sourceID);
                    DBConnection.ExecuteNonQuery(tran, CommandType.Text, "delete from BBS_Board where ID=" + sourceID + " and epId=" + epId);
                    // The parent is located by ClassID equal to parentID, which means parentID
                    // holds the parent's code.
                    DBConnection.ExecuteNonQuery(tran, CommandType.Text, "update BBS_Board set child_count=child_count-1 where epId=" + epId + " and classId='" + EscapeSql(parentID) + "'");

					
					//获得被删除节点的同级
					int lastLength = int.Parse(sourceClassId.Substring(sourceClassId.Length - 1, 1));
					// Closes the gap left in the sibling codes by comparing only the last
					// character. If the source code ends in 3, siblings ending in 4 and 5 become
					// ...3 and ...4. A last character that is not a digit makes int.Parse throw,
					// which rolls back the transaction.
					string strSql = "update BBS_Board set classId=cast(left(classId,len(classId)-1) as varchar)+cast(right(classId,1)-1 as varchar) where epId=" + epId + " and parentId='" + EscapeSql(parentID) + "' and right(classId,1)>" + lastLength;

					DBConnection.ExecuteNonQuery(tran, CommandType.Text, strSql);

					tran.Commit();
					return true;
				}
				catch
				{
					// Any failure undoes every step and is reported as false instead of an
					// exception.
					tran.Rollback();

					return false;
				}
			}
		}

		/// <summary>
		/// 删除空的版块
		/// </summary>
		public void DeleteEmptyBoard(int epId,int ID,string parentID,string classId)
		{
			using (DbConnection connection = DBConnection.CreateConnection())
			{
				connection.Open();
				DbTransaction tran = connection.BeginTransaction();
				try
				{
                    // Only the board row is removed; BBS_Subject is not touched here.
                    DBConnection.ExecuteNonQuery(tran, CommandType.Text, "delete from BBS_Board where ID=" + ID + " and epId=" + epId);
                    DBConnection.ExecuteNonQuery(tran, CommandType.Text, "update BBS_Board set child_count=child_count-1 where epId=" + epId + " and ClassID='" + EscapeSql(parentID) + "'");

					//获得被删除节点的同级
					int lastLength = int.Parse(classId.Substring(classId.Length - 1, 1));
                    // Same last-digit renumbering of the remaining siblings as in
                    // MergeBoardSameLevel.
                    DBConnection.ExecuteNonQuery(tran, CommandType.Text, "update BBS_Board set classId=left(classId,len(classId)-1)+cast(right(classId,1)-1 as varchar) where epId=" + epId + " and parentId='" + EscapeSql(parentID) + "' and right(classId,1)>" + lastLength);

					tran.Commit();
				}
				catch
				{
					tran.Rollback();
					// Unlike the merge methods, the exception is rethrown after rollback.
					throw;
				}
			}
		}


		/// <summary>
		/// 非同级版块合并
		/// </summary>
		public bool MergeBoardNextLevel(int boardID,string currentClassID,string parentID, int sortNum)
		{
            string classId;
            // The sort number is computed before the transaction starts, through a separate query.
            int newSortNum = CreateSortNum(parentID);

            using (DbConnection connection = DBConnection.CreateConnection())
			{
				connection.Open();
				DbTransaction tran = connection.BeginTransaction();
				try
				{
					// CreateSortNum is queried again here; it matches newSortNum unless sibling
					// rows change in between.
					DBConnection.ExecuteNonQuery(tran, CommandType.Text, "update BBS_Board set SortNum=" + CreateSortNum(parentID) +
																			" where ID=" + boardID + " and epId=" + EpId);
                    // The new code is the board's stored ParentID plus 100000+newSortNum as text;
                    // a sort number of 4 appends "100004".
                    DBConnection.ExecuteNonQuery(tran, CommandType.Text, "update BBS_Board set ClassID= ParentID + cast((100000+ " + newSortNum + ") as varchar) where ID=" + boardID + " and epId=" + EpId);
                    // Rebuilt in memory from the parentID argument, which must equal the stored
                    // ParentID for the next step to match the new code.
                    classId = parentID + Convert.ToString(100000 + newSortNum);

                    // Direct children are pointed at the new code through ParentID; their own
                    // ClassID values are not rewritten here.
                    DBConnection.ExecuteNonQuery(tran, CommandType.Text, "update BBS_Board set ParentID='" + EscapeSql(classId) + "' where ParentID='" + EscapeSql(currentClassID) + "' and epId=" + EpId);
					tran.Commit();

					return true;
				}
				catch
				{
					tran.Rollback();
					return false;
				}
			}
		}

		/// <summary>
		/// 产生排序号
		/// </summary>
		public int CreateSortNum(string parentID)
		{
			int num = GetMaxSortNumByBoard(parentID);

			//获得同级版块的最大序列号后,整个序列号加上一个递增的数字
			num++;
			// One more than the largest sibling sort number, so the first child under a parent
			// gets 1.
			return num;
		}


		/// <summary>
		/// 获得同级版块的最大序列号
		/// </summary>
		public int GetMaxSortNumByBoard(string parentID)
		{
			StringBuilder strSQL=new StringBuilder();

            // isnull turns an empty result into 0. ParentID<>ClassID and the prefix match limit
            // the maximum to real children of parentID.
            strSQL.Append("select isnull(max(SortNum),0) as SortNumTotal from BBS_Board where ParentID='" + EscapeSql(parentID) +
                "'and ParentID<>ClassID and ClassID like '" + EscapeSql(parentID) + "%' and epId=" + EpId);

			return (int)DBConnection.ExecuteScalar(CommandType.Text,strSQL.ToString());
		}


		/// <summary>
		/// 删除版块,利用存储过程
		/// </summary>
		public bool DeleteBoard(int epId,int boardId,string parentId,string classId)
		{
			using (DbConnection connection = DBConnection.CreateConnection())
			{
				connection.Open();
				DbTransaction tran = connection.BeginTransaction();
				try
				{
					// The procedure runs inside the transaction; any error rolls it back and the
					// method returns false.
					DBConnection.ExecuteNonQuery(tran, "spBBS_DeleteBoard", epId, boardId, parentId, classId);

					tran.Commit();

					return true;
				}
				catch
				{
					tran.Rollback();

					return false;
				}
			}
		}

		/// <summary>
		/// 获取职工有权查看的指定分类码下的版块
		/// </summary>
		public DataSet GetBoardsByClassID(int epId, string classID, int empID)
		{
			StringBuilder strSql = new StringBuilder();
			// A board is returned when one of the employee's roles has isShowBoard=1 for it; each
			// matching role adds its own row.
			strSql.Append("select a.* from BBS_Board a join bbs_right b on a.Id=b.boardId and b.isShowBoard=1 and b.epId=" + epId +
				" join role c on c.rlId=b.roleId join roleUser d on d.rlId=c.rlId where d.epId=" + epId +
				" and d.emId=" + empID + " and a.ClassID like '" + EscapeSql(classID) + "%' order by a.ClassID");
			return DBConnection.ExecuteDataSet(CommandType.Text, strSql.ToString());
		}

		/// <summary>
		/// 获取版块名称
		/// </summary>
		public string GetBoardNameById(int boardID)
		{
			return (string)DBConnection.ExecuteScalar(CommandType.Text, "select Name from BBS_Board where ID=" + boardID + " and epId=" + EpId);
		}

		/// <summary>
		/// 获取职工收藏的版块
		/// </summary>
		public DataSet GetMyfavorite(int emId, int epId)
		{
			StringBuilder strSql = new StringBuilder();
			// Favorites are ObjectsRelation rows linking a board (object A, type 'bbs') to the
			// employee (object B). A board is listed only while one of the employee's roles may
			// still see it, and isAdd comes from that role's right.
			strSql.Append("select b.Id,b.name,e.isAdd from ObjectsRelation a join bbs_board b on a.objectAId=b.Id and objectAtype='bbs' and objectBtype='employee' join employee c on a.objectBId=c.emId and c.emId=" + emId +
				" join bbs_right e on e.boardId=b.Id and e.isShowBoard=1 join roleUser g on g.emId=c.emId join role f on g.rlId=f.rlId and f.rlId=e.roleId where a.epId=" + epId +
				" order by b.classId");
			return DBConnection.ExecuteDataSet(CommandType.Text, strSql.ToString());
		}

		/// <summary>
		/// 更新收藏版块的顺序
		/// </summary>
		public void UpdateMyfavoriteOrder(int userid, string infos)
		{
			try
			{
				// The catch below rethrows unchanged, so errors reach the caller as if there were
				// no try.
				DBConnection.ExecuteNonQuery("spBBS_MyfavoriteOrderset", userid, infos);
			}
			catch (Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// 保存收藏的版块
		/// </summary>
		public void SaveMyfavorite(int epId, int emId, ArrayList objectIds)
		{
			string strObjectIds = "";
			foreach (object objectId in objectIds)
			{
				// Every ID is followed by a comma: 3 and 7 give "3,7,", and an empty list gives
				// "".
				strObjectIds = strObjectIds + objectId + ",";
			}
			try
			{
				DBConnection.ExecuteNonQuery("spBBS_SaveMyfavorite", epId, emId, strObjectIds);
			}
			catch (Exception)
			{
				throw;
			}
		}

		#endregion  BasicMethod
	}
}
