/*
 * Reads object-type data for rights checks: the classification code of one type, and which types a
 * role, or all roles of an employee, may use. The rights come from rows in [right] marked with
 * flag=1 and rightFlag 4. Callers pass epId themselves instead of using the login's EpId.
 */
using System;
using System.Data;
using System.Data.Common;
using Operation.Dal;

namespace Operation.SysSetting
{
    /// <summary>
    /// [对象类型]数据层
    /// </summary>
    public class ObjectTypeManager : DB
    {
        /// <summary>
        /// 角色可用的对象类型记在[right]表:flag=1(角色),rightFlag=4,rightTypeId为对象类型的objectTypeId
        /// </summary>
        private const int ObjectTypeRightFlag = 4;

        public ObjectTypeManager(string UserID)
            : base(UserID)
        {
        }

        /// <summary>
        /// 按编号取对象类型的分类码(objectTypeId)
        /// </summary>
        public string GetOtTypeIdById(int otId)
        {
            DbCommand cmd = DBConnection.GetSqlStringCommand("select objectTypeId from objectType where otId=@otId");
            DBConnection.AddInParameter(cmd, "otId", DbType.Int32, otId);
            // An unknown otId gives null from ExecuteScalar, which Convert.ToString turns into an
            // empty string.
            return Convert.ToString(DBConnection.ExecuteScalar(cmd));
        }

        /// <summary>
        /// 角色可用的对象类型(rightTypeId)
        /// </summary>
        public DataSet GetRightsByRlId(int epId, int rlId)
        {
            DbCommand cmd = DBConnection.GetSqlStringCommand("select rightTypeId from [right] where epId=@epId and objectId=@rlId and flag=1 and rightFlag=@rightFlag");
            DBConnection.AddInParameter(cmd, "epId", DbType.Int32, epId);
            DBConnection.AddInParameter(cmd, "rlId", DbType.Int32, rlId);
            DBConnection.AddInParameter(cmd, "rightFlag", DbType.Int32, ObjectTypeRightFlag);
            return DBConnection.ExecuteDataSet(cmd);
        }

        /// <summary>
        /// 职工所属角色可用的对象类型分类码(classId)
        /// </summary>
        public DataSet GetObjRightsByRole(int epId, int emId)
        {
            // Joins the employee's roleUser rows to the role rights. Distinct keeps one row when
            // two roles grant the same type; for example, roles 3 and 4 both granting '000001'
            // give a single classId row.
            DbCommand cmd = DBConnection.GetSqlStringCommand("select distinct b.rightTypeId as classId from roleUser a join [right] b on b.objectId=a.rlId and b.epId=a.epId and b.flag=1 and b.rightFlag=@rightFlag where a.epId=@epId and a.emId=@emId");
            DBConnection.AddInParameter(cmd, "epId", DbType.Int32, epId);
            DBConnection.AddInParameter(cmd, "emId", DbType.Int32, emId);
            DBConnection.AddInParameter(cmd, "rightFlag", DbType.Int32, ObjectTypeRightFlag);
            return DBConnection.ExecuteDataSet(cmd);
        }
    }
}
