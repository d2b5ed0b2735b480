/*
 * Implements the customer (client table) operations for the current enterprise: adding and
 * importing customers, editing, deleting and watching them, paged and export queries, the customer
 * type tree, and the customer rights stored in the [right] and rightClient tables. The data comes
 * in one of two ways. Methods that read m_datas need the NameValueCollection constructor, and
 * methods that read userId need the string constructor. Inserts and updates combine a fixed column
 * list with the enterprise's extra columns, which come from
 * CustomColManager.GetAvalableExt("client"). List queries add a role-based objectTypeId prefix
 * filter built from ObjectTypeManager rights. Most data methods catch exceptions and turn them
 * into a -1 result plus an error text in strErr.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Text;
using ZalvoLio.Frame.Data;
using System.Collections;
using System.Collections.Specialized;
using Operation.Dal;
using Operation.SysSetting;
using ZalvoLio.Frame.Config;

namespace Operation.Customer
{
	/// <summary>
	/// 客户管理业务逻辑类
	/// </summary>
	public class CustomerManager:DB
	{
		/// <summary>
		/// Request values keyed by field name. Set only by the NameValueCollection constructor, so
		/// it stays null after the string constructor and every m_datas read then throws.
		/// </summary>
		private NameValueCollection m_datas;
		/// <summary>
		/// Set only by the string constructor. Under the NameValueCollection constructor it stays
		/// null, and that null is what reaches ObjectTypeManager in GetToExcelByCustomer,
		/// GetListByCondition and CheckRightByRlId.
		/// </summary>
		private string userId;
		/// <summary>
		/// Leaves m_datas null, so Add and ImportAdd take their userId branches and skip the
		/// extra-column handling.
		/// </summary>
		public CustomerManager(string UserID):base(UserID)
		{
			userId=UserID;
		}
		/// <summary>
		/// 构造方法(UserID=tom&EpID=1)
		/// </summary>
		/// <param name="datas"></param>
		public CustomerManager(NameValueCollection datas):base(datas["UserID"])
		{
			// The base class receives datas["UserID"]; userId is not set here.
			m_datas=datas;
		}

		/// <summary>
		/// 添加新客户
		/// </summary>
		public int AddCustomer(out string strErr)
		{
			// Stays -1 unless Add assigns the new identity through its ref parameter.
			int clId=-1;
			// All of these reads run before the try block. A missing key makes Trim or Convert
			// throw straight to the caller instead of producing the -1/strErr result.
			// fundationDate is not trimmed, and customerClassId is read but not passed on.
			int epId=Convert.ToInt32(m_datas["epId"]);
			string name=m_datas["name"].Trim();
			string address=m_datas["address"].Trim();
			string postcode=m_datas["postcode"].Trim();
			string homepage=m_datas["homepage"].Trim();
			string tel=m_datas["tel"].Trim();
			string fax = m_datas["fax"].Trim();
			string email=m_datas["email"].Trim();
			string industry=m_datas["industry"].Trim();
			string district=m_datas["district"].Trim();
			string personTotal=m_datas["personTotal"].Trim();
			string fundationDate=m_datas["fundationDate"];
			string salesAmount=m_datas["salesAmount"].Trim();
			string bank=m_datas["bank"].Trim();
			string account=m_datas["account"].Trim();
			string tax=m_datas["tax"].Trim();
			string description=m_datas["description"].Trim();
			string note=m_datas["note"].Trim();
			int loginId=Convert.ToInt32(m_datas["loginId"]);
			string customerClassId =m_datas["customerClassId"];
			int otId=Convert.ToInt32(m_datas["otId"]);
			string objTypeId="";
			try
			{
				// loginId is passed as Add's emId, so the logged-in user becomes the customer's
				// EMID. The trial limit, type lookup and insert errors all arrive here as
				// exceptions.
				this.Add(ref clId,epId,name,address,postcode,
					homepage,tel,fax,email,industry,district,personTotal,
					fundationDate,salesAmount,bank,account,tax,description,note,loginId,otId,ref objTypeId);
			}
			catch(Exception ex)
			{
				strErr="发生错误！"+ex.Message;
				return -1;
			}
			strErr="操作成功";
			return clId;
		}

		/// <summary>
		/// 导入新客户
		/// </summary>
		public bool ImportAdd(ref int clId,int epId,string clName,string address,string postcode,
			string homepage,string tel,string fax,string email,string industry,string district,string personTotal,
			string fundationDate,string salesAmount,string bank,string account,string tax,string description,
			string note,int emId,int otId,ref string objTypeId)
		{
			#region 防止试用版添加50个以上数据
			// In trial mode the limit check counts existing client rows for this enterprise. With
			// 49 rows the insert goes ahead; with 50 it throws. Outside trial mode there is no
			// limit and limitNum stays 0.
			int limitNum=0;
			bool bresult=false;
			if(CurConfigInfo.Instance.isTrialVer)
			{
				limitNum=50;
				int currentnum=Convert.ToInt32(DBConnection.ExecuteScalar(CommandType.Text,"select count(*) from client where epId="+epId));
				if(currentnum<limitNum)bresult=true;
				else bresult=false;
			}
			else
			{
				bresult=true;
			}
			if(!bresult) throw new Exception("试用版只能添加"+limitNum+"个客户");
			#endregion
			// objTypeId is resolved from otId with whichever user identity this instance was built
			// with, and is returned to the caller through the ref parameter.
			if(m_datas!=null)
			{
				ObjectTypeManager otm = new ObjectTypeManager(m_datas["UserID"]);
				objTypeId = otm.GetOtTypeIdById(otId);
			}
			else
			{
				ObjectTypeManager otm = new ObjectTypeManager(userId);
				objTypeId = otm.GetOtTypeIdById(otId);
			}

			// A duplicate name within the same enterprise makes the method return false without
			// inserting anything and without setting clId. The comparison is an exact match on the
			// escaped name.
			StringBuilder selectSql = new StringBuilder();
			selectSql.Append("select count(*) from client where epId="+epId+" and clName='"+EscapeSql(clName)+"'");
			int count = Convert.ToInt32(DBConnection.ExecuteScalar(CommandType.Text,selectSql.ToString())) ;
			if(count > 0) return false ;
			else
			{
				StringBuilder sqlStr=new StringBuilder();
				sqlStr.Append("insert into Client(");
				// The fixed columns here must stay in the same order as the fixed @parameters in
				// the values list below.
				sqlStr.Append("EpID,CLName,PostCode,Address,Homepage,Tel,Fax,Email,Field1,Field2,Field3,Field4,Field5,Field6,Field7,Field8,Field9,Field10,Field11,EMID,objectTypeId");//插入
				DataSet ds_avlExt=null;
				// Extra columns are added only when m_datas exists. When called through the string
				// constructor, ds_avlExt stays null and the second block is skipped because of the
				// same m_datas check.
				if(m_datas!=null)
				{
					//额外字段列表
					CustomColManager exCols=new CustomColManager(m_datas["UserID"]);
					ds_avlExt=exCols.GetAvalableExt("client");
					if(ds_avlExt.Tables[0].Rows.Count>0)
					{
						foreach(DataRow dr in ds_avlExt.Tables[0].Rows)
						{
							// Both loops walk the same DataSet rows in the same order, so the Nth
							// extra column name lines up with the Nth extra value.
							sqlStr.Append(","+dr["coTableField"].ToString());
						}
					}
				}
				sqlStr.Append(")");
				sqlStr.Append(" values (");
				sqlStr.Append("@EpID,@CLName,@PostCode,@Address,@Homepage,@Tel,@Fax,@Email,@Field1,@Field2,@Field3,@Field4,@Field5,@Field6,@Field7,@Field8,@Field9,@Field10,@Field11,@EMID,@objectTypeId");
				if(m_datas!=null)
				{
					if(ds_avlExt.Tables[0].Rows.Count>0)
					{
						foreach(DataRow dr in ds_avlExt.Tables[0].Rows)
						{
							// Extra values are inlined as quoted literals taken from m_datas under
							// the column's own name, rather than bound as parameters.
							sqlStr.Append(",'"+EscapeSql(m_datas[dr["coTableField"].ToString()])+"'");
						}
					}
				}
				sqlStr.Append(")");
				// The appended SCOPE_IDENTITY query returns the identity produced by this insert
				// in the same batch. ExecuteScalar therefore yields the new clId, which
				// Convert.ToInt32 turns into an int.
				sqlStr.Append(";select SCOPE_IDENTITY()");


				DbCommand dbCommand=base.DBConnection.GetSqlStringCommand(sqlStr.ToString());
				base.DBConnection.AddInParameter(dbCommand,"EpID",DbType.Int32,epId);
				base.DBConnection.AddInParameter(dbCommand,"CLName",DbType.AnsiString,clName);
				base.DBConnection.AddInParameter(dbCommand,"PostCode",DbType.AnsiString,postcode);
				base.DBConnection.AddInParameter(dbCommand,"Address",DbType.AnsiString,address);
				base.DBConnection.AddInParameter(dbCommand,"Homepage",DbType.AnsiString,homepage);
				base.DBConnection.AddInParameter(dbCommand,"Tel",DbType.AnsiString,tel);
				base.DBConnection.AddInParameter(dbCommand,"Fax",DbType.AnsiString,fax);
				base.DBConnection.AddInParameter(dbCommand,"Email",DbType.AnsiString,email);
				// Field1 is always written as an empty string on insert, and UpdateCustomer never
				// changes it.
				base.DBConnection.AddInParameter(dbCommand,"Field1",DbType.AnsiString,"");//分类ID
				base.DBConnection.AddInParameter(dbCommand,"Field2",DbType.AnsiString,industry);
				base.DBConnection.AddInParameter(dbCommand,"Field3",DbType.AnsiString,district);
				base.DBConnection.AddInParameter(dbCommand,"Field4",DbType.AnsiString,personTotal);
				base.DBConnection.AddInParameter(dbCommand,"Field5",DbType.AnsiString,fundationDate);
				base.DBConnection.AddInParameter(dbCommand,"Field6",DbType.AnsiString,salesAmount);
				base.DBConnection.AddInParameter(dbCommand,"Field7",DbType.AnsiString,bank);
				base.DBConnection.AddInParameter(dbCommand,"Field8",DbType.AnsiString,account);
				base.DBConnection.AddInParameter(dbCommand,"Field9",DbType.AnsiString,tax);
				base.DBConnection.AddInParameter(dbCommand,"Field10",DbType.AnsiString,description);
				base.DBConnection.AddInParameter(dbCommand,"Field11",DbType.AnsiString,note);
				base.DBConnection.AddInParameter(dbCommand,"EMID",DbType.Int32,emId);
				base.DBConnection.AddInParameter(dbCommand,"objectTypeId",DbType.AnsiString,objTypeId);
				// Returns true only after the insert; all failures reach the caller as exceptions.
				clId=Convert.ToInt32(DBConnection.ExecuteScalar(dbCommand));
				return true ;
			}
		}

		/// <summary>
		/// 添加客户
		/// </summary>
		public void Add(ref int clId,int epId,string clName,string address,string postcode,
			string homepage,string tel,string fax,string email,string industry,string district,string personTotal,
			string fundationDate,string salesAmount,string bank,string account,string tax,string description,
			string note,int emId,int otId,ref string objTypeId)
		{
			#region 防止试用版添加50个以上数据
			// Same trial-version gate as ImportAdd: 50 existing clients in the enterprise make the
			// insert throw.
			int limitNum=0;
			bool bresult=false;
			if(CurConfigInfo.Instance.isTrialVer)
			{
				limitNum=50;
				int currentnum=Convert.ToInt32(DBConnection.ExecuteScalar(CommandType.Text,"select count(*) from client where epId="+epId));
				if(currentnum<limitNum)bresult=true;
				else bresult=false;
			}
			else
			{
				bresult=true;
			}
			if(!bresult) throw new Exception("试用版只能添加"+limitNum+"个客户");
			#endregion
			// The type lookup runs before the SQL is built, so a failure here aborts the method
			// before anything is inserted.
			if(m_datas!=null)
			{
				ObjectTypeManager otm = new ObjectTypeManager(m_datas["UserID"]);
				objTypeId = otm.GetOtTypeIdById(otId);
			}
			else
			{
				ObjectTypeManager otm = new ObjectTypeManager(userId);
				objTypeId = otm.GetOtTypeIdById(otId);
			}

			// Unlike ImportAdd there is no duplicate-name check, so the same name can be inserted
			// more than once.
			StringBuilder sqlStr=new StringBuilder();
			sqlStr.Append("insert into Client(");
			sqlStr.Append("EpID,CLName,PostCode,Address,Homepage,Tel,Fax,Email,Field1,Field2,Field3,Field4,Field5,Field6,Field7,Field8,Field9,Field10,Field11,EMID,objectTypeId");//插入
			DataSet ds_avlExt=null;
			if(m_datas!=null)
			{
				//额外字段列表
				CustomColManager exCols=new CustomColManager(m_datas["UserID"]);
				ds_avlExt=exCols.GetAvalableExt("client");
				if(ds_avlExt.Tables[0].Rows.Count>0)
				{
					foreach(DataRow dr in ds_avlExt.Tables[0].Rows)
					{
						sqlStr.Append(","+dr["coTableField"].ToString());
					}
				}
			}
			// The column list is closed only after the extra columns so that both lists close
			// together. Adding a fixed column means adding it here, in the values list and as a
			// parameter.
			sqlStr.Append(")");
			sqlStr.Append(" values (");
			sqlStr.Append("@EpID,@CLName,@PostCode,@Address,@Homepage,@Tel,@Fax,@Email,@Field1,@Field2,@Field3,@Field4,@Field5,@Field6,@Field7,@Field8,@Field9,@Field10,@Field11,@EMID,@objectTypeId");
			if(m_datas!=null)
			{
				if(ds_avlExt.Tables[0].Rows.Count>0)
				{
					foreach(DataRow dr in ds_avlExt.Tables[0].Rows)
					{
						sqlStr.Append(",'"+EscapeSql(m_datas[dr["coTableField"].ToString()])+"'");
					}
				}
			}
			sqlStr.Append(")");
			sqlStr.Append(";select SCOPE_IDENTITY()");


			// Parameter names must match the @ placeholders above; the values themselves are
			// passed as AnsiString.
			DbCommand dbCommand=base.DBConnection.GetSqlStringCommand(sqlStr.ToString());
			base.DBConnection.AddInParameter(dbCommand,"EpID",DbType.Int32,epId);
			base.DBConnection.AddInParameter(dbCommand,"CLName",DbType.AnsiString,clName);
			base.DBConnection.AddInParameter(dbCommand,"PostCode",DbType.AnsiString,postcode);
			base.DBConnection.AddInParameter(dbCommand,"Address",DbType.AnsiString,address);
			base.DBConnection.AddInParameter(dbCommand,"Homepage",DbType.AnsiString,homepage);
			base.DBConnection.AddInParameter(dbCommand,"Tel",DbType.AnsiString,tel);
			base.DBConnection.AddInParameter(dbCommand,"Fax",DbType.AnsiString,fax);
			base.DBConnection.AddInParameter(dbCommand,"Email",DbType.AnsiString,email);
			base.DBConnection.AddInParameter(dbCommand,"Field1",DbType.AnsiString,"");//分类ID
			base.DBConnection.AddInParameter(dbCommand,"Field2",DbType.AnsiString,industry);
			base.DBConnection.AddInParameter(dbCommand,"Field3",DbType.AnsiString,district);
			base.DBConnection.AddInParameter(dbCommand,"Field4",DbType.AnsiString,personTotal);
			base.DBConnection.AddInParameter(dbCommand,"Field5",DbType.AnsiString,fundationDate);
			base.DBConnection.AddInParameter(dbCommand,"Field6",DbType.AnsiString,salesAmount);
			base.DBConnection.AddInParameter(dbCommand,"Field7",DbType.AnsiString,bank);
			base.DBConnection.AddInParameter(dbCommand,"Field8",DbType.AnsiString,account);
			base.DBConnection.AddInParameter(dbCommand,"Field9",DbType.AnsiString,tax);
			base.DBConnection.AddInParameter(dbCommand,"Field10",DbType.AnsiString,description);
			base.DBConnection.AddInParameter(dbCommand,"Field11",DbType.AnsiString,note);
			base.DBConnection.AddInParameter(dbCommand,"EMID",DbType.Int32,emId);
			base.DBConnection.AddInParameter(dbCommand,"objectTypeId",DbType.AnsiString,objTypeId);
			// clId receives the new identity. The method has no return value and signals failure
			// only by throwing.
			clId=Convert.ToInt32(DBConnection.ExecuteScalar(dbCommand));

		}

		/// <summary>
		/// 获取用户所属企业客户总数
		/// </summary>
		public int GetTotalCustomerByEp()
		{
			// Counts every client row for the inherited EpId, with no role or owner filter.
			return Convert.ToInt32(DBConnection.ExecuteScalar(CommandType.Text,"select count(*) from client where epId="+EpId));
		}

		/// <summary>
		/// 当节点有子节点时获取新的子节点ID和当前的子节点数
		/// </summary>
		/// <param name="epId"></param>
		/// <param name="emId"></param>
		/// <param name="child_number"></param>
		/// <param name="child_count"></param>
		/// <param name="clTypeId"></param>
		public void GetNewCurrentClassId(int epId,int emId,string parentTypeId,out int child_number,out int child_count,out string clTypeId)
		{
			// These defaults are what the caller gets when the stored procedure returns no rows.
			child_count=0;
			child_number=0;
			clTypeId="";
			// The argument order passed to spCRM_GetNewCurrentClassId is positional and must match
			// the procedure's parameters.
			IDataReader reader=DBConnection.ExecuteReader("spCRM_GetNewCurrentClassId",epId,emId,"client",parentTypeId);
			try
			{
				// When several rows come back, the values from the last row win.
				while (reader.Read())
				{
					// The direct casts throw InvalidCastException if a column comes back as
					// DBNull.
					child_count = (int)reader["child_count"];
					child_number=(int)reader["child_number"];
					clTypeId=(string)reader["classId"];
				}
			}
			finally
			{
				if (reader != null)
					reader.Dispose();
			}

		}
		/// <summary>
		/// 得到一个新的顶级节点
		/// </summary>
		/// <param name="epId"></param>
		/// <param name="emId"></param>
		/// <returns></returns>
		public string GetNewRootClassId(int epId,int emId)
		{
			// Takes the largest numeric root clTypeId of exactly MinClassIdLength characters and
			// adds 1, giving 1 when none exist. The query filters on the inherited EpId, not on
			// the epId argument, and emId is not used.
			string sqlQuery="select isnull(max(cast(clTypeId as int)),0)+1 as classId from client where (parentTypeId is null or parentTypeId='') and len(clTypeId)="+MinClassIdLength+" and epId="+EpId;
			int newchildNumber=(int)DBConnection.ExecuteScalar(CommandType.Text,sqlQuery);
			string newchild_id="";
			// newchild_id is still empty at this point, so the condition holds whenever
			// MinClassIdLength is not zero. When it is zero the method returns an empty string.
			if(MinClassIdLength-newchild_id.Length!=0)
			{
				// Example: with MinClassIdLength 4 and a current maximum of 12, the result is 13,
				// padded to "0013". PadLeft never truncates, so 10000 stays "10000".
				newchild_id=newchildNumber.ToString().PadLeft(MinClassIdLength,'0');
			}
			return newchild_id;
		}

		/// <summary>
		/// 修改客户信息
		/// </summary>
		public int UpdateCustomer(out string strErr)
		{
			// These reads run outside the try block, so a missing key such as "type" throws to the
			// caller. The update requires a "type" entry even though customerClassId is not
			// written.
			int epId=Convert.ToInt32(m_datas["epId"]);
			string objTypeId = "";
			string name=m_datas["name"].Trim();
			string address=m_datas["address"].Trim();
			string postcode=m_datas["postcode"].Trim();
			string homepage=m_datas["homepage"].Trim();
			string tel=m_datas["tel"].Trim();
			string fax = m_datas["fax"].Trim();
			string email=m_datas["email"].Trim();
			string industry=m_datas["industry"].Trim();
			string district=m_datas["district"].Trim();
			string personTotal=m_datas["personTotal"].Trim();
			string fundationDate=m_datas["fundationDate"];
			string salesAmount=m_datas["salesAmount"].Trim();
			string bank=m_datas["bank"].Trim();
			string account=m_datas["account"].Trim();
			string tax=m_datas["tax"].Trim();
			string description=m_datas["description"].Trim();
			string note=m_datas["note"].Trim();
			string customerClassId=m_datas["type"].Trim();//增加
			int loginId=Convert.ToInt32( m_datas["loginId"] );
			int otId=Convert.ToInt32(m_datas["otId"]);
			int clId=Convert.ToInt32(m_datas["clId"]);

			try
			{
				// The type lookup is inside the try, so its failure yields -1 and a message in
				// strErr.
				ObjectTypeManager otm = new ObjectTypeManager(m_datas["UserID"]);
				objTypeId = otm.GetOtTypeIdById(otId);

				StringBuilder sb=new StringBuilder();
				sb.Append("update Client set ");//修改
				sb.Append("CLName=@CLName,");
				sb.Append("PostCode=@PostCode,");
				sb.Append("Address=@Address,");
				sb.Append("Homepage=@Homepage,");
				sb.Append("Tel=@Tel,");
				sb.Append("Fax=@Fax,");
				sb.Append("Email=@Email,");
				sb.Append("Field2=@Field2,");
				sb.Append("Field3=@Field3,");
				sb.Append("Field4=@Field4,");
				sb.Append("Field5=@Field5,");
				sb.Append("Field6=@Field6,");
				sb.Append("Field7=@Field7,");
				sb.Append("Field8=@Field8,");
				sb.Append("Field9=@Field9,");
				sb.Append("Field10=@Field10,");
				sb.Append("Field11=@Field11,");
				//添加额外字段数据
				sb = GetExtFieldData(sb);
				// GetExtFieldData has just appended "col='value'," pairs. Each ends in a comma
				// that the EMID assignment here follows, and that is why EMID and objectTypeId
				// must stay last.
				sb.Append("EMID=@EMID,");
				sb.Append("objectTypeId=@objectTypeId");
				// The row must match both CLID and EpID. If no row matches, the update changes
				// nothing and the method still reports success (0).
				sb.Append(" where CLID=@CLID and EpID=@EpID");
				DbCommand dbCommand=base.DBConnection.GetSqlStringCommand(sb.ToString());
				base.DBConnection.AddInParameter(dbCommand,"CLID",DbType.Int32,clId);
				base.DBConnection.AddInParameter(dbCommand,"EpID",DbType.Int32,epId);
				base.DBConnection.AddInParameter(dbCommand,"CLName",DbType.AnsiString,name);
				base.DBConnection.AddInParameter(dbCommand,"PostCode",DbType.AnsiString,postcode);
				base.DBConnection.AddInParameter(dbCommand,"Address",DbType.AnsiString,address);
				base.DBConnection.AddInParameter(dbCommand,"Homepage",DbType.AnsiString,homepage);
				base.DBConnection.AddInParameter(dbCommand,"Tel",DbType.AnsiString,tel);
				base.DBConnection.AddInParameter(dbCommand,"Fax",DbType.AnsiString,fax);
				base.DBConnection.AddInParameter(dbCommand,"Email",DbType.AnsiString,email);
				base.DBConnection.AddInParameter(dbCommand,"Field2",DbType.AnsiString,industry);
				base.DBConnection.AddInParameter(dbCommand,"Field3",DbType.AnsiString,district);
				base.DBConnection.AddInParameter(dbCommand,"Field4",DbType.AnsiString,personTotal);
				base.DBConnection.AddInParameter(dbCommand,"Field5",DbType.AnsiString,fundationDate);
				base.DBConnection.AddInParameter(dbCommand,"Field6",DbType.AnsiString,salesAmount);
				base.DBConnection.AddInParameter(dbCommand,"Field7",DbType.AnsiString,bank);
				base.DBConnection.AddInParameter(dbCommand,"Field8",DbType.AnsiString,account);
				base.DBConnection.AddInParameter(dbCommand,"Field9",DbType.AnsiString,tax);
				base.DBConnection.AddInParameter(dbCommand,"Field10",DbType.AnsiString,description);
				base.DBConnection.AddInParameter(dbCommand,"Field11",DbType.AnsiString,note);
				base.DBConnection.AddInParameter(dbCommand,"EMID",DbType.Int32,loginId);
				base.DBConnection.AddInParameter(dbCommand,"objectTypeId",DbType.AnsiString,objTypeId);
				base.DBConnection.ExecuteNonQuery(dbCommand);
			}
			catch(Exception ex)
			{
				strErr="发生错误！"+ex.Message;
				return -1;
			}
			// 0 means the update statement ran without an exception, not that a row was changed.
			strErr="操作成功";
			return 0;
		}

		/// <summary>
		/// 添加、修改时添加额外字段名和值用于构造SQL语句
		/// </summary>
		/// <param name="sb">构造的SQL语句</param>
		/// <returns>添加额外字段名和值的SQL语句</returns>
		public StringBuilder GetExtFieldData(StringBuilder sb)
		{
			//额外字段添加
			CustomColManager exCols=new CustomColManager(m_datas["UserID"]);
			// Reads m_datas["UserID"], so this method needs the NameValueCollection constructor.
			DataSet ds=exCols.GetAvalableExt("client");
			if(ds.Tables[0].Rows.Count>0)
			{
				foreach(DataRow dr in ds.Tables[0].Rows)
				{
					// Example: an extra column Field12 with request value "abc" appends
					// Field12='abc', including the trailing comma the caller depends on.
					sb.Append(dr["coTableField"].ToString()+"='"+EscapeSql(m_datas[dr["coTableField"].ToString()])+"',");
				}
			}
			// The same builder that was passed in is modified in place and returned.
			return sb;
		}


		/// <summary>
		/// 删除客户
		/// </summary>
		public int DeleteCustomer(out string strErr)
		{
			// clId is bound below as AnsiString although it is an int.
			int clId=Convert.ToInt32(m_datas["clId"]);
			try
			{
				DbCommand dbCommand = DBConnection.GetStoredProcCommand("spCRM_DeleteCustomer");
				DBConnection.AddInParameter(dbCommand, "epId", DbType.Int32, EpId);
				DBConnection.AddInParameter(dbCommand, "clId", DbType.AnsiString, clId);
				DBConnection.AddOutParameter(dbCommand, "ErrCode", DbType.Int32, 0);
				DBConnection.AddOutParameter(dbCommand, "chvErrMsg", DbType.AnsiString, 100);
				DBConnection.ExecuteNonQuery(dbCommand);
				// An ErrCode of -1 is turned into an exception carrying the procedure's chvErrMsg,
				// so strErr ends up as the error prefix plus that message. Any other code counts
				// as success.
				int flag = (int)DBConnection.GetParameterValue(dbCommand, "ErrCode");
				strErr=(string)DBConnection.GetParameterValue(dbCommand, "chvErrMsg");
				if(flag==-1) throw(new Exception(strErr));

			}
			catch(Exception ex)
			{
				strErr="发生错误！"+ex.Message;
				return -1;
			}
			// Overwrites any message the procedure returned on the success path.
			strErr="操作成功";
			return 0;
		}

		/// <summary>
		/// 关注与取消关注客户
		/// </summary>
		public int WatchCustomer(out string strErr)
		{
			// Watching acts for the inherited LoginId on the client given by m_datas["clId"].
			int clId=Convert.ToInt32(m_datas["clId"]);
			int flag=0;
			try
			{
				DbCommand dbCommand=DBConnection.GetStoredProcCommand("spCRM_CustomerSetWatch");
				DBConnection.AddInParameter(dbCommand, "epId", DbType.Int32, EpId);
				DBConnection.AddInParameter(dbCommand, "emId", DbType.AnsiString, LoginId);
				DBConnection.AddInParameter(dbCommand, "clId", DbType.AnsiString,clId);
				DBConnection.AddOutParameter(dbCommand, "ErrCode", DbType.Int32, 0);
				DBConnection.ExecuteNonQuery(dbCommand);
				// On success the procedure's ErrCode is returned as is, so a caller can tell the
				// watch outcomes apart. -1 is also used for exceptions.
				flag=(int)DBConnection.GetParameterValue(dbCommand, "ErrCode");
			}
			catch(Exception ex)
			{
				strErr="发生错误！"+ex.Message;
				return -1;
			}
			strErr="操作成功";
			// strErr holds the success text whenever the call itself did not throw, whatever
			// ErrCode was.
			return flag;
		}
		/// <summary>
		/// 保存角色对应的客户权限
		/// </summary>
		public int SaveCustomerRight(out string strErr)
		{
			// clIds passes through TrimStr with ',' before it is sent. It is read outside the try
			// block, so a missing key throws to the caller.
			string clIds=TrimStr(m_datas["clIds"].ToString(),',');
			int rlId=Convert.ToInt32(m_datas["rlId"]);
			int accessLevel=Convert.ToInt32(m_datas["accessLevel"]);
			try
			{
				DbCommand dbCommand=DBConnection.GetStoredProcCommand("spCRM_SaveCustomerRight");
				DBConnection.AddInParameter(dbCommand, "epId", DbType.Int32, EpId);
				DBConnection.AddInParameter(dbCommand, "clIds", DbType.AnsiString,clIds);
				DBConnection.AddInParameter(dbCommand,"rlId",DbType.Int32,rlId);
				DBConnection.AddInParameter(dbCommand,"accessLevel",DbType.Int32,accessLevel);
				DBConnection.ExecuteNonQuery(dbCommand);
			}
			catch(Exception ex)
			{
				strErr="发生错误！"+ex.Message;
				return -1;
			}
			strErr="操作成功";
			return 0;
		}

		/// <summary>
		/// 批量删除客户
		/// </summary>
		public int BatchDeleteCustomer(out string strErr)
		{
			// Unlike SaveCustomerRight, the id list is passed on exactly as received. The ErrCode
			// -1 handling matches DeleteCustomer.
			string clIds=m_datas["clIds"].ToString();
			try
			{
				DbCommand dbCommand = DBConnection.GetStoredProcCommand("spCRM_BatchDeleteCustomer");
				DBConnection.AddInParameter(dbCommand, "epId", DbType.Int32, EpId);
				DBConnection.AddInParameter(dbCommand, "clIds", DbType.AnsiString, clIds);
				DBConnection.AddOutParameter(dbCommand, "ErrCode", DbType.Int32, 0);
				DBConnection.AddOutParameter(dbCommand, "chvErrMsg", DbType.AnsiString, 100);
				DBConnection.ExecuteNonQuery(dbCommand);
				int flag = (int)DBConnection.GetParameterValue(dbCommand, "ErrCode");
				strErr=(string)DBConnection.GetParameterValue(dbCommand, "chvErrMsg");
				if(flag==-1) throw(new Exception(strErr));

			}
			catch(Exception ex)
			{
				strErr="发生错误！"+ex.Message;
				return -1;
			}
			strErr="操作成功";
			return 0;
		}

		/// <summary>
		/// 测试存储过程传数组
		/// </summary>
		/// <returns></returns>
		public DataSet Test(out int total)
		{
			// The output parameter has to be added before execution and can only be read after
			// ExecuteDataSet has finished.
			DbCommand dbCommand=base.DBConnection.GetStoredProcCommand("spTest");
			base.DBConnection.AddOutParameter(dbCommand, "total", DbType.Int32, 0);
			DataSet ds=base.DBConnection.ExecuteDataSet(dbCommand);
			total=Convert.ToInt32(base.DBConnection.GetParameterValue(dbCommand, "total"));
			return ds;
		}		

		/// <summary>
		/// 查询客户信息导出到Excel
		/// </summary>
		/// <returns></returns>
		public DataSet GetToExcelByCustomer(int epId,int emId,int pageSize,int pageIndex,string strFrom,string strWhere,string strOrder)
		{
			// Builds the role filter the same way the static GetCustomerOpAccess does, but without
			// the opAccess owner restriction.
			StringBuilder jsql=new StringBuilder();

			//得到根据角色objectType权限
			ObjectTypeManager otManager=new ObjectTypeManager(userId);
			DataSet objTypeds = otManager.GetObjRightsByRole(epId,emId);
			// Each right row adds a prefix match, so a right on a type also covers every
			// objectTypeId that starts with it. Example: classIds 01 and 0203 give "(
			// c.objectTypeId like '01%' or  c.objectTypeId like '0203%') ".
			if(objTypeds.Tables[0].Rows.Count>0)
			{
				jsql.Append("(");
				for(int i=0;i<objTypeds.Tables[0].Rows.Count;i++)
				{
					jsql.Append(" c.objectTypeId like '"+objTypeds.Tables[0].Rows[i]["classId"].ToString()+"%'");
					if(i!=objTypeds.Tables[0].Rows.Count-1)
						jsql.Append(" or ");
				}
				jsql.Append(") ");
			}
			else
			{
				// With no rights the filter becomes an equality test against '-1'.
				jsql.Append("(c.objectTypeId='-1')");
			}

			// Neither branch above can produce exactly "()", so the "and " prefix is always
			// inserted here.
			if(jsql.ToString() == "()")
				jsql.Remove(0,jsql.Length);
			else
				jsql.Insert(0,"and ");

			string strField=" a.clname as 名称,a.Homepage as 主页,a.Address as 地址,a.PostCode as 邮编,a.Tel as 电话,a.Fax as 传真,a.Email as 公司邮箱,"
				+"c.otName as 类型,a.Field2 as 行业,a.Field3 as 地区,a.Field6 as 年营业额,a.Field4 as 公司人数,a.Field5 as 成立时间,a.Field11 as 备注 " ;
			// An empty strFrom falls back to client joined with objectType and employee for the
			// given epId, aliased a, c and d. Any caller-supplied strFrom must use the same
			// aliases for the field list and filters.
			if(strFrom=="")			
			{
				strFrom=" client a join objectType c on c.objectTypeId =a.objectTypeId and a.epId=c.epId and a.epId="+epId+" join employee d on a.emId=d.emId ";
			}
			if(strWhere=="")
			{
				// The default WHERE clause already ends with an order by, so the ordering step
				// below leaves it alone.
				strWhere="where c.otType like '%,1,%' "+jsql.ToString()+" order by a.clId desc";
			}
			else
			{
				// Caller conditions are joined with "and" after the type and rights filter, so
				// they must not begin with "where".
				strWhere="where c.otType like '%,1,%' "+jsql.ToString()+" and "+strWhere;
			}			
			//排序
			if(strOrder=="" && strWhere.IndexOf("order by")<0)
			{
				// The order by is checked with a plain substring search, so any caller condition
				// that contains "order by" keeps its own ordering and strOrder is ignored.
				strWhere += " order by a.clId desc";
			}
			else if(strWhere.IndexOf("order by")<0)
			{
				strWhere=strWhere+" order by "+strOrder;
			}
			// Only the first pageSize rows are returned; pageIndex is not used, so this always
			// produces the first page.
			string sql="select top "+pageSize+strField+" from "+strFrom+strWhere;
			return base.DBConnection.ExecuteDataSet(CommandType.Text,sql);
		}
        /// <summary>
		/// 获取客户信息列表(分页查询-and条件)
		/// </summary>
		/// <returns></returns>
		public DataSet GetListByCondition(int opAccess,string action,int epId,int emId,int rlId,int pageSize, int pageIndex,string strFrom,string strWhere,string strOrder, out int total)
		{
			// The rights query runs before the pageIndex check, so even a pageIndex of 0 costs one
			// ObjectTypeManager lookup.
			StringBuilder jsql = GetCustomerOpAccess(epId,emId,opAccess,userId);
			// pageIndex 0 short-circuits: total is set to 0 and the method returns null instead of
			// a DataSet.
			if(pageIndex==0)
			{
				total=0;
				return null;
			}

			string strField="k.clId";
			string returnColumns="*";						

			if(strFrom=="")			
			{
				// The default source opens a parenthesised subquery that is closed further down as
				// derived table k, so the paging procedure can work on k.clId.
				strFrom="(select a.*,c.otName,c.otId,d.emName from client a join objectType c on c.objectTypeId =a.objectTypeId and " +
					"a.epId=c.epId and a.epId="+epId+" join employee d on a.emId=d.emId ";
			}

			if(strWhere=="")
			{
				strWhere="where c.otType like '%,1,%' "+jsql.ToString();
			}
			else
			{
				strWhere="where c.otType like '%,1,%' "+jsql.ToString()+" and "+strWhere;
			}

			string strJoin="";
			// The action selects an extra join. Any other value, including null, adds none.
			switch(action)
			{
				case "myWatch":
					strJoin=" join ObjectsRelation e on e.epId="+epId+" and objectAtype='watcherId' and objectAId="+LoginId+" and objectBtype='client' and a.clId=e.objectBId ";
					break;
				case "today":
					// Replace rewrites every "select" in strFrom. With the default strFrom there
					// is exactly one, which keeps clients from repeating when several schedules
					// match.
					strFrom=strFrom.Replace("select","select distinct ");
					strJoin=@" join ObjectsRelation e on e.epId="+epId+" and objectAtype='schedule' and objectBtype='client' and a.clId=e.objectBId"
						+@" join schedule f on f.epId="+epId+@" and e.objectAId=f.scId and datediff(day,f.createDate,getdate())=0 ";
					break;
				case "week":
					strFrom=strFrom.Replace("select","select distinct ");
					// The week runs from dateadd(day, 2 - weekday) to dateadd(day, 9 - weekday),
					// counted from today's date with the time removed by style 112. Under SQL
					// Server's default DATEFIRST of 7 a Wednesday (weekday 4) gives Monday 00:00
					// up to, but not including, the next Monday. A Sunday (weekday 1) gives the
					// following Monday.
					strJoin =@" join ObjectsRelation e on e.epId="+epId+" and objectAtype='schedule' and objectBtype='client' and a.clId=e.objectBId"
						+@" join schedule f on f.epId="+epId+@" and e.objectAId=f.scId and f.createDate>=dateadd(day,2-datepart(weekday,getdate()),convert(varchar,getdate(),112))";
					strJoin+=@" and f.createDate<dateadd(day,9-datepart(weekday,getdate()),convert(varchar,getdate(),112)) ";
					break;
				case "3dayBirthday":
					// Shifts each linkman birthday into today's year and also into the year of
					// today+3, so birthdays just after a year end are still found. Either shifted
					// date must fall between now and now plus three days.
					strJoin=@"join linkman e on e.epId="+epId+" and a.clId=e.clId and (	dateadd(year,datediff(year,e.birthday,getdate()),e.birthday) between getdate() and getdate()+3";
					strJoin+=@" or dateadd(year,datediff(year,e.birthday,getdate()+3),e.birthday) between getdate() and getdate()+3) ";
					break;
				default:
					break;
			}
			strFrom+=strJoin;

			// Closes the subquery with the chosen join and filters, ready to be wrapped as derived
			// table k.
			strFrom=strFrom+strWhere+") as k ";

			// The outer filter leaves out every client listed in rightClient for this role with
			// accessLevel 0, whatever the inner query matched.
			strWhere="where k.clId not in (select clId from rightClient where epId="+epId+" and rlId="+rlId+" and accessLevel=0)";
			//排序
			if(strOrder=="" && strWhere.IndexOf("order by")<0)
			{
				// The new outer strWhere never contains "order by", so exactly one of these two
				// branches always adds an ordering.
				strWhere += " order by k.clId desc";
			}
			else if(strWhere.IndexOf("order by")<0)
			{
				strWhere=strWhere+" order by "+strOrder;
			}
			// The count query reuses the same source and filter and cuts strWhere at the order by,
			// which is always present at this point.
			string totalStr="select count(k.clId) from "+strFrom+strWhere.Remove(strWhere.IndexOf("order by"));

			// The paging procedure receives the source, filter, key field, page values and count
			// SQL as separate parameters, and reports the total row count through its output
			// parameter.
			DbCommand dbCmd=base.DBConnection.GetStoredProcCommand("spCRM_GetRecordByPageWithOrderby");
			base.DBConnection.AddInParameter(dbCmd, "returnColumns", DbType.AnsiString, returnColumns); ;
			base.DBConnection.AddInParameter(dbCmd, "tblName", DbType.AnsiString, strFrom); ;
			base.DBConnection.AddInParameter(dbCmd, "strWhere", DbType.AnsiString, strWhere); 
			base.DBConnection.AddInParameter(dbCmd, "fldName", DbType.AnsiString, strField);
			base.DBConnection.AddInParameter(dbCmd, "PageSize", DbType.Int32,pageSize);
			base.DBConnection.AddInParameter(dbCmd, "PageIndex", DbType.Int32,pageIndex);
			base.DBConnection.AddInParameter(dbCmd, "totalStr", DbType.AnsiString, totalStr);
			base.DBConnection.AddOutParameter(dbCmd,"total",DbType.Int32,0);
			DataSet ds= base.DBConnection.ExecuteDataSet(dbCmd);
			// total is read only after ExecuteDataSet has run, because output parameters are not
			// filled before that.
			total=Convert.ToInt32(base.DBConnection.GetParameterValue(dbCmd, "total"));
			return ds;
		}
		/// <summary>
		/// 获取当前所拥有操作权限的客户
		/// <return>Sql语句</return>
		/// </summary>
		public static StringBuilder GetCustomerOpAccess(int epId,int emId,int opAccess,string userId)
		{
			// Shared rights filter: one prefix match per objectTypeId right of the role, or the
			// '-1' equality when there are none. The result always starts with "and ", so callers
			// can append it directly after another condition.
			StringBuilder jsql = new StringBuilder();
			//得到根据角色objectType权限
			ObjectTypeManager otManager=new ObjectTypeManager(userId);
			DataSet objTypeds = otManager.GetObjRightsByRole(epId,emId);
			if(objTypeds.Tables[0].Rows.Count>0)
			{
				jsql.Append("(");
				for(int i=0;i<objTypeds.Tables[0].Rows.Count;i++)
				{
					jsql.Append(" c.objectTypeId like '"+objTypeds.Tables[0].Rows[i]["classId"].ToString()+"%'");
					if(i!=objTypeds.Tables[0].Rows.Count-1)
						jsql.Append(" or ");
				}
				jsql.Append(") ");
			}
			else
			{
				// Neither branch leaves jsql as "()", so the check below always adds the "and "
				// prefix.
				jsql.Append("(c.objectTypeId='-1')");
			}

			if(jsql.ToString() == "()")
				jsql.Remove(0,jsql.Length);
			else
				jsql.Insert(0,"and ");

			//可以看到自己客户
			if(opAccess==1)//自己的客户
			{
				// An opAccess of 1 narrows the result to clients whose emId is the given employee.
				// Every other value adds no owner restriction.
				jsql.Append(" and a.emId="+emId+" ");
			}
			return jsql;
		}

		/// <summary>
		/// 根据客户ID得到客户数据(id不存在则返回啊空)
		/// </summary>
		/// <returns>数据集</returns>
		public DataSet GetDetailbyId(int clId)
		{
			// Returns an empty table, not null, when the id does not exist in the current
			// enterprise.
			return DBConnection.ExecuteDataSet(CommandType.Text,"select * from client where clId="+clId+" and epId="+EpId);
		}
		/// <summary>
		/// 得到在添加页面显示的字段
		/// </summary>
		/// <returns></returns>
		public string GetShowInAdd()
		{
			// Lists the columns marked to show in the add form for this enterprise, in id order.
			DataSet dsShow=base.DBConnection.ExecuteDataSet(CommandType.Text,"select coTableField from constDefineCusSetting where isShowInAdd=1 and epId="+EpId+" order by id");
			string strShowCom="";
			if(dsShow.Tables[0].Rows.Count>0)
			{
				foreach(DataRow dr in dsShow.Tables[0].Rows)
				{
					// Each column gets a ",a." prefix and the first comma is removed afterwards.
					// Example: Field2 and Field5 give "a.Field2,a.Field5".
					strShowCom=strShowCom+",a."+dr["coTableField"].ToString();
				}
				// When no column is marked, the query falls back to a.* so the detail select still
				// returns every client column.
				strShowCom=strShowCom.Remove(0,1);
			}
			else strShowCom="a.*";
			// The result is inserted directly after "a.CLID," in the detail query.
			return strShowCom;
		}

		/// <summary>
		/// 根据客户ID得到客户数据——详细信息(id不存在则返回啊空)
		/// </summary>
		/// <returns>数据集</returns>
		public int GetDetailbyId(out string strErr, out DataTable dt, out DataTable extFeildDt)
		{
			// The detail query filters on m_datas["epId"], while GetShowInAdd uses the inherited
			// EpId.
			int clId=Convert.ToInt32(m_datas["clId"]);
			int epId=Convert.ToInt32(m_datas["epId"]);

			try
			{
				StringBuilder jsql=new StringBuilder();
				// The left join onto ObjectsRelation makes isWatch the relation's orId when
				// LoginId watches this client, and 0 otherwise.
				jsql.Append("select a.CLID,"
					+this.GetShowInAdd()
					+",c.otName,c.otId,isWatch=ISNULL(d.orId, 0) "
					+"from  client a join objectType c on c.objectTypeId=a.objectTypeId "
					+"left join ObjectsRelation d on d.epId="+epId+" and objectAtype='watcherId' and objectAId="+LoginId+" and objectBtype='client' and objectBId=a.clId "
					+"where c.epId="+epId+" and c.otType like '%,1,%' and a.clId="+clId);
				DataSet ds = base.DBConnection.ExecuteDataSet(CommandType.Text,jsql.ToString());//执行SQL语句
				dt = ds.Tables[0];

				CustomColManager exCols=new CustomColManager(m_datas["userId"]);
				// This lookup reads m_datas["userId"] with a lowercase u, unlike the "UserID" key
				// used elsewhere. extFeildDt is null when no extra columns are defined.
				ds=exCols.GetAvalableExt("client");
				if(ds.Tables[0].Rows.Count>0)
					extFeildDt=ds.Tables[0];
				else
					extFeildDt=null;
			}
			catch(Exception ex)
			{
				strErr="发生错误！"+ex.Message;
				dt=null;
				extFeildDt=null;
				return -1;
			}
			strErr="操作成功";
			return 0;


		}

		/// <summary>
		/// 根据客户ID得到客户数据(电话为手机或分机号)
		/// </summary>
		/// <returns>数据集</returns>
		public int GetClientByTel(out string strErr, out DataTable dt)
		{
			// The phone text is matched as a substring of the client's tel and of the linked
			// contacts' mobile and tel.
			string tel=EscapeSql(m_datas["tel"]);
			int epId=Convert.ToInt32(m_datas["epId"]);

			int flag=-1;
			try
			{
				StringBuilder jsql=new StringBuilder();
				// The left join onto linkman can return the same client once for each contact row.
				jsql.Append("select a.*,c.otName,c.otId from  client a join objectType c on c.objectTypeId=a.objectTypeId " 
					+" left join linkman d on a.clId=d.clId " 
					+" where c.epId="+epId+" and c.otType like '%,1,%' and (a.tel like '%"+tel+"%' or d.mobile like '%"+tel+"%' or d.tel like '%"+tel+"%')");
				DataSet ds= base.DBConnection.ExecuteDataSet(CommandType.Text,jsql.ToString());//执行SQL语句
				// Returns 1 with the rows when something matches, 0 with a null table when nothing
				// does, and -1 on an exception.
				if(ds!=null&&ds.Tables[0].Rows.Count>0)
				{
					dt=ds.Tables[0];
					flag=1;
				}
				else
				{
					dt=null;
					flag=0;
				}
			}
			catch(Exception ex)
			{
				strErr="发生错误！"+ex.Message;
				dt=null;
				return -1;
			}
			strErr="操作成功";
			return flag;

		}
		/// <summary>
		/// 根据parentTypeId得到客户(id不存在则返回啊空)
		/// </summary>
		/// <returns>数据集</returns>
		public int GetCustomerByParent(out string strErr, out DataTable dt)
		{
			// clId is parsed, so m_datas["clId"] must be numeric even though the query never uses
			// it.
			int clId=Convert.ToInt32(m_datas["clId"]);
			string sql="";
			// A missing or empty parentTypeId selects the children of RootDefaultId. Both patterns
			// use like, so any % in the value acts as a wildcard.
			if(m_datas["parentTypeId"]==null||m_datas["parentTypeId"]=="")
			{
				sql="select clTypeId,clName from client where emId='"+EscapeSql(m_datas["emId"])+"' and parentTypeId like '"+RootDefaultId+"' and epId="+base.EpId;
			}
			else
			{
				sql="select clTypeId,clName from client where emId='"+EscapeSql(m_datas["emId"])+"' and parentTypeId like '"+ EscapeSql(m_datas["parentTypeId"])+"' and epId="+base.EpId;
			}	
			DataSet ds;
			try
			{
				ds=base.DBConnection.ExecuteDataSet(CommandType.Text,sql);
				dt=ds.Tables[0];
			}
			catch(Exception ex)
			{
				strErr="发生错误！"+ex.Message;
				dt=null;
				return -1;
			}
			strErr="操作成功";
			return 0;
		}

		/// <summary>
		/// 根据parentTypeId得到客户(节点表示)
		/// </summary>
		/// <returns>数据集</returns>
		public DataSet GetCustomerByHaveChild(int epId, int emId,string parentTypeId)
		{
			// Tree-node query: only nodes with child_number above 0 are returned, so leaves are
			// left out.
			string sql="";
			if(parentTypeId==null||parentTypeId=="")
			{
				// At the root level a node must have no parent and a clTypeId equal to
				// RootDefaultId. rightId falls back to 0 when no [right] row has a matching
				// rightId.
				sql="select child_number as sonnumber ,ClTypeId as id,clName as text,isnull(rightId,0) as rightId from client a left join [right] b on a.clId=b.rightId where (parentTypeId is null or parentTypeId='') and clTypeId='"+RootDefaultId+"' and emId="+emId+" and a.epId="+epId +" and a.child_number>0";
			}
			else
			{
				sql="select child_number as sonnumber ,ClTypeId as id,clName as text,isnull(rightId,0) as rightId from client a left join [right] b on a.clId=b.rightId where parentTypeId='"+EscapeSql(parentTypeId)+"' and  emId="+emId+" and a.epId="+epId +" and a.child_number>0";
			}	
			return base.DBConnection.ExecuteDataSet(CommandType.Text,sql);
		}
		/// <summary>
		/// 根据parentTypeId得到客户(节点表示)
		/// </summary>
		/// <returns>数据集</returns>
		public DataSet GetCustomerByParent(int epId, int emId,string parentTypeId)
		{
			// Same node query as GetCustomerByHaveChild, but leaves are included and an isCheck
			// flag is added.
			string sql="";
			if(parentTypeId==null||parentTypeId=="")
			{
				// isCheck is 1 only when a matching [right] row has a rightId of 1 or more,
				// otherwise 0.
				sql="select child_number as sonnumber ,ClTypeId as id,clName as text,isnull(rightId,0) as rightId,isCheck=	case when rightId is null or rightId<1 then 0 else 1 end from client a left join [right] b on a.clId=b.rightId where (parentTypeId is null or parentTypeId='') and clTypeId='"+RootDefaultId+"' and emId="+emId+" and a.epId="+epId ;
			}
			else
			{
				sql="select child_number as sonnumber ,ClTypeId as id,clName as text,isnull(rightId,0) as rightId,isCheck=	case when rightId is null or rightId<1 then 0 else 1 end from client a left join [right] b on a.clId=b.rightId where parentTypeId='"+EscapeSql(parentTypeId)+"' and  emId="+emId+" and a.epId="+epId ;
			}	
			return base.DBConnection.ExecuteDataSet(CommandType.Text,sql);
		}

		/// <summary>
		/// 根据parentTypeId得到客户
		/// </summary>
		/// <returns>数据集</returns>
		public DataSet GetCustomerByParent_Role(int epId, int rlId,string parentTypeId)
		{
			// Rights are joined only from [right] rows with flag 1 and rightFlag 1. There is no
			// employee filter, so the whole enterprise's nodes under the parent are listed.
			string sql="";
			if(parentTypeId==null||parentTypeId=="")
			{
				sql="select child_number as sonnumber ,ClTypeId as id,clName as text,isCheck=	case when rightId is null or rightId<1 then 0 else 1 end from client a left join [right] b on a.clId=b.rightId and b.flag=1 and b.rightFlag=1 left join role c on c.rlId=b.objectId and c.rlId="+rlId+" where (parentTypeId is null or parentTypeId='') and clTypeId='"+RootDefaultId+"' and a.epId="+epId ;
			}
			else
			{
				sql="select child_number as sonnumber ,ClTypeId as id,clName as text,isCheck=	case when rightId is null or rightId<1 then 0 else 1 end from client a left join [right] b on a.clId=b.rightId and b.flag=1 and b.rightFlag=1 left join role c on c.rlId=b.objectId and c.rlId="+rlId+" where parentTypeId='"+EscapeSql(parentTypeId)+"' and a.epId="+epId ;
			}	
			return base.DBConnection.ExecuteDataSet(CommandType.Text,sql);
		}
		/// <summary>
		/// 根据parentTypeId得到客户
		/// </summary>
		/// <returns>数据集</returns>
		public DataSet GetCustomerByParent_EmId(int epId, int emId,string parentTypeId)
		{
			// Rights are joined only from rows with flag 0, rightFlag 1 and objectId equal to
			// emId, so isCheck reflects that employee's own entries.
			string sql="";
			if(parentTypeId==null||parentTypeId=="")
			{
				sql="select child_number as sonnumber ,ClTypeId as id,clName as text,isCheck=	case when rightId is null or rightId<1 then 0 else 1 end from client a left join [right] b on a.clId=b.rightId and b.flag=0 and b.rightFlag=1 and b.objectId="+emId+" where (parentTypeId is null or parentTypeId='') and clTypeId='"+RootDefaultId+"' and a.epId="+epId ;
			}
			else
			{
				sql="select child_number as sonnumber ,ClTypeId as id,clName as text,isCheck=	case when rightId is null or rightId<1 then 0 else 1 end from client a left join [right] b on a.clId=b.rightId and b.flag=0 and b.rightFlag=1 and b.objectId="+emId+" where parentTypeId='"+EscapeSql(parentTypeId)+"' and a.epId="+epId ;
			}	
			return base.DBConnection.ExecuteDataSet(CommandType.Text,sql);
		}
		/// <summary>
		/// Returns an employee's whole customer tree flat, sorted by clTypeId as a string, so a
		/// prefix such as 01 sorts before 0101.
		/// </summary>
		public DataSet GetCustomerTreeByEmId(int epId, int emId)
		{
			string sql="select child_number as sonnumber ,clTypeId as id,clName as text,isnull(rightId,0) as rightId from client a left join [right] b on a.clId=b.rightId where emId="+emId+" and a.epId="+epId+" order by clTypeId ";
			return base.DBConnection.ExecuteDataSet(CommandType.Text,sql);
		}
		/// <summary>
		/// 判断用户是否对该类型客户拥有权限
		/// </summary>
		/// <param name="epId"></param>
		/// <param name="rlId"></param>
		/// <param name="otTypeId"></param>
		/// <returns></returns>
		public bool CheckRightByRlId(int epId, int rlId,string otTypeId)
		{
			// The method answers whether otTypeId falls under one of the role's rightTypeId
			// prefixes within the enterprise.
			bool bresult=false;
			StringBuilder jsql = new StringBuilder();
			//得到根据objectType id得到权限
			ObjectTypeManager otManager=new ObjectTypeManager(userId);
			DataSet objTypeds = otManager.GetRightsByRlId(epId,rlId);
			if(objTypeds.Tables[0].Rows.Count>0)
			{
				jsql.Append("(");
				for(int i=0;i<objTypeds.Tables[0].Rows.Count;i++)
				{
					// Example: rights 01 and 03 give "( objectTypeId like '01%' or  objectTypeId
					// like '03%') ". A type 0105 then passes and 0201 does not.
					jsql.Append(" objectTypeId like '"+objTypeds.Tables[0].Rows[i]["rightTypeId"].ToString()+"%'");
					if(i!=objTypeds.Tables[0].Rows.Count-1)
						jsql.Append(" or ");
				}
				jsql.Append(") ");
			}
			else
			{
				// With no rights the inner filter is the '-1' equality test.
				jsql.Append("(objectTypeId='-1')");
			}

			
			// Wraps the filter in a select over objectType for this enterprise, then counts the
			// rows whose objectTypeId equals otTypeId exactly.
			jsql.Insert(0,"select * from objectType where epId="+epId+" and ");
			string sql1="select count(*) from ("+jsql.ToString()+ " )as m where m.objectTypeId='"+EscapeSql(otTypeId)+"'";
			int ck=Convert.ToInt32(DBConnection.ExecuteScalar(CommandType.Text,sql1));
			if(ck > 0) bresult=true;
			return bresult;
		}
		/// <summary>
		/// 根据角色得到客户
		/// </summary>
		/// <param name="epId"></param>
		/// <param name="rlId"></param>
		/// <returns>数据集</returns>
		public DataSet GetCustomerTreeByRlId(int epId, int rlId)
		{
			// The inner joins return only clients that have a flag 1, rightFlag 1 right row for
			// this role, sorted by clTypeId.
			string sql="select a.clId,child_number as sonnumber ,clTypeId as id,clName as text,isnull(rightId,0) as rightId from client a join [right] b on a.clId=b.rightId and b.flag=1 and b.rightFlag=1 join role c on c.rlId=b.objectId and c.rlId="+rlId+" where a.epId="+epId+" order by clTypeId";
			System.Data.DataSet ds=base.DBConnection.ExecuteDataSet(System.Data.CommandType.Text,sql);
			return ds;

		}
		/// <summary>
		/// 得到所有客户的ID和TypeId
		/// </summary>
		/// <param name="epId"></param>
		/// <returns>数据集</returns>
		public DataSet GetAllCustomerTree(int epId)
		{
			// Returns every client id and its clTypeId for the enterprise, aliased Id and sorted
			// as a string.
			return base.DBConnection.ExecuteDataSet(System.Data.CommandType.Text,"select clId,clTypeId as Id from client where epId="+epId+" order by clTypeId");
		}
		/// <summary>
		/// 确定该角色下面客户是否指定了访问级别
		/// </summary>
		/// <param name="rlId"></param>
		/// <param name="accessLevel"></param>
		/// <returns></returns>
		public DataSet GetLimitRightClient(int rlId,int accessLevel)
		{
			StringBuilder sb = new StringBuilder();
			// Bound parameters; the enterprise is always the inherited EpId.
			sb.Append("select * from rightClient where epId=@epId and rlId=@rlId and accessLevel=@accessLevel");
			DbCommand dbCommand=base.DBConnection.GetSqlStringCommand(sb.ToString());
			base.DBConnection.AddInParameter(dbCommand, "epId", DbType.Int32, base.EpId);
			base.DBConnection.AddInParameter(dbCommand, "rlId", DbType.Int32, rlId);
			base.DBConnection.AddInParameter(dbCommand, "accessLevel", DbType.Int32, accessLevel);
			return base.DBConnection.ExecuteDataSet(dbCommand);
		}
		/// <summary>
		/// 保存客户类型
		/// </summary>
		public int SaveCustomerType(int epId, string emId,string parentTypeId,out string strErr)
		{

			// Only sql2 below is executed.
			string sql="select * from [right] where epId="+epId+" and rightFlag="+DB.ObjectType.customer+" and rightId=1 and rightTypeId='"+parentTypeId+"'";

			string sql2;

			if(m_datas["parentTypeId"]==null||m_datas["parentTypeId"]=="")
			{
				sql2="select clTypeId,clName from client where emId='"+EscapeSql(m_datas["emId"])+"' and parentTypeId like '"+RootDefaultId+"' and epId="+base.EpId;
			}
			else
			{
				sql2="select clTypeId,clName from client where emId='"+EscapeSql(m_datas["emId"])+"' and parentTypeId like '"+ EscapeSql(m_datas["parentTypeId"])+"' and epId="+base.EpId;
			}	

			try
			{
				// The result set is discarded, so the return value only tells whether the query
				// ran without an exception.
				DataSet ds=base.DBConnection.ExecuteDataSet(CommandType.Text,sql2);
			}
			catch(Exception ex)
			{
				strErr="发生错误！"+ex.Message;
				return -1;
			}
			strErr="操作成功";
			return 0;
		}

		/// <summary>
		/// 保存对角色的权限信息
		/// </summary>
		/// <param name="epId"></param>
		/// <param name="typeFlag"></param>
		/// <param name="objectId"></param>
		/// <param name="clIds"></param>
		public bool SaveRoleRights(int epId,string typeFlag,int objectId,System.Collections.ArrayList clIds,System.Collections.ArrayList clientTypeIds)
		{
			// flag 1 is written for typeFlag "user" and 0 for any other value. The same flag value
			// scopes both the delete and the inserts.
			int flag=0;
			// An objectId below 1 returns false before any database work.
			if(objectId<1)
			{
				return false;
			}
			if(typeFlag == "user" )
			{
				flag=1;
			}

			// One connection carries the delete and all the inserts in a single transaction, so
			// the object's customer rights are either replaced completely or left unchanged.
			DbConnection myConn = DBConnection.CreateConnection();
			try
			{
				// Open sits outside the inner try, so a connection failure is thrown to the caller
				// instead of returning false.
				myConn.Open();
				DbTransaction myTrans=myConn.BeginTransaction();
				
				try
				{		
					// Removes every rightflag 1 row for this object first. An empty clIds list
					// therefore commits with no customer rights left.
					this.DBConnection.ExecuteNonQuery(myTrans,CommandType.Text,"delete from [right] where objectId="+objectId+" and epId="+epId+" and flag="+flag+" and rightflag=1");
				
					//对客户插入记录
                    for(int i=0;i<clIds.Count;i++)
					{
						string str=clIds[i].ToString();
						// Ids must parse as integers, and ids of 0 or below are skipped. Example:
						// [3, 0, 7] inserts rows for 3 and 7. A non-numeric id throws, which rolls
						// back the delete as well.
						if(Int32.Parse(str)>0)
						{
							StringBuilder sb=new StringBuilder();
							// clientTypeIds is read at the same index as clIds, so it must be at
							// least as long and in the same order.
							sb.Append("insert into [right](epId,objectId,flag,rightFlag,rightId,rightTypeId) values("+epId+","+objectId+","+flag+",1,"+clIds[i]+",'"+EscapeSql(Convert.ToString(clientTypeIds[i]))+"')");
							this.DBConnection.ExecuteNonQuery(myTrans,CommandType.Text,sb.ToString());
						}
					}
					// Commits only after every insert has succeeded.
					myTrans.Commit();
					return true ;
				}
				catch(Exception )
				{
					// Any failure undoes both the delete and the inserts that were done, and is
					// reported only as false.
					myTrans.Rollback();
					return false ;
				}
			}
			finally
			{
				//关闭数据库连接
				if (myConn != null)
					((IDisposable)myConn).Dispose();
			}
		}

		/// <summary>
		/// 导入Excel
		/// </summary>
		/// <param name="fileName">不带路径的文件名</param>
		public void ImportExcel(int emId,int epId,string fileName,string sheetName)
		{
			// The procedure receives the worksheet name, the file name and a staging table name
			// built from the enterprise id. Failures are rethrown to the caller.
			try
			{
				//先往TmpBaseCustomer_XX临时表导入Excel，再客户表
				this.DBConnection.ExecuteNonQuery("spCRM_ImportExcelByCustomer",emId,epId,"TmpBaseCustomer_"+epId,fileName,sheetName);
			}
			catch(Exception ex)
			{
				throw ex;
			}

		}
        #region 用户访问级
		/// <summary>
		/// 获取当前角色所能操作的客户访问级
		/// <param name="rlId">角色编号</param>
		/// </summary>
		public int GetCustomerOpAccess(int rlId)
		{
			// Reads the role's access-level right row for this enterprise (flag 1, rightFlag 3).
			StringBuilder sb = new StringBuilder();
			sb.Append("select rightId from [right] where epId=@epId and objectId=@rlId and flag=1 and rightFlag=3");
			DbCommand cmd=base.DBConnection.GetSqlStringCommand(sb.ToString());
			base.DBConnection.AddInParameter(cmd, "epId", DbType.Int32, EpId);
			base.DBConnection.AddInParameter(cmd,"rlId",DbType.Int32,rlId);
			// With no matching row ExecuteScalar returns null, and Convert.ToInt32 turns that into
			// 0.
			return Convert.ToInt32(DBConnection.ExecuteScalar(cmd));
		}

		/// <summary>
		/// 保存当前角色所能操作的客户访问级
		/// <param name="rlId">角色编号</param>
		/// <param name="rightId">访问级权限编码</param>
		/// </summary>
		public void SaveCustomerOpAccess(int rlId,int rightId)
		{
			// Updates only an existing row. If the role has no flag 1, rightFlag 3 row, nothing is
			// inserted and nothing changes.
			StringBuilder sb = new StringBuilder();
			sb.Append("update [right] set rightId=@rightId where epId=@epId and objectId=@rlId and flag=1 and rightFlag=3");
			DbCommand cmd=base.DBConnection.GetSqlStringCommand(sb.ToString());
			base.DBConnection.AddInParameter(cmd, "epId", DbType.Int32, EpId);
			base.DBConnection.AddInParameter(cmd,"rlId",DbType.Int32,rlId);
			base.DBConnection.AddInParameter(cmd,"rightId",DbType.Int32,rightId);
			try
			{
				// ExecuteScalar's result is ignored; only exceptions reach the caller.
				DBConnection.ExecuteScalar(cmd);
			}
			catch(Exception ex)
			{
				throw ex;
			}
		}

		#endregion

	}
}
