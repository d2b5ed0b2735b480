// The example: does the host's part (settings, the provider, the company's first login), then
// uses the managers as the CRM's pages do and prints what they return.
using System;
using System.Collections.Specialized;
using System.Data;
using System.Data.Common;
using Operation.BBS;
using Operation.Customer;
using Operation.UserInfo;
using ZalvoLio.Frame.Config;
using ZalvoLio.Frame.Data;

// Registers the factory under the configured provider name. Every Database, here and in each
// DB-derived manager, finds its factory by that name through DbProviderFactories.GetFactory, so
// this has to run before the first one is built.
DbProviderFactories.RegisterFactory(CurConfigInfo.Instance.ProviderName, SqlServerStandIn.StandInFactory.Instance);
var db = new Database(CurConfigInfo.Instance.ConnectionString, CurConfigInfo.Instance.ProviderName);
// Every row the example writes belongs to this company id.
const int epId = 1;

// The example's own SQL, its values beside it as name, value pairs.
object Scalar(string sql, params object[] parameters)
{
    DbCommand cmd = db.GetSqlStringCommand(sql);
    // Arguments come in pairs, with the name at an even index and its value right after it. An odd
    // count leaves the last name without a value, and reading parameters[i + 1] then throws.
    for (int i = 0; i < parameters.Length; i += 2)
    {
        // An int value is sent as Int32 and anything else as AnsiString, so ("epId", 1) gives an
        // Int32 parameter and ("loginName", "tom") a string one.
        db.AddInParameter(cmd, (string)parameters[i], parameters[i + 1] is int ? DbType.Int32 : DbType.AnsiString, parameters[i + 1]);
    }
    return db.ExecuteScalar(cmd);
}

// The login module, not part of this project, makes the company's logins.
foreach (string login in new[] { "admin", "tom" })
{
    // The login name fills both emName and loginName. These rows must exist before anything is
    // created with these logins, since DB's constructor resolves a login to epId and emId only at
    // the moment it runs.
    Scalar("insert into employee(epId,emName,loginName) values(@epId,@loginName,@loginName)", "epId", epId, "loginName", login);
}
var boards = new BoardManager("admin");
int adminId = boards.LoginId, tomId = new BoardManager("tom").LoginId;

// A role for both employees, a board they may see, a subject and a reply.
int rlId = new RoleManager("admin").Add(epId, "员工");
// The employees go in as one comma-separated id list; with admin 1 and tom 2 it reads "1,2".
new RoleUserManager("admin").UpdateRole(epId, rlId, adminId + "," + tomId);
boards.GetNewCurrentClassId(epId, adminId, "BBS_Board", "", out string classId);
int boardId = boards.Add(new Board { Name = "公告", ClassID = classId, ParentID = "", IsBoard = true, SortNum = boards.CreateSortNum(""), EpId = epId });
new BBS_rightManager("admin").UpdateRightByRole(new BBS_RightInfo { BoardID = boardId, RoleID = rlId, IsShowBoard = true, EpId = epId }, rlId, "easy");
Console.WriteLine("board " + boardId + " (class " + classId + ")");

// A subject posted by admin; the reply below passes subjectId in the place where this call passes
// 0.
new SubjectManager("admin").Add(out int subjectId, boardId.ToString(), epId, adminId, "admin", "127.0.0.1", 0, "欢迎", false, DateTime.Now, "",
    "欢迎使用论坛", "", false, 0, 0, "", false, "", DateTime.Now, false, 0, 0, "");
new SubjectManager("tom").Add(out int replyId, boardId.ToString(), epId, tomId, "tom", "127.0.0.1", subjectId, "回复：欢迎", false, DateTime.Now, "",
    "谢谢", "", false, 0, 0, "", false, "", DateTime.Now, false, 0, 0, "");
Console.WriteLine("subject " + subjectId + ", reply " + replyId);
// Asks for page 1 with 10 rows per page; the total count comes back through subjectTotal.
DataSet subjects = new SubjectManager("admin").GetListByCondition("", boardId, epId, adminId, 10, 1, "", "", "", out int subjectTotal);
foreach (DataRow row in subjects.Tables[0].Rows)
{
    Console.WriteLine("  " + row["ID"] + " " + row["Name"] + " [" + row["boardName"] + "]");
}
Console.WriteLine("subjects: " + subjectTotal);
// Reads the Msg row addressed to admin. ExecuteScalar returns the first row's content, or null
// when there is none.
Console.WriteLine("notice to admin: " + Scalar("select content from Msg where receiverId=@emId", "emId", adminId));

// The system settings module, not part of this project, sets up the customer types a role may use.
Scalar("insert into objectType(epId,objectTypeId,otName,otType) values(@epId,'000001','客户',',1,')", "epId", epId);
// A role row (flag=1) with rightFlag 4 and rightTypeId '000001' has the shape ObjectTypeManager
// reads as the customer types a role may use.
Scalar("insert into [right](epId,objectId,flag,rightFlag,rightTypeId) values(@epId,@rlId,1,4,'000001')", "epId", epId, "rlId", rlId);
// The cast assumes an int otId; with several object types for the company, the first row returned
// is used.
int otId = (int)Scalar("select otId from objectType where epId=@epId", "epId", epId);

var form = new NameValueCollection { { "UserID", "admin" }, { "epId", epId.ToString() }, { "name", "东方公司" }, { "address", "北京" },
    { "postcode", "100000" }, { "homepage", "" }, { "tel", "010-12345678" }, { "fax", "" }, { "email", "" }, { "industry", "制造" },
    { "district", "华北" }, { "personTotal", "50" }, { "fundationDate", "2001-05-01" }, { "salesAmount", "" }, { "bank", "" },
    { "account", "" }, { "tax", "" }, { "description", "" }, { "note", "" }, { "loginId", adminId.ToString() }, { "otId", otId.ToString() } };
int clId = new CustomerManager(form).AddCustomer(out string err);
Console.WriteLine("customer " + clId + ": " + err);
var contact = new NameValueCollection { { "UserID", "admin" }, { "epId", epId.ToString() }, { "clId", clId.ToString() }, { "name", "张三" },
    { "duty", "经理" }, { "sex1", "1" }, { "tel", "" }, { "mobile", "13800000000" }, { "email", "" }, { "msn", "" }, { "qq", "" },
    { "birthday", "1980-03-02" }, { "note", "" }, { "loginId", adminId.ToString() } };
new LinkManManager(contact).Add(out err);
Console.WriteLine("contact: " + err);
DataSet customers = new CustomerManager("admin").GetListByCondition(0, "", epId, adminId, rlId, 10, 1, "", "", "", out int customerTotal);
foreach (DataRow row in customers.Tables[0].Rows)
{
    Console.WriteLine("  " + row["clId"] + " " + row["clName"] + " (" + row["otName"] + ", " + row["emName"] + ")");
}
Console.WriteLine("customers: " + customerTotal);
