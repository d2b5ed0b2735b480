/*
 * Carries one message's data from the caller to MsgManager.SendMsg, which writes one row per id in
 * ReceiverIds. All properties are plain get/set over private fields with no checks.
 */
namespace Operation.SysSetting
{
    /// <summary>
    /// 消息实体类
    /// </summary>
    public class Msg_Model
    {
        private string _type;
        private string _sourceType;
        /// <summary>
        /// Bound as the Int32 senderId; it is 0 when never set.
        /// </summary>
        private int _senderId;
        private string _senderName;
        /// <summary>
        /// Must not be null when sent. SendMsg splits it on commas, so "2,3" becomes two rows, and
        /// each piece must parse as an integer because it is bound as Int32.
        /// </summary>
        private string _receiverIds;
        private bool _isMobile;
        private bool _isAttach;
        private int _id;
        /// <summary>
        /// Lower-case epId, unlike its siblings; SendMsg stores it as the row's company.
        /// </summary>
        private int _epId;
        /// <summary>
        /// Stored as Unicode text (DbType.String), unlike Type and SourceType, which go as
        /// AnsiString.
        /// </summary>
        private string _content;

        /// <summary>
        /// 消息类型
        /// </summary>
        public string Type
        {
            get { return _type; }
            set { _type = value; }
        }

        /// <summary>
        /// 来源类型
        /// </summary>
        public string SourceType
        {
            get { return _sourceType; }
            set { _sourceType = value; }
        }

        /// <summary>
        /// 发送人ID
        /// </summary>
        public int SenderID
        {
            get { return _senderId; }
            set { _senderId = value; }
        }

        /// <summary>
        /// 发送人姓名
        /// </summary>
        public string SenderName
        {
            get { return _senderName; }
            set { _senderName = value; }
        }

        /// <summary>
        /// 接收人ID,以逗号分隔
        /// </summary>
        public string ReceiverIds
        {
            get { return _receiverIds; }
            set { _receiverIds = value; }
        }

        /// <summary>
        /// 是否发送手机短信
        /// </summary>
        public bool IsMobile
        {
            get { return _isMobile; }
            set { _isMobile = value; }
        }

        /// <summary>
        /// 是否带附件
        /// </summary>
        public bool IsAttach
        {
            get { return _isAttach; }
            set { _isAttach = value; }
        }

        /// <summary>
        /// 消息ID(-1为新消息)
        /// </summary>
        public int ID
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// 企业ID
        /// </summary>
        public int epId
        {
            get { return _epId; }
            set { _epId = value; }
        }

        /// <summary>
        /// 消息内容
        /// </summary>
        public string Content
        {
            get { return _content; }
            set { _content = value; }
        }
    }
}
