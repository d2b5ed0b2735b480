/*
 * Builds a separate company for each test. Each instance takes the next epId from a shared
 * counter, derives a login name from it and inserts the company's first employee. The static
 * constructor registers a provider factory and creates the one Database that Scalar uses for the
 * test's own SQL. The other helpers create roles, board rights, boards, subjects and a customer
 * type through the application's managers, each built with this company's login, and pass this
 * company's EpId. Form builds the kind of request collection that constructors such as
 * AttachmentManager's read "UserID" from.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.Data.Common;
using System.Threading;
using Operation.BBS;
using Operation.UserInfo;
using ZalvoLio.Frame.Config;
using ZalvoLio.Frame.Data;

namespace Operation.Tests
{
    /// <summary>
    /// A company of the test's own, with its first login employee, made as the host's login module would.
    /// </summary>
    public sealed class Company
    {
        public static readonly Database Db;
        /// <summary>
        /// Interlocked.Increment makes the first company 101, and tests running at the same time
        /// still get distinct epIds.
        /// </summary>
        private static int _next = 100;

        static Company()
        {
            // Registration has to come before the Database is created on the next line, because
            // that Database is built with the same provider name.
            DbProviderFactories.RegisterFactory(CurConfigInfo.Instance.ProviderName, SqlServerStandIn.StandInFactory.Instance);
            Db = new Database(CurConfigInfo.Instance.ConnectionString, CurConfigInfo.Instance.ProviderName);
        }

        public readonly int EpId;
        public readonly string Login;
        public readonly int EmId;

        public Company()
        {
            EpId = Interlocked.Increment(ref _next);
            // epId 101 gives the login "u101".
            Login = "u" + EpId;
            EmId = AddEmployee(Login);
        }

        public int AddEmployee(string login)
        {
            // The login is stored as both emName and loginName, and SCOPE_IDENTITY returns the new
            // employee's id.
            return (int)Scalar("insert into employee(epId,emName,loginName) values(@epId,@login,@login);select SCOPE_IDENTITY()", "epId", EpId, "login", login);
        }

        /// <summary>
        /// The test's own SQL, its values beside it as name, value pairs.
        /// </summary>
        public static object Scalar(string sql, params object[] parameters)
        {
            DbCommand cmd = Db.GetSqlStringCommand(sql);
            // Arguments are read as name, value pairs, and an odd count throws at the last name.
            // Int values bind as Int32 and all other values as AnsiString.
            for (int i = 0; i < parameters.Length; i += 2)
            {
                Db.AddInParameter(cmd, (string)parameters[i], parameters[i + 1] is int ? DbType.Int32 : DbType.AnsiString, parameters[i + 1]);
            }
            return Db.ExecuteScalar(cmd);
        }

        public NameValueCollection Form(params string[] pairs)
        {
            var form = new NameValueCollection { { "UserID", Login }, { "epId", EpId.ToString() }, { "loginId", EmId.ToString() } };
            for (int i = 0; i < pairs.Length; i += 2)
            {
                // Through the indexer, a pair named "epId" or "UserID" replaces the default value.
                form[pairs[i]] = pairs[i + 1];
            }
            return form;
        }

        /// <summary>
        /// A role of the employee that may see, add and reply on the board.
        /// </summary>
        public int Role(int boardId, string name = "staff")
        {
            int rlId = Role(name);
            Right(boardId, rlId);
            return rlId;
        }

        /// <summary>
        /// A new role, held by the employee.
        /// </summary>
        public int Role(string name)
        {
            int rlId = new RoleManager(Login).Add(EpId, name);
            new RoleUserManager(Login).AddRoleUser(EpId, EmId, rlId);
            return rlId;
        }

        /// <summary>
        /// The customer type 000001 and a role of the employee that may use it, as the system settings make them.
        /// </summary>
        public int CustomerTypeRole(out int otId)
        {
            // The objectTypeId '000001' matches the rightTypeId in the right inserted below, which
            // gives the new role access to this customer type.
            otId = (int)Scalar("insert into objectType(epId,objectTypeId,otName,otType) values(@epId,'000001','客户',',1,');select SCOPE_IDENTITY()", "epId", EpId);
            int rlId = Role("销售");
            Scalar("insert into [right](epId,objectId,flag,rightFlag,rightTypeId) values(@epId,@rlId,1,4,'000001')", "epId", EpId, "rlId", rlId);
            return rlId;
        }

        public void Right(int boardId, int rlId)
        {
            new BBS_rightManager(Login).UpdateRightByRole(new BBS_RightInfo { BoardID = boardId, RoleID = rlId, IsShowBoard = true, IsAdd = true, EpId = EpId }, rlId, "easy");
        }

        public int Board(string name, string parentId = "")
        {
            var mgr = new BoardManager(Login);
            mgr.GetNewCurrentClassId(EpId, EmId, "BBS_Board", parentId, out string classId);
            return mgr.Add(new Board { Name = name, ClassID = classId, ParentID = parentId, IsBoard = true, SortNum = mgr.CreateSortNum(parentId), EpId = EpId });
        }

        public int Subject(int boardId, string name, int parentId = 0, string login = null, int emId = 0, string limitLook = "")
        {
            // A null login and an emId of 0 fall back to the company's own employee.
            new SubjectManager(login ?? Login).Add(out int id, boardId.ToString(), EpId, emId == 0 ? EmId : emId, login ?? Login, "127.0.0.1", parentId, name,
                false, DateTime.Now, "", name + "的内容", "", false, 0, 0, "", false, "", DateTime.Now, false, 0, 0, limitLook);
            return id;
        }
    }
}
