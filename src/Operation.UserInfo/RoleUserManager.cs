/*
 * Maintains the roleUser links between employees and roles within an enterprise (epId), listing
 * them with employee names and writing them in two directions. AddRoleUser(out) and the
 * stored-procedure overload bind one employee to a role. The string overload and UpdateRole
 * replace a role's whole member list inside one transaction. The keyed overload reads epId, rlId
 * and emId from the collection passed to the constructor.
 */
using System;
using System.Text;
using System.Collections.Specialized;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;


using ZalvoLio.Frame;
using Operation.Dal;

namespace Operation.UserInfo
{
    public class RoleUserManager:Operation.Dal.DB 
    {
        private NameValueCollection m_datas = null;

        public RoleUserManager(string UserID)
            : base(UserID)
        {

        }

        //构造函数
        public RoleUserManager(NameValueCollection datas)
            : base(datas["UserID"])
        {
            m_datas = datas;
        }


        /// <summary>
        /// 根据企业ID返回所有记录
        /// </summary>
        /// <param name="epId"></param>
        /// <returns></returns>
        public DataSet GetAll(int epId)
        {
            // The epId filter sits in the inner join's ON clause, so it limits results just as a
            // WHERE would.
            return DBConnection.ExecuteDataSet(CommandType.Text, "select b.emName,a.* from roleUser a join employee b on a.emId=b.emId and a.epId=" + epId + " order by emName");
        }

        /// <summary>
        /// 根据企业ID返回所有记录
        /// </summary>
        /// <param name="epId"></param>
        /// <returns></returns>
        public DataSet GetAllRoleUser(int epId)
        {
            // Same rows as GetAll, ordered by loginName instead of emName.
            return DBConnection.ExecuteDataSet(CommandType.Text, "select b.emName,a.* from roleUser a join employee b on a.emId=b.emId and a.epId=" + epId + " order by loginName");
        }

        //根据rlId返回列表
        public DataSet GetbyRlId(int epId,int rlId)
        {
            return DBConnection.ExecuteDataSet(CommandType.Text, "select b.emName,a.* from roleUser a join employee b on a.emId=b.emId and a.epId=" + epId +" and a.rlId=" + rlId );
        }

        public void UpdateRole(int epId,int rlId,string emIds)
        {
            // Delegates to the string overload, so it replaces the role's members, and its
            // true/false result is discarded.
            AddRoleUser(epId, rlId, emIds);
        }


        /// <summary>
        /// 指定角色指向用户
        /// </summary>
        /// <param name="strErr"></param>
        /// <returns></returns>
        public int AddRoleUser(out string strErr)
        {
            int epId = Convert.ToInt32(m_datas["epId"]);
            int rlId = Convert.ToInt32(m_datas["rlId"]);
            int emId = Convert.ToInt32(m_datas["emId"]);

            // The batch first removes every role link the employee has in this enterprise, then
            // inserts the new one, so the employee ends up with exactly this single role.
            StringBuilder strBud = new StringBuilder();

            //插入数据
            strBud.Append("delete from roleUser where epId=" + epId + " and emId=" + emId + "  insert into roleUser(epId,emId,rlId) values(" + epId + "," + emId + "," + rlId + ")");
            try
            {
                DBConnection.ExecuteNonQuery(CommandType.Text, strBud.ToString());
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
        /// 指定角色指向用户
        /// </summary>
        /// <param name="epId"></param>
        /// <param name="emId"></param>
        /// <param name="rlId"></param>
        public void AddRoleUser(int epId, int emId, int rlId)
        {
            try
            {
                // Errors propagate to the caller; RoleManager.SaveRole catches them and reports
                // -1.
                DbCommand dbCommand = DBConnection.GetStoredProcCommand("spCRM_SaveRoleUser");
                DBConnection.AddInParameter(dbCommand, "EpID", System.Data.DbType.Int32, epId);
                DBConnection.AddInParameter(dbCommand, "RLID", System.Data.DbType.Int32, rlId);
                DBConnection.AddInParameter(dbCommand, "EMID", System.Data.DbType.Int32, emId);
                DBConnection.ExecuteNonQuery(dbCommand);
            }
            catch (Exception err)
            {
                throw err;
            }
        }

        /// <summary>
        /// 增加角色用户（用户指向角色）
        /// </summary>
        /// <param name="epId"></param>
        /// <param name="rlId"></param>
        /// <param name="emIds"></param>
        /// <returns></returns>
        public bool AddRoleUser(int epId,int rlId,string emIds)
        {
            // Nothing is touched for rlId 0 or an empty list, and a null emIds throws. A list of
            // only commas, such as ",", passes this check, clears the role, inserts no one and
            // still returns true.
            if(rlId==0|| emIds.Length<1)
                return false;
            using (DbConnection connection = DBConnection.CreateConnection())
            {
                connection.Open();
                // The delete and the inserts share this transaction, so a failure part way through
                // leaves the old member list in place.
                DbTransaction tran = connection.BeginTransaction();
                try
                {
                    ////删除原来的

                    DBConnection.ExecuteNonQuery(tran, CommandType.Text, "delete from roleUser where epId=" + epId + " and rlId=" + rlId);

                    //插入用户指向
                    string[] emId=emIds.Split(',');
                    for (int i = 0; i < emId.Length; i++)
                    {

                        // Empty pieces from doubled or trailing commas are skipped, so "3,,7,"
                        // inserts employees 3 and 7. A non-numeric piece throws FormatException,
                        // which rolls back and returns false.
                        if (!string.IsNullOrEmpty(emId[i]))
                        {
                            DBConnection.ExecuteNonQuery(tran, CommandType.Text, "insert into roleUser(epId,emId,rlId) values(" + epId + "," + Convert.ToInt32(emId[i]) + "," + rlId + ")");
                        }

                    }

                    // Reached only after every insert has succeeded.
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

    }
}
