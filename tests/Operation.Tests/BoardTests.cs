/*
 * Tests BoardManager on BBS boards of a company, which form a tree keyed by ClassID: six digits
 * per level, so the first root is 100001 and its first child 100001100001, while ParentID holds
 * the parent's ClassID. Company.Board creates a board under an optional parent ClassID and returns
 * its ID. The tests cover listing by class, reads scoped to the login's company, name checks, the
 * next ClassID and sort number, updates, merging and deleting with renumbering of the siblings
 * left behind, role visibility and favourites.
 */
using System.Collections;
using System.Data;
using Operation.BBS;
using Xunit;

namespace Operation.Tests
{
    public class BoardTests
    {
        [Fact]
        public void BoardListsFollowTheClassTree()
        {
            var c = new Company();
            // The first root board gets ClassID 100001, so the second call passes that as the
            // parent of sport.
            int news = c.Board("新闻");
            int sport = c.Board("体育", "100001");
            var mgr = new BoardManager(c.Login);
            DataTable all = mgr.GetListAllBoards(c.EpId).Tables[0];
            Assert.Equal(new[] { "100001", "100001100001" }, new[] { all.Rows[0]["ClassID"], all.Rows[1]["ClassID"] });
            // Listing by a class includes the board and the boards below it: 2 rows for 100001 and
            // 1 for the leaf.
            Assert.Equal(2, mgr.GetListByClass(c.EpId, "100001").Tables[0].Rows.Count);
            Assert.Single(mgr.GetListByClass(c.EpId, "100001100001").Tables[0].Rows);
            // GetList takes a raw where clause; the two-argument overload also takes the column
            // list.
            Assert.Single(mgr.GetList("epId=" + c.EpId + " and ID=" + sport).Tables[0].Rows);
            Assert.Equal("新闻", mgr.GetList("Name", "ID=" + news).Tables[0].Rows[0]["Name"]);
            // For news the only candidate is sport; news itself is not offered.
            DataTable merge = mgr.GetListCanMergeBoard(c.EpId, news).Tables[0];
            Assert.Equal(sport, merge.Rows[0]["ID"]);
            Assert.Single(merge.Rows);
        }

        [Fact]
        public void ThemeListReadsTheThemes()
        {
            // Inserted with no epId, and a fresh company's list still contains it, so the theme
            // list is not filtered by company.
            Company.Scalar("insert into BBS_Theme(Name) values('公告主题')");
            var names = new System.Collections.Generic.List<object>();
            // The reader is disposed by the using block, which closes it after the loop.
            using (IDataReader reader = new BoardManager(new Company().Login).GetListDDL())
            {
                while (reader.Read()) names.Add(reader["Name"]);
            }
            Assert.Contains("公告主题", names);
        }

        [Fact]
        public void BoardReadsGiveTheCompanysBoard()
        {
            var c = new Company();
            int parent = c.Board("技术");
            int child = c.Board("数据库", "100001");
            c.Subject(child, "索引");
            var mgr = new BoardManager(c.Login);
            Board model = mgr.GetModel(child);
            Assert.Equal("数据库", model.Name);
            // ParentID is the parent's ClassID, not its ID, and the first child gets SortNum 1.
            Assert.Equal("100001", model.ParentID);
            Assert.True(model.IsBoard);
            Assert.Equal(1, model.SortNum);
            // Another company's login reads null for the same ID.
            Assert.Null(new BoardManager(new Company().Login).GetModel(child));
            Assert.Equal("技术", mgr.GetBoardNameById(parent));
            Assert.Equal("100001100001", mgr.GetClassIDbyBoardID(c.EpId, child));
            Assert.True(mgr.GetListHasSonByBoard(parent));
            Assert.False(mgr.GetListHasSonByBoard(child));
            // Subjects are counted for the given board only: the parent shows 0 although its child
            // holds one.
            Assert.Equal(1, mgr.TotalSubjectByBoard(child));
            Assert.Equal(0, mgr.TotalSubjectByBoard(parent));
        }

        [Fact]
        public void BoardNameIsTakenWithinTheCompanyOnly()
        {
            var c = new Company();
            c.Board("市场");
            var mgr = new BoardManager(c.Login);
            Assert.True(mgr.CheckName("市场"));
            Assert.False(mgr.CheckName("销售"));
            Assert.True(mgr.IsBoardExists("市场", c.EpId));
            var other = new Company();
            // CheckName looks only in the login's company, and IsBoardExists only in the epId
            // passed.
            Assert.False(new BoardManager(other.Login).CheckName("市场"));
            Assert.False(mgr.IsBoardExists("市场", other.EpId));
        }

        [Fact]
        public void AddBoardTakesTheNextClassIdAndSortNumber()
        {
            var c = new Company();
            var mgr = new BoardManager(c.Login);
            // With no boards under the parent, the highest sort number is 0.
            Assert.Equal(0, mgr.GetMaxSortNumByBoard(""));
            int first = c.Board("一");
            c.Board("二");
            // Two roots 100001 and 100002 exist, so the next root ClassID is 100003; 100001 has no
            // child yet, so its next is 100001100001.
            mgr.GetNewCurrentClassId(c.EpId, c.EmId, "BBS_Board", "", out string classId);
            Assert.Equal("100003", classId);
            mgr.GetNewCurrentClassId(c.EpId, c.EmId, "BBS_Board", "100001", out classId);
            Assert.Equal("100001100001", classId);
            // The third root would get sort number 3.
            Assert.Equal(3, mgr.CreateSortNum(""));
            c.Board("一之一", "100001");
            // Adding a child raises both of the parent's child counters from 0 to 1.
            Assert.Equal(1, mgr.GetModel(first).Child_count);
            Assert.Equal(1, mgr.GetModel(first).Child_number);
        }

        [Fact]
        public void UpdateBoardStoresTheModel()
        {
            var c = new Company();
            int id = c.Board("旧名");
            var mgr = new BoardManager(c.Login);
            Board model = mgr.GetModel(id);
            model.Name = "新名";
            model.Note = "说明";
            model.IsReply = true;
            // Name, Note and IsReply all come back changed after Update.
            mgr.Update(model);
            Board stored = mgr.GetModel(id);
            Assert.Equal("新名", stored.Name);
            Assert.Equal("说明", stored.Note);
            Assert.True(stored.IsReply);
        }

        [Fact]
        public void MergeSameLevelMovesSubjectsAndRenumbersSiblings()
        {
            var c = new Company();
            int a = c.Board("甲");
            int b = c.Board("乙");
            int third = c.Board("丙");
            int subject = c.Subject(b, "迁移");
            var mgr = new BoardManager(c.Login);
            // Merging a board into itself returns false.
            Assert.False(mgr.MergeBoardSameLevel(c.EpId, a, a, "", 0));
            // Merging b (100002) into a deletes b, renumbers the later sibling from 100003 to
            // 100002 and moves b's subject to a.
            Assert.True(mgr.MergeBoardSameLevel(c.EpId, b, a, "", 0));
            Assert.Null(mgr.GetModel(b));
            Assert.Equal("100002", mgr.GetClassIDbyBoardID(c.EpId, third));
            Assert.Equal(a, Company.Scalar("select boardId from BBS_Subject where ID=@id", "id", subject));
        }

        [Fact]
        public void MergeNextLevelMovesTheSubBoards()
        {
            var c = new Company();
            c.Board("甲");
            int b = c.Board("乙");
            int child = c.Board("乙一", "100002");
            var mgr = new BoardManager(c.Login);
            // b moves from root 100002 to be the first child of 100001, so its SortNum becomes 1
            // and its child's ParentID follows to 100001100001.
            Assert.True(mgr.MergeBoardNextLevel(b, "100002", "100001", 0));
            Assert.Equal(1, mgr.GetModel(b).SortNum);
            Assert.Equal("100001100001", mgr.GetModel(child).ParentID);
        }

        [Fact]
        public void DeleteBoardRemovesItsSubBoardsAndSubjects()
        {
            var c = new Company();
            int a = c.Board("甲");
            int b = c.Board("乙");
            int third = c.Board("丙");
            var mgr = new BoardManager(c.Login);
            // Arguments are the parent ClassID ("" for a root) and the board's own ClassID; the
            // sibling after it moves down from 100003 to 100002.
            mgr.DeleteEmptyBoard(c.EpId, b, "", "100002");
            Assert.Null(mgr.GetModel(b));
            Assert.Equal("100002", mgr.GetClassIDbyBoardID(c.EpId, third));

            int empty = c.Board("甲一", "100001");
            int child = c.Board("甲二", "100001");
            // Removing the first child renumbers its sibling from 100001100002 to 100001100001.
            mgr.DeleteEmptyBoard(c.EpId, empty, "100001", "100001100001");
            Assert.Null(mgr.GetModel(empty));
            Assert.Equal("100001100001", mgr.GetClassIDbyBoardID(c.EpId, child));
            c.Subject(child, "帖子");
            // DeleteBoard also removes the sub-board and its subjects, leaving a subject count of
            // 0.
            Assert.True(mgr.DeleteBoard(c.EpId, a, "", "100001"));
            Assert.Null(mgr.GetModel(a));
            Assert.Null(mgr.GetModel(child));
            Assert.Equal(0, mgr.TotalSubjectByBoard(child));
        }

        [Fact]
        public void EmployeeSeesTheBoardsOfHisRoles()
        {
            var c = new Company();
            int shown = c.Board("可见");
            c.Board("不可见");
            // Only the board given to c.Role is listed for the employee; the other board of the
            // company is left out.
            c.Role(shown);
            DataTable boards = new BoardManager(c.Login).GetBoardsByClassID(c.EpId, "", c.EmId).Tables[0];
            Assert.Single(boards.Rows);
            Assert.Equal(shown, boards.Rows[0]["ID"]);
        }

        [Fact]
        public void FavouriteBoardsAreSavedAndOrdered()
        {
            var c = new Company();
            int a = c.Board("甲");
            int b = c.Board("乙");
            // c.Role returns a role id that c.Right then uses for board b.
            int rlId = c.Role(a);
            c.Right(b, rlId);
            var mgr = new BoardManager(c.Login);
            mgr.SaveMyfavorite(c.EpId, c.EmId, new ArrayList { a, b });
            Assert.Equal(2, mgr.GetMyfavorite(c.EmId, c.EpId).Tables[0].Rows.Count);
            // The ID order string "b,a" gives b sortNum 1 and a sortNum 2.
            mgr.UpdateMyfavoriteOrder(c.EmId, b + "," + a);
            Assert.Equal(1, Company.Scalar("select sortNum from ObjectsRelation where objectAtype='bbs' and objectAId=@id", "id", b));
            Assert.Equal(2, Company.Scalar("select sortNum from ObjectsRelation where objectAtype='bbs' and objectAId=@id", "id", a));
            // Saving again with only b replaces the earlier list, leaving one favourite.
            mgr.SaveMyfavorite(c.EpId, c.EmId, new ArrayList { b });
            Assert.Single(mgr.GetMyfavorite(c.EmId, c.EpId).Tables[0].Rows);
        }
    }
}
