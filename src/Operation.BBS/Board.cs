/*
 * Holds one forum board's settings as a plain data object: private fields behind get/set
 * properties, with no logic, validation or defaults of its own. Board tree position is kept as
 * string codes (ClassID, ParentID), and descendant counts as two separate numbers. Most flags and
 * counters are nullable, so "not loaded" stays distinct from false or zero. EpId and TypeID are
 * plain ints that read 0 until assigned.
 */
using ZalvoLio.Frame.Data;
using Operation.Dal;

namespace Operation.BBS
{
    /// <summary>
    /// 论坛版块维护的实体类
    /// </summary>
    public class Board
    {
        #region 构造函数
        /// <summary>
        /// The parameterless constructor sets nothing, so a fresh Board has null strings, null
        /// nullable values, and 0 in ID, TypeID and EpId until a caller fills them.
        /// </summary>
        public Board()
        { }
        #endregion

        #region 成员变量
        /// <summary>
        /// 实体ID
        /// </summary>
        private int _id;
        /// <summary>
        /// 名称
        /// </summary>
        private string _name;
        /// <summary>
        /// 分类码
        /// </summary>
        private string _classid;
        /// <summary>
        /// 父ID分类码
        /// </summary>
        private string _parentid;
        /// <summary>
        /// 是否版块
        /// </summary>
        private bool? _isboard;
        /// <summary>
        /// 下级总版块数
        /// </summary>
        private int? _child_number;
        /// <summary>
        /// 直属下级版块数
        /// </summary>
        private int? _child_count;
        /// <summary>
        /// 排序号
        /// </summary>
        private int? _sortnum;
        /// <summary>
        /// 注释
        /// </summary>
        private string _note;
        /// <summary>
        /// 字体颜色
        /// </summary>
        private string _fontcolor;
        /// <summary>
        /// 类型
        /// </summary>
        private int _TypeID;
        /// <summary>
        /// 图片路径
        /// </summary>
        private string _imgurl;
        /// <summary>
        /// 是否系统版块
        /// </summary>
        private bool? _issystem;
        /// <summary>
        /// 是否最新文章
        /// </summary>
        private bool? _isnewarticle;
        /// <summary>
        /// 版主
        /// </summary>
        private string _master;
        /// <summary>
        /// 是否展开
        /// </summary>
        private bool? _isexpand;
        /// <summary>
        /// 是否允许回复
        /// </summary>
        private bool? _isreply;
        /// <summary>
        /// 主题ID
        /// </summary>
        private int? _themeid;
        /// <summary>
        /// 帐套
        /// </summary>
        private int _EpId;
        #endregion

        #region 属性
        /// <summary>
        /// 实体ID
        /// </summary>
        public int ID
        {
            // No check is made on assignment; the value stays 0 until set, so 0 cannot tell "new"
            // from "missing".
            set { _id = value; }
            get { return _id; }
        }
        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            set { _name = value; }
            get { return _name; }
        }
        /// <summary>
        /// 分类码
        /// </summary>
        public string ClassID
        {
            // Stored as a string code, not a number, so any comparison against ParentID is a
            // string comparison.
            set { _classid = value; }
            get { return _classid; }
        }
        /// <summary>
        /// 父ID分类码
        /// </summary>
        public string ParentID
        {
            // Nothing here checks that this code matches another board's ClassID; keeping the tree
            // consistent is up to whoever sets it.
            set { _parentid = value; }
            get { return _parentid; }
        }
        /// <summary>
        /// 是否版块
        /// </summary>
        public bool? IsBoard
        {
            // Nullable, so readers must handle null as well as true and false; null means the
            // value was never set, not "no".
            set { _isboard = value; }
            get { return _isboard; }
        }
        /// <summary>
        /// 下级总版块数
        /// </summary>
        public int? Child_number
        {
            // Child_number and Child_count are set independently; nothing keeps the total count at
            // least as large as the direct count.
            set { _child_number = value; }
            get { return _child_number; }
        }
        /// <summary>
        /// 直属下级版块数
        /// </summary>
        public int? Child_count
        {
            set { _child_count = value; }
            get { return _child_count; }
        }
        /// <summary>
        /// 排序号
        /// </summary>
        public int? SortNum
        {
            // A null sort number is kept as null, so any ordering code must decide where unsorted
            // boards go.
            set { _sortnum = value; }
            get { return _sortnum; }
        }
        /// <summary>
        /// 注释
        /// </summary>
        public string Note
        {
            set { _note = value; }
            get { return _note; }
        }
        /// <summary>
        /// 字体颜色
        /// </summary>
        public string FontColor
        {
            set { _fontcolor = value; }
            get { return _fontcolor; }
        }
        /// <summary>
        /// 类型
        /// </summary>
        public int TypeID
        {
            // Unlike the other numeric members this is a non-nullable int, so an unset type reads
            // as 0.
            set { _TypeID = value; }
            get { return _TypeID; }
        }
        /// <summary>
        /// 图片路径
        /// </summary>
        public string ImgUrl
        {
            set { _imgurl = value; }
            get { return _imgurl; }
        }
        /// <summary>
        /// 是否系统版块
        /// </summary>
        public bool? IsSystem
        {
            // As with the other nullable flags, callers should test HasValue before reading Value,
            // or an unset flag will throw.
            set { _issystem = value; }
            get { return _issystem; }
        }
        /// <summary>
        /// 是否最新文章
        /// </summary>
        public bool? IsNewArticle
        {
            set { _isnewarticle = value; }
            get { return _isnewarticle; }
        }
        /// <summary>
        /// 版主
        /// </summary>
        public string Master
        {
            set { _master = value; }
            get { return _master; }
        }
        /// <summary>
        /// 是否展开
        /// </summary>
        public bool? IsExpand
        {
            set { _isexpand = value; }
            get { return _isexpand; }
        }
        /// <summary>
        /// 是否允许回复
        /// </summary>
        public bool? IsReply
        {
            set { _isreply = value; }
            get { return _isreply; }
        }

        /// <summary>
        /// 主题ID
        /// </summary>
        public int? ThemeID
        {
            set { _themeid = value; }
            get { return _themeid; }
        }
        /// <summary>
        /// 分逻辑帐套编号
        /// </summary>
        public int EpId
        {
            // Non-nullable, so an instance never assigned an account set reports 0 rather than
            // null; set it before any code filters boards by EpId.
            set { _EpId = value; }
            get { return _EpId; }
        }
        #endregion
    }
}
