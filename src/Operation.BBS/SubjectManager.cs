/*
 * Reads and writes forum posts in the BBS_Subject table for one account set, building SQL text and
 * stored-procedure calls through the DBConnection member. A top-level subject is a row whose
 * parentId equals its own Id, and its replies carry that Id as parentId; listing, detail, deletion
 * and move queries all depend on this rule. Paged listing goes through GetListByCondition, which
 * glues FROM, WHERE and ORDER BY fragments together and passes them to a paging stored procedure.
 * Most filters use the EpId member rather than a parameter, so one instance serves a single
 * account set.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.Data.Common;
using System.Net;
using System.Text;
using ZalvoLio.Frame.Data;
using Operation.AttachMent;
using Operation.Dal;
using Operation.SysSetting;

namespace Operation.BBS
{
    /// <summary>
    /// Each instance passes a user id to its base constructor. The methods are independent, and
    /// none needs to be called before another.
    /// </summary>
    public class SubjectManager : DB
    {
        /// <summary>
        /// Set only by the collection constructor; it stays null when the string constructor is
        /// used.
        /// </summary>
        private NameValueCollection m_datas;

        public SubjectManager(string UserID)
            : base(UserID)
        {
        }

        /// <summary>
        /// The collection must contain a "UserID" entry, because its value is read before the
        /// collection itself is stored.
        /// </summary>
        public SubjectManager(NameValueCollection datas)
            : base(datas["UserID"])
        {
            m_datas = datas;
        }

        /// <summary>
        /// 按方式查询主题文章
        /// </summary>
        /// <param name="condition">查询方式</param>
        /// <param name="boardId">板块</param>
        /// <param name="pageSize">页尺寸</param>
        /// <param name="pageIndex">当前页码</param>
        /// <param name="strFrom">from 语句（可以为空）</param>
        /// <param name="strWhere"> where 语句</param>
        /// <param name="strOrder"> order by语句（可以为空）</param>
        /// <param name="total">总数</param>
        /// <returns>DataSet</returns>
        public DataSet GetListByCondition(string condition, int boardId, int epId,int emId, int pageSize, int pageIndex, string strFrom,
                                          string strWhere, string strOrder, out int total)
        {
            // A page index of 0 returns null rather than an empty DataSet, with total 0, so
            // callers must null-check the result.
            if (pageIndex == 0)
            {
                total = 0;
                return null;
            }
            // Passed as fldName, the key column for the paging procedure; fldname holds the
            // columns actually returned.
            string columns = "a.Id";
            string fldname = "a.*,b.name as boardName";
            string con = "";
            // The default FROM clause keeps only subjects in boards where a role held by employee
            // emId has both isShowBoard and isShowTitle set, so visibility comes from the joins. A
            // non-empty strFrom replaces all of this.
            if (strFrom == "")
            {
                strFrom =
                    " bbs_subject a join bbs_board b on b.Id=a.boardId and a.epId=b.epId join bbs_right c on c.boardId=b.Id and isShowBoard=1 and isShowTitle=1 and b.epId=c.epId and c.epId=" +
                    epId + " join role d on d.rlId=c.roleId join roleUser e on e.rlId=d.rlId and e.emId=" + emId + "";
            }
            // Filters on f.actionId need the bbs_mark alias f, so the join is added whenever the
            // caller's WHERE text mentions it.
            if (strWhere.Contains("f.actionId=")) //mark表查询
            {
                strFrom =
                    strFrom +
                    " join bbs_mark f on a.Id=f.subjectId "
                    ;
            }
            // The base condition keeps only top-level subjects. The caller's strWhere must not
            // start with "where", because this prefix adds it.
            if (strWhere == "")
            {
                strWhere = "where a.parentId=a.id ";
            }
            else
            {
                strWhere = "where a.parentId=a.id and " + strWhere;
            }
            // A search drops the top-level rule so that replies match too. This works only when a
            // caller filter was joined with "and": "a.name like '%x%'" becomes "where  a.name like
            // '%x%'", but an empty filter leaves "where a.parentId=a.id " in place.
            if (condition == "search")
            {
                strWhere = strWhere.Replace("a.parentId=a.id and", "");
            }
            con = " and b.Id=" + boardId;
            // Board ids 0 and 1 mean "all boards". For example, boardId 5 appends " and b.Id=5",
            // while boardId 1 adds no board filter.
            if (boardId > 1)
            {
                strWhere = strWhere + con;
            }
            else
            {
                con = "";
            }
            if (strOrder == "")
            {
                strWhere = strWhere + " order by a.Istop desc,a.Id desc";
            }
            else
            {
                // Only the first column gets the "a." prefix: strOrder "ReplyCount desc" becomes
                // "order by a.ReplyCount desc".
                strWhere = strWhere + " order by a." + strOrder;
            }

            // The check runs after ORDER BY has been added, so "todayReply" in either the filter
            // or the order text triggers it. The columns, FROM and WHERE are then replaced
            // completely, which discards the caller's filter, the board filter and the order.
            if (strWhere.Contains("todayReply"))
            {
                fldname = " a.*,t.boardName ";
                // This FROM text opens a derived table that is left unclosed. It is closed by ")
                // as t" in the WHERE text below, so the two strings only form valid SQL when
                // concatenated in this order.
                strFrom =
                    " bbs_subject a join (select a.*,b.name as boardName from bbs_subject a join bbs_board b on b.Id=a.boardId join bbs_right c on c.boardId=b.Id and isShowBoard=1 and isShowTitle=1 join role d on d.rlId=c.roleId join roleUser e on e.rlId=d.rlId and e.emId=" + emId + " and a.epId=" + epId
                    ;
                // The derived table collects replies (parentId<>Id) created on the current server
                // day and then joins them back to their top-level subjects.
                strWhere =
                    "where 1=1 and (a.parentId<>a.Id) and datediff(day,createTime,getdate())=0) as t on a.Id=t.parentId and a.parentId=a.Id order by a.Id desc";
            }
            StringBuilder strBud = new StringBuilder();
            strBud.Append("select count(a.Id) from " + strFrom + strWhere);
            string totalStr = strBud.ToString();
            // The count query is cut at the first "order by". Every path above appends one, so
            // IndexOf finds it; for "... where a.parentId=a.id order by a.Istop desc,a.Id desc"
            // the text stops just before "order by".
            totalStr = totalStr.Remove(totalStr.IndexOf("order by"));

            DbCommand dbCommand = DBConnection.GetStoredProcCommand("spCRM_GetRecordByPageWithOrderby");
            DBConnection.AddInParameter(dbCommand, "returnColumns", DbType.AnsiString, fldname);
            DBConnection.AddInParameter(dbCommand, "tblName", DbType.AnsiString, strFrom);
            DBConnection.AddInParameter(dbCommand, "strWhere", DbType.AnsiString, strWhere);
            DBConnection.AddInParameter(dbCommand, "fldName", DbType.AnsiString, columns);
            DBConnection.AddInParameter(dbCommand, "PageSize", DbType.Int32, pageSize);
            DBConnection.AddInParameter(dbCommand, "PageIndex", DbType.Int32, pageIndex);
            DBConnection.AddInParameter(dbCommand, "totalStr", DbType.AnsiString, totalStr);
            DBConnection.AddOutParameter(dbCommand, "total", DbType.Int32, 0);
            DataSet ds = DBConnection.ExecuteDataSet(dbCommand);
            // The total comes from the procedure's output parameter, which is readable only after
            // the command has executed.
            total = Convert.ToInt32(DBConnection.GetParameterValue(dbCommand, "total"));
            return ds;
        }

        /// <summary>
        /// 根据主题ID获取帖子列表
        /// </summary>
        /// <param name="subjectID"></param>
        /// <param name="epId"></param>
        /// <returns></returns>
        public DataSet GetSubjectDetail(int subjectID, int epId)
        {
            // Because a top-level subject's parentId equals its own Id, this returns the subject
            // itself plus all its replies, oldest first.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select * from BBS_Subject where parentId=" + subjectID + " and epId=" + epId +
                          " order by CreateTime");

            return DBConnection.ExecuteDataSet(CommandType.Text, strSql.ToString());
        }

        /// <summary>
        /// 根据主题ID和版块ID获取帖子列表
        /// </summary>
        /// <param name="subjectID"></param>
        /// <param name="boardID"></param>
        /// <param name="epId"></param>
        /// <returns></returns>
        public DataSet GetSubjectDetail(int subjectID, int boardID, int epId)
        {
            // Same as the two-argument overload, but rows in another board are excluded as well.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select * from BBS_Subject where parentId=" + subjectID + " and boardId=" + boardID +
                          " and epId=" + epId + " order by CreateTime");

            return DBConnection.ExecuteDataSet(CommandType.Text, strSql.ToString());
        }

        /// <summary>
        /// 判断用户查看权限
        /// </summary>
        /// <param name="subjectId"></param>
        /// <param name="userId"></param>
        /// <returns></returns>
        public bool canLook(int subjectId, int userId)
        {
            // The account set comes from the EpId member, not a parameter. The result is true only
            // when an explicit BBS_LimitLook row exists for this user, so a subject with no rows
            // at all also gives false.
            int i =
                Convert.ToInt32(DBConnection.ExecuteScalar(CommandType.Text,
                                                           "select count(SubjectId) from BBS_LimitLook where SubjectId=" +
                                                           subjectId + " and UserId=" + userId + " and epId=" + EpId));
            if (i > 0)
                return true;
            else return false;
        }

        /// <summary>
        /// 获取当前帖子有权限用户
        /// </summary>
        /// <param name="subjectId"></param>
        /// <returns></returns>
        public DataSet GetLimitLookUsers(int subjectId)
        {
            // The left join keeps permission rows whose user has no matching employee; their
            // UserName is then null.
            return
                DBConnection.ExecuteDataSet(CommandType.Text,
                                            "select a.*,b.Name as UserName from BBS_LimitLook a left join employee b on b.id=a.UserId where a.SubjectID=" +
                                            subjectId + " and a.epId=" + EpId);
        }

        /// <summary>
        /// 获取帖子当前状态
        /// </summary>
        /// <param name="subjectID"></param>
        /// <param name="boardID"></param>
        /// <param name="queryStatus"></param>
        /// <param name="creatorID"></param>
        /// <returns></returns>
        public int GetSubjectStatus(int subjectID, int boardID, int queryStatus, int creatorID)
        {
            /*
                * 查询主题文章状态
                */
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select ID from BBS_Mark where SubjectID=" + subjectID + " and CreatorID=" + creatorID + "" +
                          " and ObjectTable='BBS_Subject' and ActionID=" + queryStatus + " and epId=" + EpId + "");
            int markId;
            // ExecuteScalar returns null when no mark row matches, which gives 0. Otherwise the
            // same query runs a second time and its value is cast to int, so the ID column must be
            // an int.
            if (DBConnection.ExecuteScalar(CommandType.Text, strSql.ToString()) == null)
            {
                markId = 0;
            }
            else
            {
                markId = (int)DBConnection.ExecuteScalar(CommandType.Text, strSql.ToString());
            }
            return markId;
        }

        public void Delete(int subjectID, int boardID, out string attFiles, AttachmentManager attMgr)
        {
            try
            {
                // For a top-level subject this fetches the subject and all its replies. If nothing
                // has this Id as parentId, it falls back to the single row by Id and board, and
                // with no such row the loop does nothing.
                DataSet subjectDs = GetSonSubjectByID(subjectID, boardID);
                if (subjectDs.Tables[0].Rows.Count < 1)
                {
                    subjectDs = GetSubjectByID(subjectID.ToString(), boardID.ToString());
                }
                // The attachment call overwrites attFiles on every pass, so after the loop it
                // holds only the last deleted row's value, or "" if there were no rows.
                attFiles = "";
                foreach (DataRow dr in subjectDs.Tables[0].Rows)
                {
                    // Arguments are positional and must follow the procedure's parameter order;
                    // each row's IsVote and IsVoteAccess are passed along with its ID.
                    DBConnection.ExecuteNonQuery("spBBS_DeleteSubject", "BBS_Subject", dr["ID"], dr["IsVote"],
                                                 dr["IsVoteAccess"], EpId);
                    attMgr.DeleteFilesByobjectId("BBS_Subject", dr["ID"].ToString(), out attFiles);
                }
            }
            catch (Exception ee)
            {
                throw ee;
            }
        }

        /// <summary>
        /// 根据ID删除帖子时查看是否有子帖，包括删除子级ID
        /// </summary>
        /// <param name="subjectID"></param>
        /// <param name="boardID"></param>
        /// <returns></returns>
        public DataSet GetSonSubjectByID(int subjectID, int boardID)
        {
            StringBuilder strSql = new StringBuilder();
            // Matching ParentID to the given id also returns the row itself when it is a top-level
            // subject, since its ParentID equals its Id.
            strSql.Append("select * from BBS_Subject where ParentID=" + subjectID + " and epId=" + EpId);
            return DBConnection.ExecuteDataSet(CommandType.Text, strSql.ToString());
        }

        public DataSet GetSubjectByID(string subjectID, string boardID)
        {
            StringBuilder strSql = new StringBuilder();
            // Board and subject ids go in as ANSI string parameters, while EpId is concatenated
            // into the SQL text.
            strSql.Append("select * from BBS_Subject where boardId=@boardId and ID=@subjectId and epId=" +
                          EpId);
            DbCommand dbCommand = DBConnection.GetSqlStringCommand(strSql.ToString());
            DBConnection.AddInParameter(dbCommand, "boardId", DbType.AnsiString, boardID);
            DBConnection.AddInParameter(dbCommand, "subjectId", DbType.AnsiString, subjectID);
            return DBConnection.ExecuteDataSet(dbCommand);
        }

        /// <summary>
        /// 按板块名称获取帖子
        /// </summary>
        /// <param name="boardName"></param>
        /// <param name="epId"></param>
        /// <returns></returns>
        public DataSet GetSubjectByName(string boardName, int epId)
        {
            StringBuilder strSql = new StringBuilder();
            // Returns at most the 10 newest top-level subjects from the board with this exact
            // name; the epId filter applies to the subject rows only.
            strSql.Append(
                "select top 10 a.*,b.name as boardName from bbs_subject a join bbs_board b on a.boardId=b.Id and b.name=@boardName" +
                "  where a.Id=a.parentId and a.epId=" + epId + " order by a.id desc");
            DbCommand dbCommand = DBConnection.GetSqlStringCommand(strSql.ToString());
            DBConnection.AddInParameter(dbCommand, "boardName", DbType.String, boardName);
            return DBConnection.ExecuteDataSet(dbCommand);
        }

        public int Add(out int id, string boardID, int epId, int userId, string userName, string ip, int parentId,
                       string artic, bool IsBook,
                       DateTime pubTime, string crypt, string content, string face, bool IsVote, int VoteResult,
                       int OptionNum, string voteOption, bool IsVoteAccess, string votors, DateTime voteEnd,
                       bool IsAttach, int subTypeId, int customerId, string limitLookStr)
        {
            try
            {
                // The new row's id is the procedure's scalar result cast to int. The arguments are
                // positional and must match the procedure's parameter order.
                id = (int) DBConnection.ExecuteScalar("spBBS_AddSubject", userId, userName, ip, parentId, "BBS_Subject",
                                                      artic, IsBook, pubTime, crypt, content, face, IsVote, VoteResult,
                                                      OptionNum, voteOption, IsVoteAccess, votors, voteEnd, IsAttach,
                                                      subTypeId, customerId, limitLookStr, boardID, epId);
                //给上级回复发送消息,2012.1.30
                if (parentId > 0)
                {
                    var model = new Msg_Model();
                    model.Type = "normal";
                    model.SourceType = "subject";
                    // Rows[0] requires the parent to exist in the same board and account set; if
                    // it does not, an exception is thrown and rethrown below, even though the new
                    // post has already been saved.
                    DataRow dr = GetSubjectByID(parentId.ToString(), boardID).Tables[0].Rows[0];
                    model.SenderID = LoginId;
                    model.SenderName = userName;
                    model.ReceiverIds = dr["creatorId"].ToString();
                    model.IsMobile = false;
                    model.IsAttach = false;
                    model.ID = -1;
                    model.epId = base.EpId;

                    // The quoted excerpt is the first 20 characters: a 35-character reply is cut
                    // to 20, and shorter content is used whole.
                    string content1 = content.Length < 20 ? content : content.Substring(0, 20);
                    // No notice is sent when the parent's author is the logged-in user, so
                    // replying to your own post is silent.
                    if (model.ReceiverIds != LoginId.ToString())
                    {
                        string boardName = "";
                        var mgr = new BoardManager(DbUserId);
                        boardName = mgr.GetBoardNameById(Convert.ToInt32(boardID));
                        // The user, board, title and content text is HTML-encoded because it is
                        // embedded in the message's HTML markup; the time is the server's local
                        // short time.
                        model.Content = "回复通知：<br>" + WebUtility.HtmlEncode(userName) + " 于 " + DateTime.Now.ToShortTimeString() + " 在【" + WebUtility.HtmlEncode(boardName) +
                                        "】针对文章——“" + WebUtility.HtmlEncode(dr["name"].ToString()) + " ”发表了回复文章——“" + WebUtility.HtmlEncode(artic) + " ”，<br>内容引文：<br>" + WebUtility.HtmlEncode(content1) +
                                        "<br><a href=\"javascript:OpenParent('BBS/Subject_Detail.aspx?boardID=" + boardID +
                                        "&SubjectID=" + parentId +
                                        "&');\"><img src=\"../images/msg/view.gif\"  style=\"border:0px\"/>点击查看</a>";
                        var msgMgr = new MsgManager(DbUserId);
                        msgMgr.SendMsg(model);
                    }

                }

                return id;
            }
            catch (Exception ee)
            {
                throw ee;
            }
        }

        /// <summary>
        /// 取主题文章总数
        /// </summary>
        /// <returns></returns>
        public int GetSubjectsCount()
        {
            return Convert.ToInt32(DBConnection.ExecuteScalar(CommandType.Text,
                                                              "select count(id) from BBS_Subject where epId=" + EpId));
        }

        /// <summary>
        /// 取版块主题文章
        /// </summary>
        /// <returns></returns>
        public DataSet GetSubjectsByBoardID(int boardID, int recordCount)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select top " + recordCount +
                          " a.*,b.emName as creatorName,c.name as boardName from bbs_subject a join employee b on a.creatorId=b.emId and a.epId=b.epId and a.boardId=" +
                          boardID +
                          " join bbs_board c on c.Id=a.boardId and a.epId=c.epId where a.Id=a.parentId order by a.Id desc"
                );
            return DBConnection.ExecuteDataSet(CommandType.Text, strSql.ToString());
        }

        /// <summary>
        /// 设置文章当前状态
        /// </summary>
        /// <param name="subjectID">主题ID</param>
        /// <param name="boardID">版块ID</param>
        /// <param name="statusType">状态类型:公开状态(共有IsTop、IsLock、IsElite、IsGuest)
        ///                               切换状态(IsFocus)
        ///                               私有状态(Favorite收藏、Attention关注、Subscribe订阅、Awoke唤起)</param>
        /// <param name="statusArg">状态参数:公开状态(0-否 1-是)
        ///                               切换状态(3-Attention关注切换 4-Favorite收藏切换 5-Subscribe订阅切换)
        ///                               私有状态(0-取消 1-追加)</param>
        /// <param name="creatorID"></param>
        public void SetSubjectSatus(int subjectID, int boardID, string statusType, string statusArg, int creatorID)
        {
            /*
             * 设置主题文章状态
             */
            StringBuilder strSql = new StringBuilder();
            // statusType is written into the SQL as a column name, and only the value is a
            // parameter. The command is built for every type but runs only in the five column
            // cases.
            strSql.Append("update BBS_Subject set " + statusType + "=@statusArg where boardId=" + boardID +
                          " and ID=" + subjectID + " and epId=" + EpId);
            DbCommand textCommand = DBConnection.GetSqlStringCommand(strSql.ToString());
            DBConnection.AddInParameter(textCommand, "statusArg", DbType.AnsiString, statusArg);

            switch (statusType)
            {
                case "IsTop":
                    DBConnection.ExecuteNonQuery(textCommand);
                    break;
                case "IsLock":
                    DBConnection.ExecuteNonQuery(textCommand);
                    break;
                case "IsElite":
                    DBConnection.ExecuteNonQuery(textCommand);
                    break;
                case "IsFocus":
                    DBConnection.ExecuteNonQuery(textCommand);
                    break;
                case "IsGuest":
                    //置为生客区
                    DBConnection.ExecuteNonQuery(textCommand);
                    break;
                // Private states are stored through a procedure with a fixed action code for each
                // type instead of the update. Any statusType not listed here leaves the database
                // untouched.
                case "Favorite":
                    DBConnection.ExecuteDataSet("spBBS_SubjectSetPrivateStatus", creatorID, subjectID, 3,
                                                "BBS_Subject", statusArg, EpId);
                    break;
                case "Attention":
                    DBConnection.ExecuteDataSet("spBBS_SubjectSetPrivateStatus", creatorID, subjectID, 1,
                                                "BBS_Subject", statusArg, EpId);
                    break;
                case "Subscribe":
                    DBConnection.ExecuteDataSet("spBBS_SubjectSetPrivateStatus", creatorID, subjectID, 5,
                                                "BBS_Subject", statusArg, EpId);
                    break;
                case "Awoke":
                    DBConnection.ExecuteDataSet("spBBS_SubjectSetPrivateStatus", creatorID, subjectID, 2,
                                                "BBS_Subject", statusArg, EpId);
                    break;
            }
        }

        /// <summary>
        /// 引用附件修改帖子
        /// </summary>
        /// <param name="boardID"></param>
        /// <param name="objectId"></param>
        /// <param name="isAttach"></param>
        public void UpDateIsAttach(string boardID, string objectId, bool isAttach)
        {
            try
            {
                string attachFlag;
                // The flag is written into the SQL as the literal 1 or 0, and ModifyTime takes the
                // database server's current time.
                if (isAttach) attachFlag = "1";
                else attachFlag = "0";

                string strSql = "update BBS_Subject set ModifyTime=GetDate(),IsAttach=" + attachFlag +
                                " where boardId=@boardId" +
                                " and ID=@objectId and epId=" + EpId;
                DbCommand dbCommand = DBConnection.GetSqlStringCommand(strSql);
                DBConnection.AddInParameter(dbCommand, "boardId", DbType.AnsiString, boardID);
                DBConnection.AddInParameter(dbCommand, "objectId", DbType.AnsiString, objectId);
                DBConnection.ExecuteNonQuery(dbCommand);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public void UpDate(string boardID, string objectId, string artic, int userId,
                           bool isBook, string crypt, string content, string face, int subTypeid, string limitLookStr,
                           bool isAttach)
        {
            try
            {
                // Arguments are positional and must follow the order of spBBS_UpDateSubject's
                // parameters; the account set is passed last.
                DBConnection.ExecuteNonQuery("spBBS_UpDateSubject", "BBS_Subject", objectId, artic, userId,
                                             isBook, crypt, content, face, subTypeid, limitLookStr,
                                             isAttach, EpId);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 更新主题文章回复数
        /// </summary>
        /// <param name="boardID"></param>
        /// <param name="objectid"></param>
        public void UpDateReplyCount(string boardID, string objectid)
        {
            StringBuilder strBud = new StringBuilder();
            // The new count is the row's current ReplyCount plus one, read by a subquery. A NULL
            // count stays NULL, because NULL+1 is NULL in SQL.
            strBud.Append("update BBS_Subject set ReplyCount=(select ReplyCount from BBS_Subject where ID=@objectId" +
                          ")+1 where ID=@objectId and epId=" + EpId);
            DbCommand dbCommand = DBConnection.GetSqlStringCommand(strBud.ToString());
            DBConnection.AddInParameter(dbCommand, "objectId", DbType.AnsiString, objectid);
            try
            {
                DBConnection.ExecuteDataSet(dbCommand);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public void UpDateCountNum(int boardID, int subjectID, int readerID)
        {
            try
            {
                // Click counting is handled entirely inside the procedure, which receives the
                // subject, the reader and the account set.
                DBConnection.ExecuteNonQuery("spBBS_Subject_ClickCount_Add", "BBS_Subject", subjectID, readerID, EpId);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public int MoveSubjects(int subjectID, int sourceBoardID, int destBoardID)
        {
            // Moves the subject and all of its replies in one statement, but only rows still in
            // the source board. For example, subject 7 with 3 replies in board 2 moved to board 4
            // returns 4.
            return
                DBConnection.ExecuteNonQuery(CommandType.Text, "update bbs_subject set boardId=" + destBoardID + " where boardId=" +
                                             sourceBoardID + " and (Id=" + subjectID + " or parentId=" + subjectID + ") and epId=" + EpId);
        }
    }
}
