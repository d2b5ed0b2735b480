/*
 * Base for the business managers. Given a login name, it opens a Database from the current
 * configuration and looks up that employee's company and employee id once. The derived managers
 * then use those values through EpId and LoginId, together with the protected DBConnection.
 * Nothing is cached across instances, so each instance built with a login costs one query.
 */
using System;
using System.Data;
using System.Data.Common;
using ZalvoLio.Frame.Config;
using ZalvoLio.Frame.Data;

namespace Operation.Dal
{
    /// <summary>
    /// 数据库管理类:所有业务类的基类,按登录名取得企业与职工
    /// </summary>
    public class DB
    {
        /// <summary>
        /// 对象类型(权限表的rightFlag)
        /// </summary>
        public static class ObjectType
        {
            public const int customer = 1;
        }

        /// <summary>
        /// 分类码每级的长度
        /// </summary>
        public const int MinClassIdLength = 6;

        /// <summary>
        /// 根节点的分类码
        /// </summary>
        public const string RootDefaultId = "000001";

        private readonly Database _dbConnection;
        private readonly string _dbUserId;
        private readonly int _epId;
        private readonly int _loginId;

        /// <summary>
        /// A null UserID, or a login with no employee row, skips the lookup and leaves EpId and
        /// LoginId at 0.
        /// </summary>
        public DB(string UserID)
        {
            _dbUserId = UserID;
            _dbConnection = new Database(CurConfigInfo.Instance.ConnectionString, CurConfigInfo.Instance.ProviderName);
            if (UserID != null)
            {
                DbCommand cmd = _dbConnection.GetSqlStringCommand("select epId,emId from employee where loginName=@loginName");
                _dbConnection.AddInParameter(cmd, "loginName", DbType.AnsiString, UserID);
                DataTable dt = _dbConnection.ExecuteDataSet(cmd).Tables[0];
                if (dt.Rows.Count > 0)
                {
                    // Only the first matching row is used when a login name appears more than
                    // once.
                    _epId = Convert.ToInt32(dt.Rows[0]["epId"]);
                    _loginId = Convert.ToInt32(dt.Rows[0]["emId"]);
                }
            }
        }

        /// <summary>
        /// 数据访问对象
        /// </summary>
        protected Database DBConnection
        {
            get { return _dbConnection; }
        }

        /// <summary>
        /// 登录名
        /// </summary>
        public string DbUserId
        {
            get { return _dbUserId; }
        }

        /// <summary>
        /// 登录职工所在企业
        /// </summary>
        public int EpId
        {
            get { return _epId; }
        }

        /// <summary>
        /// 登录职工编号
        /// </summary>
        public int LoginId
        {
            get { return _loginId; }
        }

        /// <summary>
        /// 上传文件的绝对路径
        /// </summary>
        public string AbsUploadPath
        {
            get { return CurConfigInfo.Instance.UploadPath; }
        }

        /// <summary>
        /// 去掉字符串两端的指定字符
        /// </summary>
        public static string TrimStr(string str, char trimChar)
        {
            // A null str throws NullReferenceException here.
            return str.Trim(trimChar);
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        protected static string EscapeSql(string value)
        {
            // Doubles each single quote, so O'Neil becomes O''Neil for use inside a quoted SQL
            // literal; null stays null.
            return value==null?null:value.Replace("'","''");
        }
    }
}
