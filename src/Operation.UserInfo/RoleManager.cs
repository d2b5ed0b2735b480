/*
 * Manages the roles of an enterprise (epId) and the audit right rows tied to them. It creates,
 * renames, deletes and lists roles, links a role to employees, and reads or writes each role's
 * right row. A manager built from a NameValueCollection keeps it in m_datas, and the out-string
 * methods read their inputs from it by key. One built from a user ID alone leaves m_datas null, so
 * only the methods taking explicit arguments work then. Out-string methods return 0 with a success
 * message or -1 with the error text; the others let exceptions propagate. Role creation goes
 * through stored procedures, and SaveRole then hands off to RoleUserManager to attach an employee.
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
    public class RoleManager:Operation.Dal.DB 
    {
        /// <summary>
        /// Request values keyed by names such as epId, rlId, emId, roleName, isShare and isShareId;
        /// stays null when the UserID constructor is used.
        /// </summary>
        private NameValueCollection m_datas = null;

        public RoleManager(string UserID)
            : base(UserID)
        {

        }

        //构造函数
        public RoleManager(NameValueCollection datas)
            : base(datas["UserID"])
        {
            // The same collection supplies the user ID to the base class and every later keyed
            // read.
            m_datas = datas;
        }


        //按角色名称返回角色ID
        public int GetIdByRlName(int epId,string roleName)
        {
            // Single quotes in the name are doubled so it stays inside the SQL literal, and a null
            // name becomes an empty one. When no row matches and the scalar comes back null,
            // Convert.ToInt32 turns it into 0.
            return Convert.ToInt32(DBConnection.ExecuteScalar(CommandType.Text, "select top 1 rlId from role where epId=" + epId + " and roleName='" + (roleName ?? "").Replace("'", "''") +"'"));
        }

        /// <summary>
        /// 增加角色
        /// </summary>
        /// <param name="epId"></param>
        /// <param name="roleName"></param>
        public int Add(int epId, string roleName)
        {
            try
            {
                DbCommand dbCommand = DBConnection.GetStoredProcCommand("spCRM_AddRole");
                DBConnection.AddInParameter(dbCommand, "EpID", System.Data.DbType.Int32, epId);
                // RLID receives the new role ID from the procedure and is read back after
                // execution.
                DBConnection.AddOutParameter(dbCommand, "RLID", System.Data.DbType.Int32, 4);
                DBConnection.AddInParameter(dbCommand, "RoleName", System.Data.DbType.AnsiString, roleName);
                DBConnection.ExecuteNonQuery(dbCommand);
                // The cast needs the procedure to have set RLID; a DBNull value would throw
                // InvalidCastException here.
                return (int)DBConnection.GetParameterValue(dbCommand, "RLID");
            }
            catch (Exception err)
            {
                throw err;
            }
        }

        /// <summary>
        /// 增加角色
        /// </summary>
        /// <param name="strErr"></param>
        /// <returns></returns>
        public int Add(out string strErr)
        {
            // These reads sit outside the try, so a missing roleName key (null.ToString()) or a
            // non-numeric epId throws instead of returning -1, while a missing epId simply becomes
            // 0.
            int epId = Convert.ToInt32(m_datas["epId"]);
            string roleName = m_datas["roleName"].ToString();

            ////插入数据
            try
            {
                // Values are passed in order without names and no output is read back, so unlike
                // Add(int, string) this overload does not report the new role ID.
                DBConnection.ExecuteNonQuery("spCRM_AddRole", epId, roleName);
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
        /// 修改角色名称
        /// </summary>
        /// <param name="strErr"></param>
        /// <returns></returns>
        public int Update(out string strErr)
        {
            int epId = Convert.ToInt32(m_datas["epId"]);
            string roleName = m_datas["roleName"].ToString();
            int rlId = Convert.ToInt32(m_datas["rlId"]);

            ////更新数据
            try
            {
                // The rename is limited to the role within the same enterprise; if no row matches,
                // nothing changes and 0 is still returned.
                DBConnection.ExecuteNonQuery(CommandType.Text, "update role set roleName='"+roleName.Replace("'", "''") +"' where epId=" + epId + " and rlId=" + rlId);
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
        /// 删除记录
        /// </summary>
        /// <returns></returns>
        public int Delete(out string strErr)
        {
            int epId = Convert.ToInt32(m_datas["epId"]);
            int rlId = Convert.ToInt32(m_datas["rlId"]);

            ////删除数据
            try
            {
                // Both epId and rlId must match; a missing rlId key converts to 0 and deletes
                // nothing.
                DBConnection.ExecuteNonQuery(CommandType.Text, "delete from role where epId=" + epId +" and rlId=" + rlId);

            }
            catch (Exception err)
            {
                strErr = "发生错误！" + err.Message;
                return -1;
            }
            strErr = "操作成功";
            return 0;
        }


        //////保存角色和用户
        public int SaveRole(out string strErr,out int rlId)
        {
            int epId = Convert.ToInt32(m_datas["epId"]);
            int emId = Convert.ToInt32(m_datas["emId"]);
            string roleName = m_datas["roleName"].ToString();
            string userID= m_datas["UserID"];

            // Set before the try so the out parameter is assigned on every path. The role insert
            // and the user link run as separate commands, so rlId keeps the new ID even when
            // attaching the employee fails and -1 is returned.
            rlId = 0;
            try
            {
                DbCommand dbCommand = DBConnection.GetStoredProcCommand("spCRM_SaveRole");
                DBConnection.AddInParameter(dbCommand, "EpID", System.Data.DbType.Int32, epId);
                DBConnection.AddOutParameter(dbCommand, "RLID", System.Data.DbType.Int32, 4);
                DBConnection.AddInParameter(dbCommand, "RoleName", System.Data.DbType.AnsiString, roleName);
                DBConnection.ExecuteNonQuery(dbCommand);

                rlId = (int)DBConnection.GetParameterValue(dbCommand, "RLID");

                RoleUserManager role = new RoleUserManager(userID);
                // This overload takes (epId, emId, rlId), unlike the string overload whose second
                // argument is rlId.
                role.AddRoleUser(epId, emId, rlId);
            }
            catch (Exception err)
            {
                strErr = "发生错误！" + err.Message;
                return -1;
            }
            strErr = "操作成功";
            return 0;
        }
        //返回企业所有记录
        public DataSet GetAll(int epId)
        {
            return DBConnection.ExecuteDataSet(CommandType.Text, "select * from role where epId=" + epId);
        }

        public DataSet GetAuditRight(int epId,int rlId)
        {
            StringBuilder strbd = new StringBuilder();
            // The left join keeps the role row when it has no right row with flag=1 and
            // rightFlag=2, and the CASE expressions then give isShareId and isShare as 0.
            // isShareId is that right row's rtId, which UpdateRoleRight later uses to find the
            // row.
            strbd.Append("select a.rlId,a.roleName,isShareId=case WHEN b.rtId IS NULL THEN 0 else b.rtId end,isShare=case WHEN b.rightId IS NULL THEN 0 else b.rightId end from role a left join [right] b on a.rlId=b.objectId and b.flag=1 and b.rightFlag=2 where a.rlId=" + rlId + " and a.epId=" + epId);
            return DBConnection.ExecuteDataSet(CommandType.Text, strbd.ToString());

        }
                
        //根据有无角色判断
        public DataSet GetRoleByUser(int epId,int emId)
        {
            // Returns the employee's roleUser rows with each role's name; an empty table means the
            // employee has no role.
            return DBConnection.ExecuteDataSet(CommandType.Text, "select a.*,b.roleName from roleUser a join role b on a.epId=b.epId and a.rlId=b.rlId and a.emId=" + emId + "   and a.epId=" + epId);   
        }


        //新增角色和存储角色权限
        public int SaveRoleRight(out string strErr)
        {
            int epId = Convert.ToInt32(m_datas["epId"]);
            int rlId = Convert.ToInt32(m_datas["rlId"]);
            int emId = Convert.ToInt32(m_datas["emId"]);
            // Read with the indexer and no ToString, so a missing roleName is passed on as null
            // rather than throwing.
            string roleName = m_datas["roleName"];
            int isShare = Convert.ToInt32(m_datas["isShare"]);
            try
            {
                DBConnection.ExecuteNonQuery("spCRM_SaveRoleRight", epId, rlId, roleName, emId, isShare);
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
        /// 仅修改权限，角色名称和人员不变
        /// </summary>
        /// <param name="strErr"></param>
        /// <returns></returns>
        public int SaveEditRoleRight(out string strErr)
        {
            int epId = Convert.ToInt32(m_datas["epId"]);
            int rlId = Convert.ToInt32(m_datas["rlId"]);
            int isShareId = Convert.ToInt32(m_datas["isShareId"]);
            int isShare = Convert.ToInt32(m_datas["isShare"]);

            try
            {
                // Arguments go in the order epId, rlId, isShareId, isShare; role name and members
                // are not sent.
                DBConnection.ExecuteNonQuery("spCRM_SaveEditRoleRight", epId, rlId, isShareId, isShare);
            }
            catch (Exception err)
            {
                strErr = "发生错误！" + err.Message;
                return -1;
            }
            strErr = "操作成功";
            return 0;
        }


        //修改角色权限
        public int UpdateRoleRight(out string strErr)
        {
            int epId = Convert.ToInt32(m_datas["epId"]);
            int rlId = Convert.ToInt32(m_datas["rlId"]);
            int isShare = Convert.ToInt32(m_datas["isShare"]);
            int isShareId = Convert.ToInt32(m_datas["isShareId"]);
            try
            {
                // isShareId picks the existing right row by rtId, and isShare becomes its rightId.
                // If isShareId is 0 (no row yet, as GetAuditRight reports), the update matches
                // nothing and still returns 0.
                DBConnection.ExecuteNonQuery(CommandType.Text, "update [right] set rightId=" + isShare + " where epId=" + epId + " and rtId=" + isShareId + " and flag=1 and rightFlag=2 and objectId=" + rlId);
            }
            catch (Exception err)
            {
                strErr = "发生错误！" + err.Message;
                return -1;
            }
            strErr = "操作成功";
            return 0;

        }
       
        public bool GetAuditRightByRole(int epId,int emId)
        {
            StringBuilder strbd = new StringBuilder();
            // Starts from employee and left-joins through roleUser, role and right, so an existing
            // employee yields at least one row even with no role, and isShowAll is then 0.
            strbd.Append("select a.emId,isShowAll=case when d.rightId is null then 0 else d.rightId end from employee a left join roleUser b on a.emId=b.emId left join role c on c.rlId=b.rlId left join [right] d on d.objectId=c.rlId and d.flag=1 and d.rightFlag=2 where a.epId=" + epId + " and a.emId=" + emId);

            bool isShowAll = false;
           
            using (IDataReader reader=DBConnection.ExecuteReader(CommandType.Text,strbd.ToString())  )
            {
                while (reader.Read())
                {
                    // An employee can have several role rows, and any nonzero rightId makes the
                    // result true; rows with isShowAll 0 and 1 give false | true = true.
                    isShowAll |= Convert.ToBoolean(reader["isShowAll"]);
                }
            }

            // Also false when the employee is not found, since then no rows are read.
            return isShowAll;
        }
    }
}
