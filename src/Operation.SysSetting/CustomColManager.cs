/*
 * Lists the extra fields the logged-in employee's company has configured for one table, using the
 * EpId that the DB base resolved from the login.
 */
using System.Data;
using System.Data.Common;
using Operation.Dal;

namespace Operation.SysSetting
{
    /// <summary>
    /// [自定义字段]数据层
    /// </summary>
    public class CustomColManager : DB
    {
        public CustomColManager(string UserID)
            : base(UserID)
        {
        }

        /// <summary>
        /// 当前企业为指定表设置的额外字段(coTableField)
        /// </summary>
        public DataSet GetAvalableExt(string table)
        {
            // Returns only rows with isExt=1, in id order; an unresolved login gives EpId 0.
            DbCommand cmd = DBConnection.GetSqlStringCommand("select * from constDefineCusSetting where epId=@epId and coTable=@coTable and isExt=1 order by id");
            DBConnection.AddInParameter(cmd, "epId", DbType.Int32, EpId);
            DBConnection.AddInParameter(cmd, "coTable", DbType.AnsiString, table);
            return DBConnection.ExecuteDataSet(cmd);
        }
    }
}
