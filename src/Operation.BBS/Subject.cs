/*
 * Holds one forum post as a plain serializable object: each private field is read and written
 * unchanged through one property, with no validation, defaulting or derived values. The nested
 * ActionType enum lists post actions with implicit values 0 through 6, so Readed is 0 and Exigency
 * is 6, while VoteResultType numbers its members explicitly from 1 to 4. The constructor assigns
 * nothing, so a new instance starts with zero numbers, false flags, null strings and
 * DateTime.MinValue dates until a caller fills it.
 */
using System;
namespace Operation.BBS
{
    /// <summary>
    /// Marks the type for runtime serialization; with the binary or SOAP formatters the private
    /// field names and types become part of the stored form, so renaming or retyping a field stops
    /// instances written earlier from being read back.
    /// </summary>
    [Serializable]
	public class Subject
	{
        #region  帖子操作類型
        /// <summary>
        /// 帖子操作類型
        /// </summary>
        public enum ActionType
        {
            /// <summary>
            /// 已閱
            /// </summary>
            Readed,
            /// <summary>
            /// 關註貼子
            /// </summary>
            Attention,
            /// <summary>
            /// 推頂貼子
            /// </summary>
            Awoke,
            /// <summary>
            /// 收藏貼子
            /// </summary>
            Favorite,
            /// <summary>
            /// 鎖定貼子
            /// </summary>
            Focus,
            /// <summary>
            /// 推送貼子
            /// </summary>
            Subscribe,
            /// <summary>
            /// 加些貼子
            /// </summary>
            Exigency
        }
        #endregion

        #region  投票結果類型
        /// <summary>
        /// 投票結果類型
        /// </summary>
        public enum VoteResultType
        {
            /// <summary>
            /// 投票之後可見
            /// </summary>
            EndView = 1,
            /// <summary>
            /// 任何人都能看
            /// </summary>
            AnyTime = 2,
            /// <summary>
            /// 投票之後,某些會員可見
            /// </summary>
            LimitUser = 3,
            /// <summary>
            /// 只有自己可見
            /// </summary>
            OnlyOwn = 4
        }
        #endregion
        #region 默認構造函數...
        /// <summary>
        /// 默認構造函數
        /// </summary>
        public Subject()//構造函數
        {
        }
        #endregion

        #region 私有變量定義...
        /// <summary>
        /// Each backing field is used by exactly one property below and by nothing else in the
        /// class.
        /// </summary>
        private int _id;
        private string _name;
        private int _boardid;
        private int _typeid;
        /// <summary>
        /// A plain integer with no enum or range check here; any value a caller sets is kept.
        /// </summary>
        private int _state;
        /// <summary>
        /// Holds the whole click count as given; the class never increments it, so counting happens
        /// wherever the property is set.
        /// </summary>
        private int _countnum;
        private int _sourcecreatorid;
        private int _creatorid;
        private string _creatorname;
        /// <summary>
        /// DateTime fields are value types, so unset ones read as DateTime.MinValue rather than
        /// null; check for that value when a time may be missing.
        /// </summary>
        private DateTime _createtime;
        /// <summary>
        /// IsLock, IsElite, IsTop and IsFocus are independent flags; setting one never changes
        /// another, and all start false.
        /// </summary>
        private bool _islock;
        private bool _iselite;
        private bool _istop;
        private DateTime _modifytime;
        private string _ip;
        /// <summary>
        /// Zero by default, so a new instance does not carry the -1 marker the property's comment
        /// describes until a caller assigns it.
        /// </summary>
        private int _parentid;
        private bool _isvote;
        /// <summary>
        /// Defaults to 0, which matches no named VoteResultType member because the enum starts at
        /// EndView = 1. A test such as Result == VoteResultType.AnyTime is false for an unfilled
        /// post, and an integer outside 1 to 4 cast into this type is stored without error.
        /// </summary>
        private VoteResultType _result;
        /// <summary>
        /// No bound is checked against the options actually offered; zero or negative values are
        /// stored as given.
        /// </summary>
        private int _voteoption;
        private bool _isvoteend;
        private bool _isattach;
        /// <summary>
        /// Set as a whole number by callers; nothing here keeps it in step with the actual replies.
        /// </summary>
        private int _replycount;
        private bool _isguest;
        private bool _limitlook;
        private bool _limitsubject;
        /// <summary>
        /// Kept as text rather than a flag, so callers decide what its contents mean; it starts
        /// null.
        /// </summary>
        private string _crypt;
        private string _emotion;
        /// <summary>
        /// Nothing in this class applies the one-month default the property comment mentions; an
        /// unassigned value stays DateTime.MinValue.
        /// </summary>
        private DateTime _voteexpried;
        private bool _anoymouse;
        private DateTime _pubtime;
        private bool _isvoteaccess;
        private bool _isfocus;
        /// <summary>
        /// Starts null like the other strings, so code that reads Content or Name should allow for
        /// null on an instance that was never filled.
        /// </summary>
        private string _content;

        #endregion

        #region 屬性...
        /// <summary>
        /// 貼子ID
        /// </summary>
        public int ID
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// 主題描述
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// 所屬的論壇ID
        /// </summary>
        public int BoardID
        {
            get { return _boardid; }
            set { _boardid = value; }
        }

        /// <summary>
        /// 主題分類ID
        /// </summary>
        public int TypeID
        {
            get { return _typeid; }
            set { _typeid = value; }
        }

        /// <summary>
        /// 貼子狀態
        /// </summary>
        public int State
        {
            get { return _state; }
            set { _state = value; }
        }

        /// <summary>
        /// 點擊次數
        /// </summary>
        public int CountNum
        {
            get { return _countnum; }
            set { _countnum = value; }
        }

        /// <summary>
        /// 源主題發貼人的ID
        /// </summary>
        public int SourceCreatorID
        {
            get { return _sourcecreatorid; }
            set { _sourcecreatorid = value; }
        }

        /// <summary>
        /// 發表這個主題的用戶Id
        /// </summary>
        public int CreatorID
        {
            get { return _creatorid; }
            set { _creatorid = value; }
        }

        /// <summary>
        /// 發表這個主題的用戶昵稱
        /// </summary>
        public string CreatorName
        {
            get { return _creatorname; }
            set { _creatorname = value; }
        }

        /// <summary>
        /// 發表時間
        /// </summary>
        public DateTime CreateTime
        {
            get { return _createtime; }
            set { _createtime = value; }
        }

        /// <summary>
        /// 貼子，是否鎖定
        /// </summary>
        public bool IsLock
        {
            get { return _islock; }
            set { _islock = value; }
        }

        /// <summary>
        /// 貼子，是否是精華
        /// </summary>
        public bool IsElite
        {
            get { return _iselite; }
            set { _iselite = value; }
        }

        /// <summary>
        /// 貼子，是否置頂
        /// </summary>
        public bool IsTop
        {
            get { return _istop; }
            set { _istop = value; }
        }

        /// <summary>
        /// 最後更改時間
        /// </summary>
        public DateTime ModifyTime
        {
            get { return _modifytime; }
            set { _modifytime = value; }
        }

        /// <summary>
        /// 發貼人IP地址
        /// </summary>
        public string IP
        {
            get { return _ip; }
            set
            { _ip = value; }
        }

        /// <summary>
        /// 所屬貼子的主題帖，則是指向自-1
        /// </summary>
        public int ParentID
        {
            get { return _parentid; }
            set { _parentid = value; }
        }

        /// <summary>
        /// 是否含有投票
        /// </summary>
        public bool IsVote
        {
            get { return _isvote; }
            set { _isvote = value; }
        }

        /// <summary>
        /// 是否結果可見
        /// </summary>
        public VoteResultType Result
        {
            // Returns the stored value unchanged, including 0 on a new instance.
            get { return _result; }
            set { _result = value; }
        }

        /// <summary>
        /// 一個投票選項最多可選的條數
        /// </summary>
        public int VoteOption
        {
            get { return _voteoption; }
            set { _voteoption = value; }
        }

        /// <summary>
        /// 投票是否已經結束
        /// </summary>
        public bool IsVoteEnd
        {
            get { return _isvoteend; }
            set { _isvoteend = value; }
        }

        /// <summary>
        /// 該貼是否帶有附件
        /// </summary>
        public bool IsAttach
        {
            get { return _isattach; }
            set { _isattach = value; }
        }

        /// <summary>
        /// 回復條數
        /// </summary>
        public int ReplyCount
        {
            get { return _replycount; }
            set
            { _replycount = value; }
        }

        /// <summary>
        /// 貼子IsGuest
        /// </summary>
        public bool IsGuest
        {
            get { return _isguest; }
            set { _isguest = value; }
        }

        /// <summary>
        /// 貼子LimitLook
        /// </summary>
        public bool LimitLook
        {
            get { return _limitlook; }
            set { _limitlook = value; }
        }

        /// <summary>
        /// 貼子LimitSubject
        /// </summary>
        public bool LimitSubject
        {
            get { return _limitsubject; }
            set { _limitsubject = value; }
        }

        /// <summary>
        /// 該貼正文是否進行了加密
        /// </summary>
        public string Crypt
        {
            get { return _crypt; }
            set { _crypt = value; }
        }

        /// <summary>
        /// 該貼的表情信息
        /// </summary>
        public string Emotion
        {
            get { return _emotion; }
            set { _emotion = value; }
        }

        /// <summary>
        /// 投票失效日期，不填寫默認為從發帖算起1個月後
        /// </summary>
        public DateTime VoteExpried
        {
            get { return _voteexpried; }
            set { _voteexpried = value; }
        }

        /// <summary>
        /// 匿名發表
        /// </summary>
        public bool anoymouse
        {
            get { return _anoymouse; }
            set { _anoymouse = value; }
        }

        /// <summary>
        /// 發布時間
        /// </summary>
        public DateTime PubTime
        {
            get { return _pubtime; }
            set { _pubtime = value; }
        }

        /// <summary>
        /// 貼子IsVoteAccess
        /// </summary>
        public bool IsVoteAccess
        {
            get { return _isvoteaccess; }
            set { _isvoteaccess = value; }
        }

        /// <summary>
        /// 是否鎖定
        /// </summary>
        public bool IsFocus
        {
            get { return _isfocus; }
            set { _isfocus = value; }
        }

        /// <summary>
        /// 內容描述
        /// </summary>
        public string Content
        {
            get { return _content; }
            set { _content = value; }
        }
        #endregion
    }
}
