/*
 * Reads and writes contact-person rows in the LinkMan table for one enterprise, using the DB base
 * class's DBConnection and EpId. Add, AddForTel, Update and Delete take their values from a posted
 * NameValueCollection given to the constructor. Add, AddForTel and Update parse those values up
 * front and run parameterised insert or update statements. All four report 0 with a success
 * message, or -1 with the error text, in strErr. The paged list methods build a table expression
 * and a where-plus-order clause as text and pass them, with a matching count query, to the
 * spCRM_GetRecordByPageWithOrderby procedure, reading the total back from its output parameter.
 * The remaining queries run literal SQL directly and return a DataSet.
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
    /// <summary>
    /// Derives from DB; every method here uses its DBConnection, and several scope their SQL by its
    /// EpId instead of a posted enterprise id.
    /// </summary>
    public class LinkManManager : DB
    {
        /// <summary>
        /// Posted form values, set only by the collection constructor; Add, AddForTel, Update and
        /// Delete read from it, so they need that constructor or they fail on a null collection.
        /// </summary>
        private NameValueCollection m_datas;
        private string userId;

        /// <summary>
        /// Keeps only the user id and no posted data, so it suits callers that just use the query
        /// methods taking their input as arguments.
        /// </summary>
        public LinkManManager(string UserID)
            : base(UserID)
        {
            userId = UserID;
        }

        /// <summary>
        /// The base class is built from the UserID entry of the same collection, so the posted data
        /// must carry that key.
        /// </summary>
        public LinkManManager(NameValueCollection datas)
            : base(datas["UserID"])
        {
            m_datas = datas;
        }

        /// <summary>
        /// Inserts a contact from the keys epId, clId, name, duty, sex1, tel, mobile, email, msn,
        /// qq, birthday, note and loginId. Every value is read and parsed before the try, so a
        /// missing text key (null Trim) or an unparsable number throws to the caller instead of
        /// returning -1; only failures while running the insert become -1 with the exception
        /// message after the error prefix.
        /// </summary>
        public int Add(out string strErr)
        {
            int epId = Convert.ToInt32(m_datas["epId"]);
            int clId = Convert.ToInt32(m_datas["clId"]);
            string name = m_datas["name"].Trim();
            string duty = m_datas["duty"].Trim();
            // sex1 must be integer text: "1" gives true, "0" gives false, and any other nonzero
            // number also gives true; non-numeric text throws FormatException.
            bool sex = Convert.ToBoolean(Int32.Parse(m_datas["sex1"]));
            string tel = m_datas["tel"].Trim();
            string mobile = m_datas["mobile"].Trim();
            string email = m_datas["email"].Trim();
            string msn = m_datas["msn"].Trim();
            string qq = m_datas["qq"].Trim();
            // An empty or absent birthday stays null, so the Birthday parameter is bound without a
            // date; any other text must parse with Convert.ToDateTime.
            DateTime? birthday = null;
            if (!String.IsNullOrEmpty(m_datas["birthday"])) birthday = Convert.ToDateTime(m_datas["birthday"]);
            string note = m_datas["note"].Trim();
            int loginId = Convert.ToInt32(m_datas["loginId"]);
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append("insert into LinkMan(");
                strSql.Append("EpID,CLID,LMName,Duty,Sex,Tel,Mobile,Email,MSN,QQ,Birthday,Note,CreatorID)");
                strSql.Append(" values (");
                strSql.Append("@EpID,@CLID,@LMName,@Duty,@Sex,@Tel,@Mobile,@Email,@MSN,@QQ,@Birthday,@Note,@CreatorID)");
                DbCommand dbComm = DBConnection.GetSqlStringCommand(strSql.ToString());
                DBConnection.AddInParameter(dbComm, "EpID", DbType.Int32, epId);
                DBConnection.AddInParameter(dbComm, "CLID", DbType.AnsiString, clId);
                DBConnection.AddInParameter(dbComm, "LMName", DbType.AnsiString, name);
                DBConnection.AddInParameter(dbComm, "Duty", DbType.AnsiString, duty);
                DBConnection.AddInParameter(dbComm, "Sex", DbType.Boolean, sex);
                DBConnection.AddInParameter(dbComm, "Tel", DbType.AnsiString, tel);
                DBConnection.AddInParameter(dbComm, "Mobile", DbType.AnsiString, mobile);
                DBConnection.AddInParameter(dbComm, "Email", DbType.AnsiString, email);
                DBConnection.AddInParameter(dbComm, "MSN", DbType.AnsiString, msn);
                DBConnection.AddInParameter(dbComm, "QQ", DbType.AnsiString, qq);
                DBConnection.AddInParameter(dbComm, "Birthday", DbType.DateTime, birthday);
                DBConnection.AddInParameter(dbComm, "Note", DbType.AnsiString, note);
                // CreatorID is the posted loginId, not a value taken from the base class.
                DBConnection.AddInParameter(dbComm, "CreatorID", DbType.Int32, loginId);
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
        /// Same insert as Add, but for a contact entered together with a client: the client id
        /// comes from the argument and the other fields from keys prefixed with l (lName, lDuty,
        /// lSex1, lTel and so on). Unlike Add, it rejects a blank name with -1 before touching the
        /// database.
        /// </summary>
        public int AddForTel(int clId, out string strErr)
        {
            int epId = Convert.ToInt32(m_datas["epId"]);
            string name = m_datas["lName"].Trim();
            string duty = m_datas["lDuty"].Trim();
            bool sex = Convert.ToBoolean(Int32.Parse(m_datas["lSex1"]));
            string tel = m_datas["lTel"].Trim();
            string mobile = m_datas["lMobile"].Trim();
            string email = m_datas["lEmail"].Trim();
            string msn = m_datas["lMsn"].Trim();
            string qq = m_datas["lqq"].Trim();
            DateTime? birthday = null;
            if (!String.IsNullOrEmpty(m_datas["lBirthday"])) birthday = Convert.ToDateTime(m_datas["lBirthday"]);
            string note = m_datas["lNote"].Trim();
            int loginId = Convert.ToInt32(m_datas["loginId"]);
            // Checked after Trim, so a name made only of spaces is rejected as well.
            if (String.IsNullOrEmpty(name))
            {
                strErr = "没有填写姓名";
                return -1;
            }
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append("insert into LinkMan(");
                strSql.Append("EpID,CLID,LMName,Duty,Sex,Tel,Mobile,Email,MSN,QQ,Birthday,Note,CreatorID)");
                strSql.Append(" values (");
                strSql.Append("@EpID,@CLID,@LMName,@Duty,@Sex,@Tel,@Mobile,@Email,@MSN,@QQ,@Birthday,@Note,@CreatorID)");
                DbCommand dbComm = DBConnection.GetSqlStringCommand(strSql.ToString());
                DBConnection.AddInParameter(dbComm, "EpID", DbType.Int32, epId);
                DBConnection.AddInParameter(dbComm, "CLID", DbType.AnsiString, clId);
                DBConnection.AddInParameter(dbComm, "LMName", DbType.AnsiString, name);
                DBConnection.AddInParameter(dbComm, "Duty", DbType.AnsiString, duty);
                DBConnection.AddInParameter(dbComm, "Sex", DbType.Boolean, sex);
                DBConnection.AddInParameter(dbComm, "Tel", DbType.AnsiString, tel);
                DBConnection.AddInParameter(dbComm, "Mobile", DbType.AnsiString, mobile);
                DBConnection.AddInParameter(dbComm, "Email", DbType.AnsiString, email);
                DBConnection.AddInParameter(dbComm, "MSN", DbType.AnsiString, msn);
                DBConnection.AddInParameter(dbComm, "QQ", DbType.AnsiString, qq);
                DBConnection.AddInParameter(dbComm, "Birthday", DbType.DateTime, birthday);
                DBConnection.AddInParameter(dbComm, "Note", DbType.AnsiString, note);
                DBConnection.AddInParameter(dbComm, "CreatorID", DbType.Int32, loginId);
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
        /// Rewrites every editable column of the contact whose LMID is the posted lmId, and also
        /// resets CreatorID to the posted loginId. If no row matches the id and enterprise, nothing
        /// changes and the method still returns 0.
        /// </summary>
        public int Update(out string strErr)
        {
            int epId = Convert.ToInt32(m_datas["epId"]);
            int clId = Convert.ToInt32(m_datas["clId"]);
            string name = m_datas["name"].Trim();
            string duty = m_datas["duty"].Trim();
            bool sex = Convert.ToBoolean(Int32.Parse(m_datas["sex1"]));
            string tel = m_datas["tel"].Trim();
            string mobile = m_datas["mobile"].Trim();
            string email = m_datas["email"].Trim();
            string msn = m_datas["msn"].Trim();
            string qq = m_datas["qq"].Trim();
            DateTime? birthday = null;
            if (!String.IsNullOrEmpty(m_datas["birthday"])) birthday = Convert.ToDateTime(m_datas["birthday"]);
            string note = m_datas["note"].Trim();
            int loginId = Convert.ToInt32(m_datas["loginId"]);
            int lmId = Convert.ToInt32(m_datas["lmId"]);
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append("update LinkMan set ");
                strSql.Append("CLID=@CLID,");
                strSql.Append("LMName=@LMName,");
                strSql.Append("Duty=@Duty,");
                strSql.Append("Sex=@Sex,");
                strSql.Append("Tel=@Tel,");
                strSql.Append("Mobile=@Mobile,");
                strSql.Append("Email=@Email,");
                strSql.Append("MSN=@MSN,");
                strSql.Append("QQ=@QQ,");
                strSql.Append("Birthday=@Birthday,");
                strSql.Append("Note=@Note,");
                strSql.Append("CreatorID=@CreatorID");
                // EpID appears only in the condition, never in the set list, so a contact cannot
                // be moved to another enterprise through this update.
                strSql.Append(" where LMID=@LMID and EpID=@EpID");
                DbCommand dbComm = DBConnection.GetSqlStringCommand(strSql.ToString());
                DBConnection.AddInParameter(dbComm, "LMID", DbType.Int32, lmId);
                DBConnection.AddInParameter(dbComm, "EpID", DbType.Int32, epId);
                DBConnection.AddInParameter(dbComm, "CLID", DbType.AnsiString, clId);
                DBConnection.AddInParameter(dbComm, "LMName", DbType.AnsiString, name);
                DBConnection.AddInParameter(dbComm, "Duty", DbType.AnsiString, duty);
                DBConnection.AddInParameter(dbComm, "Sex", DbType.Boolean, sex);
                DBConnection.AddInParameter(dbComm, "Tel", DbType.AnsiString, tel);
                DBConnection.AddInParameter(dbComm, "Mobile", DbType.AnsiString, mobile);
                DBConnection.AddInParameter(dbComm, "Email", DbType.AnsiString, email);
                DBConnection.AddInParameter(dbComm, "MSN", DbType.AnsiString, msn);
                DBConnection.AddInParameter(dbComm, "QQ", DbType.AnsiString, qq);
                DBConnection.AddInParameter(dbComm, "Birthday", DbType.DateTime, birthday);
                DBConnection.AddInParameter(dbComm, "Note", DbType.AnsiString, note);
                DBConnection.AddInParameter(dbComm, "CreatorID", DbType.Int32, loginId);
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
        /// Deletes the contact with the posted lmId, scoped by the base class's EpId rather than a
        /// posted epId. A missing lmId converts to 0 through Convert.ToInt32.
        /// </summary>
        public int Delete(out string strErr)
        {
            int lmId = Convert.ToInt32(m_datas["lmId"]);
            try
            {
                DBConnection.ExecuteNonQuery(CommandType.Text, "delete from linkman where lmId=" + lmId + " and epId=" + EpId);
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
        /// 根据condition得到联系人列表 
        /// </summary>
        public DataSet GetListByCondition(int epId, int clId, int creatorId, int pageSize, int pageIndex, string strFrom, string strWhere, out int total)
        {
            // Page index 0 is treated as no request: total is set to 0 and null is returned, so
            // callers must handle a null DataSet.
            if (pageIndex == 0)
            {
                total = 0;
                return null;
            }

            string strFldName;
            string strReturnColumns;
            strFldName = "a.lmId";
            strReturnColumns = "a.*";


            // An empty strFrom means the plain linkman table aliased a, which the a. prefixes in
            // the key field and column list rely on.
            if (strFrom == "")
            {
                strFrom = " linkman a ";
            }


            // Builds the full where clause including its order by; a caller's strWhere is inserted
            // as an extra and-condition, so it must be a bare condition on alias a without its own
            // where. Example: epId 5, clId 0, strWhere "a.Sex=1" gives "where a.epId=5 and a.Sex=1
            // order by a.lmId desc".
            if (strWhere == "")
            {
                if (clId == 0)
                    strWhere = "where a.epId=" + epId + " order by a.lmId desc";
                else strWhere = "where a.clId=" + clId + " and a.epId=" + epId + " order by a.lmId desc";
            }
            else
            {
                if (clId == 0)
                    strWhere = "where a.epId=" + epId + " and " + strWhere + " order by a.lmId desc";
                else strWhere = "where a.clId=" + clId + " and a.epId=" + epId + " and " + strWhere + " order by a.lmId desc";
            }

            // The count query reuses the clause up to the first "order by"; for the example above
            // it becomes "select count(a.lmId) from  linkman a where a.epId=5 and a.Sex=1 ".
            string strTotalStr = "select count(a.lmId) from " + strFrom + strWhere.Remove(strWhere.IndexOf("order by"));
            // The procedure receives the column list, table expression, full where-and-order
            // clause, key field, page size and index, and the count query; total is read from the
            // output parameter only after ExecuteDataSet has run the command.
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

        /// <summary>
        /// 根据condition得到联系人列表 
        /// </summary>
        public DataSet GetListByConditionType(int opAccess, int epId, int clId, int creatorId, int pageSize, int pageIndex, string strFrom, string strWhere, out int total)
        {
            if (pageIndex == 0)
            {
                total = 0;
                return null;
            }

            string strFldName;
            string strReturnColumns;
            strFldName = "a.lmId";
            // Joins each contact to its client (b) and that client's object type (c) to add client
            // name, industry, district and type name columns.
            strReturnColumns = "a.*,b.clName,b.Field2 as industry,b.Field3 as district,c.otName";


            if (strFrom == "")
            {
                strFrom = " linkman a left join client b on a.epId=b.epId and a.clId=b.clId left join objectType c on a.epId=c.epId and b.objectTypeId=c.objectTypeId ";
            }


            // Unlike the plain list, no order by is added here, because the access filter still
            // has to be appended; with a clId the filter is a.clId alone, without the epId
            // condition.
            if (strWhere == "")
            {
                if (clId == 0)
                    strWhere = "where a.epId=" + epId;
                else strWhere = "where a.clId=" + clId;
            }
            else
            {
                if (clId == 0)
                    strWhere = "where a.epId=" + epId + " and " + strWhere;
                else strWhere = "where a.clId=" + clId + " and " + strWhere;
            }

            // The access fragment is built from the base class's EpId, LoginId and DbUserId plus
            // opAccess, and it is appended directly after the where clause with no and added here.
            // Its a. and c. prefixes are rewritten to b. so they refer to the joined client table,
            // and the order by goes last so the count query can cut it off again.
            StringBuilder strOpAccess = CustomerManager.GetCustomerOpAccess(base.EpId, base.LoginId, opAccess, base.DbUserId);//获取权限sql
            string opAccessSql = strOpAccess.ToString().Replace("a.", "b.");
            opAccessSql = opAccessSql.Replace("c.", "b.");
            string strOrder = " order by a.lmId desc";
            strWhere = strWhere + opAccessSql + strOrder;

            string strTotalStr = "select count(a.lmId) from " + strFrom + strWhere.Remove(strWhere.IndexOf("order by"));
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

        /// <summary>
        /// Returns the contact with the given id only within the base class's enterprise; an id
        /// from another enterprise yields an empty table rather than an error.
        /// </summary>
        public DataSet GetDetailbyId(int lmId)
        {
            return DBConnection.ExecuteDataSet(CommandType.Text, "select * from linkman where lmId=" + lmId + " and epId=" + EpId);
        }



        /// <summary>
        /// 查询客户联系人
        /// </summary>
        public DataSet GetListByCondition(string strCustName, string strLinkName, string strDuty, string strSex, string strTel, string strMobile, string strEmail, string strMsn, string strQQ, string strStarDate, string strEndDate, int pageSize, int pageIndex, out int total)
        {
            // Searches the vLinkManForSms view one page at a time, with an optional like-filter
            // for each text field plus a birthday range. strWhere and strFrom start empty here, so
            // the defaults below always apply.
            string strWhere = "";
            string strFrom = "";
            if (pageIndex == 0)
            {
                total = 0;
                return null;
            }
            string strFldName;
            string strReturnColumns;
            strFldName = "a.lmId";
            // Birthday comes back as text: style 120 gives a ten-character year-month-day string,
            // and replacing "-0" with "-" drops the leading zero of a single-digit month or day.
            strReturnColumns = "a.CLID,a.LMID,a.LMName,a.Duty,a.Sex,a.Tel,a.Mobile,a.Email,a.MSN,a.QQ,REPLACE(CONVERT(varchar(10),a.Birthday,120),N'-0','-') as Birthday,a.CLName";
            if (strFrom == "")
            {
                strFrom = " vLinkManForSms a ";
            }

            // Each call adds "a.Column like '%value%'" only when its value is not empty, so search
            // fields left blank impose no filter.
            strWhere = GetWhereSql(strWhere, "CLName", strCustName);
            strWhere = GetWhereSql(strWhere, "LMName", strLinkName);
            strWhere = GetWhereSql(strWhere, "Duty", strDuty);
            strWhere = GetWhereSql(strWhere, "Sex", strSex);
            strWhere = GetWhereSql(strWhere, "Tel", strTel);
            strWhere = GetWhereSql(strWhere, "Mobile", strMobile);
            strWhere = GetWhereSql(strWhere, "Email", strEmail);
            strWhere = GetWhereSql(strWhere, "MSN", strMsn);
            strWhere = GetWhereSql(strWhere, "QQ", strQQ);
            // The birthday range is always added, so the clause is never empty after this step;
            // both bounds go between quotes, are compared by the database, and BETWEEN includes
            // both ends.
            if (strWhere != "")
            {
                strWhere = strWhere + " and a.Birthday between '" + EscapeSql(strStarDate) + "' and '" + EscapeSql(strEndDate) + "'";
            }
            else
            {
                strWhere = "where a.Birthday between '" + EscapeSql(strStarDate) + "' and '" + EscapeSql(strEndDate) + "'";
            }
            // The count query is built before the order by is appended, so it needs no cutting;
            // both the count query and the page query take the base class's EpId as their last
            // condition.
            string strTotalStr = "select count(a.LMID) from vLinkManForSms a " + strWhere + " and a.epId=" + base.EpId;
            strWhere = strWhere + " and a.epId=" + base.EpId + " order by a.lmId desc";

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
        /// <summary>
        /// 得到查询的where语句
        /// </summary>
        /// <param name="strSqlWhere">当前的where语句</param>
        /// <param name="strColumn">要查询的列名</param>
        /// <param name="strCondition">查询条件</param>
        /// <returns>返回带有新条件的where语句</returns>
        public string GetWhereSql(string strSqlWhere, string strColumn, string strCondition)
        {
            // Example: GetWhereSql("", "LMName", "li") returns "where a.LMName like '%li%'" (the
            // value passed through EscapeSql), and feeding that result back with "Duty" and "mgr"
            // appends " and a.Duty like '%mgr%'". An empty condition returns the input unchanged,
            // and the column name is inserted as given.
            if (strCondition != "")
            {
                if (strSqlWhere != "")
                {
                    strSqlWhere = strSqlWhere + " and a." + strColumn + " like '%" + EscapeSql(strCondition) + "%'";
                }
                else
                {
                    strSqlWhere = "where a." + strColumn + " like '%" + EscapeSql(strCondition) + "%'";
                }
                return strSqlWhere;
            }
            else
            {
                return strSqlWhere;
            }
        }

        /// <summary>
        /// 查询客户联系人
        /// </summary>
        public DataSet GetListByCondition(string strCustName, string strLinkName, string strDuty, string strSex, string strTel, string strMobile, string strEmail, string strMsn, string strQQ, string strStarDate, string strEndDate, string strType)
        {
            // Builds the same filters as the paged search, but runs them directly and without
            // paging.
            string strWhere = "";
            string strFrom = "";
            string strSql = "";
            if (strFrom == "")
            {
                strFrom = " vLinkManForSms a ";
            }

            strWhere = GetWhereSql(strWhere, "CLName", strCustName);
            strWhere = GetWhereSql(strWhere, "LMName", strLinkName);
            strWhere = GetWhereSql(strWhere, "Duty", strDuty);
            strWhere = GetWhereSql(strWhere, "Sex", strSex);
            strWhere = GetWhereSql(strWhere, "Tel", strTel);
            strWhere = GetWhereSql(strWhere, "Mobile", strMobile);
            strWhere = GetWhereSql(strWhere, "Email", strEmail);
            strWhere = GetWhereSql(strWhere, "MSN", strMsn);
            strWhere = GetWhereSql(strWhere, "QQ", strQQ);
            if (strWhere != "")
            {
                strWhere = strWhere + " and a.Birthday between '" + EscapeSql(strStarDate) + "' and '" + EscapeSql(strEndDate) + "'";
            }
            else
            {
                strWhere = "where a.Birthday between '" + EscapeSql(strStarDate) + "' and '" + EscapeSql(strEndDate) + "'";
            }

            // Only type "1" builds a select: names and mobile numbers of the matching contacts in
            // the base class's enterprise, newest first.
            if (strType == "1")
            {
                strWhere = strWhere + " and a.epId=" + base.EpId + " order by a.lmId desc";
                strSql = "select LMName,Mobile from vLinkManForSms a " + strWhere;
            }
            DbCommand dbComm = DBConnection.GetSqlStringCommand(strSql);
            return DBConnection.ExecuteDataSet(dbComm);
        }
        /// <summary>
        /// 得到联系人的地址
        /// </summary>
        public DataSet GetListByPrintMail(int epId, string selectIds)
        {
            // Becomes true once any id parses, so an empty or all-invalid list returns null
            // without querying.
            bool isExist = false;
            string[] idArray = selectIds.Split(',');

            StringBuilder strSqlResult = new StringBuilder();
            // Each selected client contributes one subquery that takes its first contact row
            // together with the client's post code, address and name; the epId argument is part of
            // the join condition.
            string strSql = "select top 1 a.clId,b.postCode,b.address,b.clName,a.lmName from linkman a join client b on a.clId=b.clId and a.epId=" + epId;
            for (int i = 0; i < idArray.Length; i++)
            {
                int clId;
                // Blank pieces and non-integers are skipped, so "3,,x,5" yields subqueries for
                // clients 3 and 5 only.
                if (!string.IsNullOrEmpty(idArray[i].ToString().Trim()) && int.TryParse(idArray[i].Trim(), out clId))
                {
                    isExist = true;
                    strSqlResult.Append(strSql + " where a.clId=" + clId + " union ");
                }
            }
            if (isExist)
            {
                // Removes the last "union" (five characters) left after the final subquery, then
                // wraps the union in an outer select so the combined rows can be ordered by clId
                // descending.
                strSqlResult = strSqlResult.Remove(strSqlResult.ToString().LastIndexOf("union"), 5);
                return DBConnection.ExecuteDataSet(CommandType.Text, "select * from (" + strSqlResult.ToString() + ") as m order by m.clId desc");
            }

            return null;
        }

    }
}
