using ZalvoLio.Frame.Data;
using Operation.Dal;

namespace Operation.BBS
{
    public class Board
    {
        private int _id;
        private string _name;
        private string _classid;
        private string _parentid;
        private bool _isboard;
        private int _child_number;
        private int _child_count;
        private int _sortnum;
        private string _note;
        private string _fontcolor;
        private string _imgurl;
        private bool _issystem;
        private bool _isnewarticle;
        private string _master;
        private bool _isexpand;
        private bool _isreply;
        private int _themeid;
        private string _typeid;
        private int _epId;

        public Board()
        {
        }

        public int ID
        {
            get { return _id; }
            set { _id = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string ClassID
        {
            get { return _classid; }
            set { _classid = value; }
        }

        public string ParentID
        {
            get { return _parentid; }
            set { _parentid = value; }
        }

        public bool IsBoard
        {
            get { return _isboard; }
            set { _isboard = value; }
        }

        public int Child_number
        {
            get { return _child_number; }
            set { _child_number = value; }
        }

        public int Child_count
        {
            get { return _child_count; }
            set { _child_count = value; }
        }

        public int SortNum
        {
            get { return _sortnum; }
            set { _sortnum = value; }
        }

        public string Note
        {
            get { return _note; }
            set { _note = value; }
        }

        public string FontColor
        {
            get { return _fontcolor; }
            set { _fontcolor = value; }
        }

        public string ImgUrl
        {
            get { return _imgurl; }
            set { _imgurl = value; }
        }

        public bool IsSystem
        {
            get { return _issystem; }
            set { _issystem = value; }
        }

        public bool IsNewArticle
        {
            get { return _isnewarticle; }
            set { _isnewarticle = value; }
        }

        public string Master
        {
            get { return _master; }
            set { _master = value; }
        }

        public bool IsExpand
        {
            get { return _isexpand; }
            set { _isexpand = value; }
        }

        public bool IsReply
        {
            get { return _isreply; }
            set { _isreply = value; }
        }

        public int ThemeID
        {
            get { return _themeid; }
            set { _themeid = value; }
        }

        public string TypeID
        {
            get { return _typeid; }
            set { _typeid = value; }
        }

        public int EpId
        {
            get { return _epId; }
            set { _epId = value; }
        }
    }
}
