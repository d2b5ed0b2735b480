/*
 * Checks BBS_rightManager's board-rights rows. The Company helper sets up a company, its boards
 * and roles, and right rows (Board, Role, Right). The tests then check reads by board, by role and
 * by employee, and check that updates made under another company's login leave this company's rows
 * alone.
 */
using System.Data;
using Operation.BBS;
using Xunit;

namespace Operation.Tests
{
    public class RightTests
    {
        [Fact]
        public void RightByBoardIsTheRowOfTheEmployeesRole()
        {
            var c = new Company();
            int board = c.Board("版块");
            int rlId = c.Role(board);
            var mgr = new BBS_rightManager(c.Login);
            // Returns the right row of the employee's role for this board. An employee added
            // without a role gets null.
            BBS_RightInfo model = mgr.GetRightByBoard(board, c.EmId);
            Assert.Equal(Company.Scalar("select ID from bbs_right where boardId=@board", "board", board), model.ID);
            Assert.Equal(rlId, model.RoleID);
            Assert.Equal(board, model.BoardID);
            Assert.True(model.IsShowBoard);
            Assert.False(model.IsDelete);
            Assert.Equal(c.EpId, model.EpId);
            Assert.Null(mgr.GetRightByBoard(board, c.AddEmployee(c.Login + "x")));
        }

        [Fact]
        public void RightsListsByBoardAndByRole()
        {
            var c = new Company();
            int board = c.Board("甲");
            c.Board("乙");
            int rlId = c.Role(board);
            new Operation.UserInfo.RoleManager(c.Login).Add(c.EpId, "没有权限");
            c.AddEmployee(c.Login + "x");
            var mgr = new BBS_rightManager(c.Login);
            // Arguments are board, EpId, page size and page index. Two employees give a total of
            // 2, with one row on page 2, and page index 0 returns null with total 0.
            DataSet users = mgr.GetUserBBS_RightByBoardID(board, c.EpId, 1, 2, out int total);
            Assert.Equal(2, total);
            Assert.Single(users.Tables[0].Rows);
            Assert.Null(mgr.GetUserBBS_RightByBoardID(board, c.EpId, 10, 0, out total));
            Assert.Equal(0, total);
            // Both roles appear for the board, including the one without rights, and the role made
            // by c.Role comes first, with IsShowBoard 1.
            DataTable roles = mgr.GetRoleRightByBoard(c.EpId, board).Tables[0];
            Assert.Equal(2, roles.Rows.Count);
            Assert.Equal(1, roles.Rows[0]["IsShowBoard"]);
            DataTable boards = mgr.GetRightByRole(c.EpId, rlId).Tables[0];
            Assert.Equal(2, boards.Rows.Count);
            Assert.Equal(board, boards.Rows[0]["boardId"]);
        }

        [Fact]
        public void UpdateRightsByIdLandsOnTheRightsRowOfTheCompany()
        {
            var c = new Company();
            int x = c.Board("甲");
            int y = c.Board("乙");
            int rlId = c.Role(x);
            c.Right(y, rlId);
            var mgr = new BBS_rightManager(c.Login);
            BBS_RightInfo model = mgr.GetRightByBoard(y, c.EmId);
            model.IsDelete = true;
            // The update made under a different company's login changes nothing. Only this
            // company's own update sets IsDelete, and it touches board y's row alone.
            new BBS_rightManager(new Company().Login).UpdateRightsByID(model);
            Assert.False(mgr.GetRightByBoard(y, c.EmId).IsDelete);
            mgr.UpdateRightsByID(model);
            Assert.True(mgr.GetRightByBoard(y, c.EmId).IsDelete);
            Assert.False(mgr.GetRightByBoard(x, c.EmId).IsDelete);
        }

        [Fact]
        public void UpdateRightByRoleEasyShowsTitleAuthorAndRelation()
        {
            var c = new Company();
            int board = c.Board("版块");
            int rlId = c.Role("甲");
            var mgr = new BBS_rightManager(c.Login);
            // A full update creates the role's row with IsShowTitle off. The easy update turns on
            // title, author and relation, and rewrites the existing row rather than adding a
            // second one.
            mgr.UpdateRightByRole(new BBS_RightInfo { BoardID = board, RoleID = rlId, IsShowBoard = true, EpId = c.EpId }, rlId, "full");
            BBS_RightInfo model = mgr.GetRightByBoard(board, c.EmId);
            Assert.False(model.IsShowTitle);
            mgr.UpdateRightByRole(model, rlId, "easy");
            model = mgr.GetRightByBoard(board, c.EmId);
            Assert.True(model.IsShowTitle && model.IsShowAuthor && model.IsShowRelation);
            Assert.Single(mgr.GetRoleRightByBoard(c.EpId, board).Tables[0].Rows);
        }
    }
}
