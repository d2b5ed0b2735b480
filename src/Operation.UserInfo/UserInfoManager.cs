/*
 * Writes and reads employee rows for an enterprise. AddUser inserts one employee from the
 * collection given to the constructor, and GetListByEpId lists an enterprise's employees by ID.
 */
using System;
using System.Collections.Specialized;
using System.Data.SqlClient;
using System.Data;

using ZalvoLio.Frame;

using Operation.Dal;

namespace Operation.UserInfo
{
    /// <summary>
    /// 公用类库
    /// </summary>
    public class UserInfoManager:Operation.Dal.DB
    {
        private NameValueCollection m_datas = null;

        public UserInfoManager(string UserID)
            : base(UserID)
        {

        }

        //构造函数
        public UserInfoManager(NameValueCollection datas)
            : base(datas["UserID"])
        {
            m_datas = datas;
        }

        public int AddUser(out string strErr)
        {
            // Values are read by position, not key, so the collection must hold epId, emName,
            // Birthday, isOp and isAdmin in that insertion order. A collection whose first entry
            // is UserID would send that value as epId.
            int epId = Convert.ToInt32(m_datas[0]);
            string emName = m_datas[1];
            string Birthday = m_datas[2];
            int isOp = Convert.ToInt32(m_datas[3]);
            int isAdmin = Convert.ToInt32(m_datas[4]);
            // Text values have single quotes doubled and null turned into empty; Birthday is sent
            // as quoted text for the database to convert.
            string sql = "insert into employee (epId,emName,Birthday,isOp,isAdmin) values(" + epId + ",'" + (emName ?? "").Replace("'", "''") + "','" + (Birthday ?? "").Replace("'", "''") + "'," + isOp + "," + isAdmin + ")";
            try
            {
                DBConnection.ExecuteNonQuery(CommandType.Text, sql);
            }
            catch (Exception err)
            {
                strErr = "发生错误！" + err.Message;
                return -1;
            }
            strErr = "操作成功";
            return 0;
        }

        //保存员工数据 
        public int SaveData(out string strErr)
        {
            string name = m_datas["name"];

            strErr = "发生错误！" + name;
            return -1;
        }

        //按企业编号查
        public DataSet GetListByEpId(int epId)
        {
            // Only ID and name are returned, ordered by emId.
            return DBConnection.ExecuteDataSet(CommandType.Text, "select emId,emName from employee  where epId=" + epId + " order by emId");
        }

    }
}
