namespace Operation.BBS
{
	/// <summary>
	/// 類BBS_RightInfo 包含論壇權限信息屬性和方法。
	/// </summary>
	public class BBS_RightInfo
	{
		#region 默認構造函數...
		/// <summary>
		/// 默認構造函數
		/// </summary>
		public BBS_RightInfo()//構造函數
		{

		}
		#endregion

		#region 私有變量定義...
		/// <summary>
		/// Every field starts at 0 or false. Flags that GetRightByBoard reads as null therefore
		/// stay false.
		/// </summary>
		private int _id;
		private int _roleid;
		private int _boardid;
		private bool _isreadonly;
		private bool _isreply;
		private bool _isadd;
		private bool _isdelete;
		private bool _isshowboard;
		private bool _isshowtitle;
		private bool _isshowauthor;
		private bool _isshowrelation;
		private bool _ismanager;
		/// <summary>
		/// This is the enterprise id, which GetRightByBoard fills from the epId column and the
		/// update procedures send with the rights.
		/// </summary>
		private int _epId;
		#endregion

		#region 屬性...
		/// <summary>
		/// 編號
		/// </summary>
		public int ID
		{
			get{ return _id; }
			set{ _id = value; }
		}

		/// <summary>
		/// 角色ID
		/// </summary>
		public int RoleID
		{
			get{ return _roleid; }
			set{ _roleid = value; }
		}

		/// <summary>
		/// 所屬版塊
		/// </summary>
		public int BoardID
		{
			get{ return _boardid; }
			set{ _boardid = value; }
		}

		/// <summary>
		/// 只讀權限:true:禁止;False:不禁止
		/// </summary>
		public bool IsReadOnly
		{
			get{ return _isreadonly; }
			set{ _isreadonly = value; }
		}

		/// <summary>
		/// 回復權限:true:禁止;False:不禁止
		/// </summary>
		public bool IsReply
		{
			get{ return _isreply; }
			set{ _isreply = value; }
		}

		/// <summary>
		/// 發帖權限:true:禁止;False:不禁止
		/// </summary>
		public bool IsAdd
		{
			get{ return _isadd; }
			set{ _isadd = value; }
		}

		/// <summary>
		/// 刪除權限:true:禁止;False:不禁止
		/// </summary>
		public bool IsDelete
		{
			get{ return _isdelete; }
			set{ _isdelete = value; }
		}

		/// <summary>
		/// 節點顯示控制:true:禁止;False:不禁止
		/// </summary>
		public bool IsShowBoard
		{
			get{ return _isshowboard; }
			set{ _isshowboard = value; }
		}

		/// <summary>
		/// 標題顯示控制:true:禁止;False:不禁止
		/// </summary>
		public bool IsShowTitle
		{
			get{ return _isshowtitle; }
			set{ _isshowtitle = value; }
		}

		/// <summary>
		/// 作者顯示控制:true:禁止;False:不禁止
		/// </summary>
		public bool IsShowAuthor
		{
			get{ return _isshowauthor; }
			set{ _isshowauthor = value; }
		}

		/// <summary>
		/// 聯系顯示控制:true:禁止;False:不禁止
		/// </summary>
		public bool IsShowRelation
		{
			get{ return _isshowrelation; }
			set{ _isshowrelation = value; }
		}

		/// <summary>
		/// 管理權限:true:禁止;False:不禁止
		/// </summary>
		public bool IsManager
		{
			get{ return _ismanager; }
			set{ _ismanager = value; }
		}
		/// <summary>
		/// 企業ID
		/// </summary>
		public int EpId
		{
			get{return _epId;}
			set{_epId=value;}
		}
		#endregion
	}
}
