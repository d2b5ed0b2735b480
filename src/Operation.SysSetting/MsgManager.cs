/*
 * Stores a message as one Msg row per receiver. Company, sender and content come from a Msg_Model,
 * and the rows fan out over its comma-separated receiver ids.
 */
using System.Data;
using System.Data.Common;
using Operation.Dal;

namespace Operation.SysSetting
{
    /// <summary>
    /// [消息]数据层
    /// </summary>
    public class MsgManager : DB
    {
        public MsgManager(string UserID)
            : base(UserID)
        {
        }

        /// <summary>
        /// 给每个接收人保存一条消息
        /// </summary>
        public void SendMsg(Msg_Model model)
        {
            // Each piece is trimmed and empty ones are skipped, so "3,,5," yields rows for 3 and 5
            // only; a null ReceiverIds throws.
            foreach (string receiverId in model.ReceiverIds.Split(','))
            {
                if (receiverId.Trim() == "")
                {
                    continue;
                }
                // Each insert runs on its own connection with no transaction, so a failure partway
                // leaves the earlier rows saved.
                DbCommand cmd = DBConnection.GetSqlStringCommand("insert into Msg(epId,type,sourceType,senderId,senderName,receiverId,isMobile,isAttach,content)"
                    + " values(@epId,@type,@sourceType,@senderId,@senderName,@receiverId,@isMobile,@isAttach,@content)");
                // The company comes from the model, not from the EpId of this manager's login.
                DBConnection.AddInParameter(cmd, "epId", DbType.Int32, model.epId);
                DBConnection.AddInParameter(cmd, "type", DbType.AnsiString, model.Type);
                DBConnection.AddInParameter(cmd, "sourceType", DbType.AnsiString, model.SourceType);
                DBConnection.AddInParameter(cmd, "senderId", DbType.Int32, model.SenderID);
                DBConnection.AddInParameter(cmd, "senderName", DbType.String, model.SenderName);
                DBConnection.AddInParameter(cmd, "receiverId", DbType.Int32, receiverId.Trim());
                DBConnection.AddInParameter(cmd, "isMobile", DbType.Boolean, model.IsMobile);
                DBConnection.AddInParameter(cmd, "isAttach", DbType.Boolean, model.IsAttach);
                DBConnection.AddInParameter(cmd, "content", DbType.String, model.Content);
                DBConnection.ExecuteNonQuery(cmd);
            }
        }
    }
}
