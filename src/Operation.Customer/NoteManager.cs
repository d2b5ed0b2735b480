/*
 * Stores and reads notes in the NoteInfo table that are attached to a client of one enterprise.
 * Add, Update, Delete and GetNoteById take their input from the posted collection given to the
 * second constructor. They report 0 with a success message, or -1 with the error text, in strErr.
 * GetListByCondition lists notes with their creator's employee name through the
 * spCRM_GetRecordByPageWithOrderby paging procedure, reading the total from its output parameter.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.Data.Common;
using System.Text;
using Operation.Dal;
using ZalvoLio.Frame.Data;

namespace Operation.Customer
{
    public class NoteManager: DB
    {

        /// <summary>
        /// Set only by the collection constructor; the string constructor leaves it null, so after
        /// that constructor only GetListByCondition, which takes its input as arguments, can be
        /// used.
        /// </summary>
        private NameValueCollection m_datas;
        public NoteManager(string UserID)
            : base(UserID)
        {
        }

        public NoteManager(NameValueCollection datas)
            : base(datas["UserID"])
        {
            m_datas = datas;
        }

        /// <summary>
        /// Values are read and parsed before the try, so a missing title or content, or a bad
        /// number, throws to the caller instead of returning -1.
        /// </summary>
        public int Add(out string strErr)
        {
            int epId = Convert.ToInt32(m_datas["epId"]);
            int clId = Convert.ToInt32(m_datas["clId"]);
            string title = m_datas["title"].Trim();
            string content = m_datas["content"].Trim();
            int loginId = Convert.ToInt32(m_datas["loginId"]);
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append("insert into NoteInfo(");
                strSql.Append("title,content,clId,epId,creatorId)");
                strSql.Append(" values (");
                strSql.Append("@title,@content,@clId,@epId,@creatorId)");
                DbCommand dbComm = DBConnection.GetSqlStringCommand(strSql.ToString());
                DBConnection.AddInParameter(dbComm, "title", DbType.AnsiString, title);
                DBConnection.AddInParameter(dbComm, "content", DbType.AnsiString, content);
                DBConnection.AddInParameter(dbComm, "clId", DbType.Int32, clId);
                DBConnection.AddInParameter(dbComm, "epId", DbType.Int32, epId);
                DBConnection.AddInParameter(dbComm, "creatorId", DbType.Int32, loginId);
                DBConnection.ExecuteNonQuery(dbComm);
            }
            catch (Exception err)
            {
                strErr = "发生错误！" + err.Message;
                return -1;
            }
            strErr = "操作成功";
            return 0;
        }

        /// <summary>
        /// Rewrites the title, content and client of note nId within the posted enterprise and
        /// stamps modifyDate; creatorId is not in the set list, so the original creator stays.
        /// </summary>
        public int Update(out string strErr)
        {
            int epId = Convert.ToInt32(m_datas["epId"]);
            int clId = Convert.ToInt32(m_datas["clId"]);
            string title = m_datas["title"].Trim();
            string content = m_datas["content"].Trim();
            int loginId = Convert.ToInt32(m_datas["loginId"]);
            int nId = Convert.ToInt32(m_datas["nId"]);
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append("update NoteInfo set ");
                strSql.Append("title=@title,");
                strSql.Append("content=@content,");
                strSql.Append("clId=@clId,");
                strSql.Append("modifyDate=@modifyDate");
                strSql.Append(" where nId=@nId and epId=@epId");
                DbCommand dbComm = DBConnection.GetSqlStringCommand(strSql.ToString());
                DBConnection.AddInParameter(dbComm, "title", DbType.AnsiString, title);
                DBConnection.AddInParameter(dbComm, "content", DbType.AnsiString, content);
                DBConnection.AddInParameter(dbComm, "CLID", DbType.Int32, clId);
                DBConnection.AddInParameter(dbComm, "epId", DbType.Int32, epId);
                // modifyDate gets today's date as a short date string, so the time of day is
                // dropped and the text is converted back to a date under the current culture.
                DBConnection.AddInParameter(dbComm, "modifyDate", DbType.DateTime, DateTime.Now.ToShortDateString());
                DBConnection.AddInParameter(dbComm, "nId", DbType.Int32, nId);
                DBConnection.ExecuteNonQuery(dbComm);
            }
            catch (Exception err)
            {
                strErr = "发生错误！" + err.Message;
                return -1;
            }
            strErr = "操作成功";
            return 0;
        }
        /// <summary>
        /// Deletes note nId within the base class's EpId rather than a posted epId.
        /// </summary>
        public int Delete(out string strErr)
        {
            int nId = Convert.ToInt32(m_datas["nId"]);
            try
            {
                DBConnection.ExecuteNonQuery(CommandType.Text, "delete from noteInfo where nId=" + nId + "and epId=" + EpId);
            }
            catch (Exception err)
            {
                strErr = "发生错误！" + err.Message;
                return -1;
            }
            strErr = "操作成功";
            return 0;
        }

        /// <summary>
        /// 根据id取得笔记信息
        /// </summary>
        public int GetNoteById(out string strErr, out DataTable dt)
        {
            // A missing nId converts to 0. On success dt is the first result table, empty when no
            // note matches in the base class's enterprise; on failure dt is null.
            int nId = Convert.ToInt32(m_datas["nId"]);
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append("select nId,title,content,clId,epId,createDate,modifyDate,creatorId from NoteInfo ");
                strSql.Append(" where nId=@nId and epId=" + EpId);

                DbCommand dbComm = DBConnection.GetSqlStringCommand(strSql.ToString());
                DBConnection.AddInParameter(dbComm, "nId", DbType.Int32, nId);

                DataSet ds = DBConnection.ExecuteDataSet(dbComm);
                dt = ds.Tables[0];
            }
            catch (Exception err)
            {
                strErr = "发生错误！" + err.Message;
                dt = null;
                return -1;
            }
            strErr = "操作成功";
            return 0;
        }

        /// <summary>
        /// 根据条件得到笔记列表集
        /// </summary>
        public DataSet GetListByCondition(int epId, int emId, int clId, int pageSize, int pageIndex, string strFrom, string strWhere, string strOrder, out int total)
        {
            if (pageIndex == 0)
            {
                total = 0;
                return null;
            }

            string strFldName;
            string strReturnColumns;
            strFldName = "a.nId";
            // Each note is inner-joined to the employee who created it, so a note whose creatorId
            // has no employee row is left out of the list.
            strReturnColumns = "a.*,b.emName as creatorName";


            if (strFrom == "")
            {
                strFrom = " noteInfo a join employee b on a.creatorId=b.emId ";
            }


            // Only an empty strWhere is replaced by the default clause; a caller's strWhere is
            // used unchanged and must be a full clause with where and order by, because the count
            // query cuts it at "order by" and Remove throws when that text is missing.
            if (strWhere == "")
            {
                if (clId == 0)
                    strWhere = "where a.epId=" + epId + " order by a.nId desc";
                else strWhere = "where a.clId=" + clId + " and a.epId=" + epId + " order by a.nId desc";
            }

            // Example: epId 5 and clId 9 give "select count(a.nId) from  noteInfo a join employee
            // b on a.creatorId=b.emId where a.clId=9 and a.epId=5 ".
            string strTotalStr = "select count(a.nId) from " + strFrom + strWhere.Remove(strWhere.IndexOf("order by"));
            DbCommand dbComm = DBConnection.GetStoredProcCommand("spCRM_GetRecordByPageWithOrderby");

            DBConnection.AddInParameter(dbComm, "returnColumns", DbType.AnsiString, strReturnColumns);
            DBConnection.AddInParameter(dbComm, "tblName", DbType.AnsiString, strFrom);
            DBConnection.AddInParameter(dbComm, "strWhere", DbType.AnsiString, strWhere);
            DBConnection.AddInParameter(dbComm, "fldName", DbType.AnsiString, strFldName);
            DBConnection.AddInParameter(dbComm, "PageSize", DbType.Int32, pageSize);
            DBConnection.AddInParameter(dbComm, "PageIndex", DbType.Int32, pageIndex);
            DBConnection.AddInParameter(dbComm, "totalStr", DbType.AnsiString, strTotalStr);
            DBConnection.AddOutParameter(dbComm, "total", DbType.Int32, 0);

            DataSet dsResult = DBConnection.ExecuteDataSet(dbComm);
            total = Convert.ToInt32(DBConnection.GetParameterValue(dbComm, "total"));

            return dsResult;
        }

    }

}
