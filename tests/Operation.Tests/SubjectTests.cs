/*
 * Checks SubjectManager on forum subjects and replies. Each test creates a Company and builds
 * boards and posts with its helpers: Subject(board, name) makes a top-level subject, and passing a
 * parent id makes a reply, optionally posted by another employee. The tests cover reply notices,
 * detail and paged list queries, edits and counters, per-user status flags, restricted readers,
 * moving, and deleting with attachments, checking rows both through the manager and directly with
 * Company.Scalar.
 */
using System;
using System.Data;
using Operation.AttachMent;
using Operation.BBS;
using Xunit;

namespace Operation.Tests
{
    public class SubjectTests
    {
        [Fact]
        public void ReplyTellsTheAuthorOfTheSubject()
        {
            var c = new Company();
            int board = c.Board("讨论");
            int subject = c.Subject(board, "问题");
            // A top-level subject's ParentID is its own ID, and a reply's ParentID is that
            // subject's ID.
            Assert.Equal(subject, Company.Scalar("select ParentID from BBS_Subject where ID=@id", "id", subject));
            int tom = c.AddEmployee(c.Login + "tom");
            int reply = c.Subject(board, "<b>回答</b>", subject, c.Login + "tom", tom);
            Assert.Equal(subject, Company.Scalar("select ParentID from BBS_Subject where ID=@id", "id", reply));
            // The reply by tom sends the subject's author one message from tom. It holds the board
            // name in 【】, the subject name and the reply text HTML-encoded.
            string notice = (string)Company.Scalar("select content from Msg where receiverId=@emId", "emId", c.EmId);
            Assert.Contains("【讨论】", notice);
            Assert.Contains("问题", notice);
            Assert.Contains("&lt;b&gt;回答&lt;/b&gt;", notice);
            Assert.Equal(tom, Company.Scalar("select senderId from Msg where receiverId=@emId", "emId", c.EmId));
            // The author replying to his own subject sends no message, so the count stays 1.
            c.Subject(board, "补充", subject);
            Assert.Equal(1, Company.Scalar("select count(*) from Msg where receiverId=@emId", "emId", c.EmId));
        }

        [Fact]
        public void SubjectReads()
        {
            var c = new Company();
            int board = c.Board("读帖");
            int subject = c.Subject(board, "主题");
            c.Subject(board, "回复", subject);
            var mgr = new SubjectManager(c.Login);
            // Detail returns the subject together with its reply. Passing a foreign EpId returns
            // nothing.
            Assert.Equal(2, mgr.GetSubjectDetail(subject, c.EpId).Tables[0].Rows.Count);
            Assert.Equal(2, mgr.GetSubjectDetail(subject, board, c.EpId).Tables[0].Rows.Count);
            Assert.Empty(mgr.GetSubjectDetail(subject, board, c.EpId + 1000).Tables[0].Rows);
            Assert.Equal("主题", mgr.GetSubjectByID(subject.ToString(), board.ToString()).Tables[0].Rows[0]["Name"]);
            Assert.Equal(2, mgr.GetSonSubjectByID(subject, board).Tables[0].Rows.Count);
            DataTable byName = mgr.GetSubjectByName("读帖", c.EpId).Tables[0];
            Assert.Single(byName.Rows);
            Assert.Equal("读帖", byName.Rows[0]["boardName"]);
            // Only top-level subjects are listed by board. creatorName1 carries the creator's
            // login.
            DataTable top = mgr.GetSubjectsByBoardID(board, 5).Tables[0];
            Assert.Single(top.Rows);
            Assert.Equal(c.Login, top.Rows[0]["creatorName1"]);
            Assert.Equal(2, mgr.GetSubjectsCount());
        }

        [Fact]
        public void SubjectListIsPagedByCondition()
        {
            var c = new Company();
            int board = c.Board("列表");
            c.Role(board);
            int first = c.Subject(board, "第一");
            int second = c.Subject(board, "第二");
            c.Subject(board, "第二的回复", second);
            var mgr = new SubjectManager(c.Login);
            // Arguments 1 and 2 are page size and page index. The total counts only the two
            // top-level subjects, and page 2 of size 1 holds the older one, 第一.
            DataSet page = mgr.GetListByCondition("", board, c.EpId, c.EmId, 1, 2, "", "", "", out int total);
            Assert.Equal(2, total);
            Assert.Equal(first, page.Tables[0].Rows[0]["ID"]);
            Assert.Equal("列表", page.Tables[0].Rows[0]["boardName"]);
            // The extra condition is raw SQL on alias a. Only the reply matches it.
            mgr.GetListByCondition("search", board, c.EpId, c.EmId, 10, 1, "", "a.Name like '%回复%'", "", out total);
            Assert.Equal(1, total);
            mgr.SetSubjectSatus(first, board, "Favorite", "1", c.EmId);
            // Marking first as Favorite makes it the only row that the f.actionId=3 condition
            // selects.
            page = mgr.GetListByCondition("", board, c.EpId, c.EmId, 10, 1, "", "f.actionId=3", "", out total);
            Assert.Equal(first, page.Tables[0].Rows[0]["ID"]);
            Assert.Equal(1, total);
            // Page index 0 returns null and total 0.
            Assert.Null(mgr.GetListByCondition("", board, c.EpId, c.EmId, 10, 0, "", "", "", out total));
            Assert.Equal(0, total);
        }

        [Fact]
        public void TodayReplyListsTheSubjectsRepliedToToday()
        {
            var c = new Company();
            int board = c.Board("今日");
            c.Role(board, "今日");
            int subject = c.Subject(board, "有回复");
            c.Subject(board, "没有回复");
            c.Subject(board, "回复", subject);
            // The todayReply condition keeps only the subject that received a reply today.
            DataSet page = new SubjectManager(c.Login).GetListByCondition("", board, c.EpId, c.EmId, 10, 1, "", "todayReply", "", out int total);
            Assert.Equal(1, total);
            Assert.Equal(subject, page.Tables[0].Rows[0]["ID"]);
        }

        [Fact]
        public void EditSubject()
        {
            var c = new Company();
            int board = c.Board("编辑");
            int subject = c.Subject(board, "草稿");
            var mgr = new SubjectManager(c.Login);
            // Each UpDateCountNum call adds one, so two calls give 2. UpDateReplyCount also adds
            // one even though the subject has no reply rows.
            mgr.UpDate(board.ToString(), subject.ToString(), "定稿", c.EmId, false, "", "正文", "", 2, "", false);
            mgr.UpDateIsAttach(board.ToString(), subject.ToString(), true);
            mgr.UpDateReplyCount(board.ToString(), subject.ToString());
            mgr.UpDateCountNum(board, subject, c.EmId);
            mgr.UpDateCountNum(board, subject, c.EmId);
            DataRow row = mgr.GetSubjectByID(subject.ToString(), board.ToString()).Tables[0].Rows[0];
            Assert.Equal("定稿", row["Name"]);
            Assert.Equal("正文", row["Content"]);
            Assert.Equal(1, row["IsAttach"]);
            Assert.Equal(1, row["ReplyCount"]);
            Assert.Equal(2, row["CountNum"]);
        }

        [Fact]
        public void SubjectStatesPublicAndPrivate()
        {
            var c = new Company();
            int board = c.Board("状态");
            int subject = c.Subject(board, "置顶");
            var mgr = new SubjectManager(c.Login);
            // IsTop is stored on the subject row itself. Attention is a per-employee mark that
            // GetSubjectStatus reads under type 1, starting at 0.
            mgr.SetSubjectSatus(subject, board, "IsTop", "1", c.EmId);
            Assert.Equal(1, mgr.GetSubjectByID(subject.ToString(), board.ToString()).Tables[0].Rows[0]["IsTop"]);
            Assert.Equal(0, mgr.GetSubjectStatus(subject, board, 1, c.EmId));
            mgr.SetSubjectSatus(subject, board, "Attention", "1", c.EmId);
            int mark = mgr.GetSubjectStatus(subject, board, 1, c.EmId);
            Assert.True(mark > 0);
            // The Attention mark does not show under type 3, and setting it to "0" clears type 1
            // again.
            Assert.Equal(0, mgr.GetSubjectStatus(subject, board, 3, c.EmId));
            mgr.SetSubjectSatus(subject, board, "Attention", "0", c.EmId);
            Assert.Equal(0, mgr.GetSubjectStatus(subject, board, 1, c.EmId));
        }

        [Fact]
        public void OnlyTheListedUsersMayLook()
        {
            var c = new Company();
            int board = c.Board("限制");
            int reader = c.AddEmployee(c.Login + "r");
            // limitLook is a comma-terminated id list. Only listed employees can look, so the
            // author, who is not listed, is refused.
            int subject = c.Subject(board, "机密", limitLook: reader + ",");
            var mgr = new SubjectManager(c.Login);
            Assert.True(mgr.canLook(subject, reader));
            Assert.False(mgr.canLook(subject, c.EmId));
            DataTable users = mgr.GetLimitLookUsers(subject).Tables[0];
            Assert.Single(users.Rows);
            Assert.Equal(c.Login + "r", users.Rows[0]["UserName"]);
        }

        [Fact]
        public void MoveSubjectToAnotherBoard()
        {
            var c = new Company();
            int from = c.Board("源");
            int to = c.Board("目标");
            int subject = c.Subject(from, "搬家");
            c.Subject(from, "跟帖", subject);
            var mgr = new SubjectManager(c.Login);
            // MoveSubjects returns 2 for the subject plus its reply, and the detail query then
            // finds both under the target board.
            Assert.Equal(2, mgr.MoveSubjects(subject, from, to));
            Assert.Single(mgr.GetSubjectByID(subject.ToString(), to.ToString()).Tables[0].Rows);
            Assert.Equal(2, mgr.GetSubjectDetail(subject, to, c.EpId).Tables[0].Rows.Count);
            // A call from another company's login moves nothing and returns 0.
            Assert.Equal(0, new SubjectManager(new Company().Login).MoveSubjects(subject, to, from));
        }

        [Fact]
        public void DeleteSubjectWithRepliesAndAttachments()
        {
            var c = new Company();
            int board = c.Board("删除");
            int subject = c.Subject(board, "旧帖");
            int reply = c.Subject(board, "旧回复", subject);
            var att = new AttachmentManager(c.Login);
            // The attachment hangs on the reply, so deleting the parent subject must also remove
            // the attachments of its replies.
            att.Add(c.EpId, DateTime.Now, c.EmId, "bbs", "BBS_Subject", reply.ToString(), "a.doc", "doc", "10", "bbs/a.doc", "text/plain");
            var mgr = new SubjectManager(c.Login);
            mgr.Delete(subject, board, out string files, att);
            Assert.Empty(mgr.GetSonSubjectByID(subject, board).Tables[0].Rows);
            Assert.Empty(att.GetAttachmentsByObject("BBS_Subject", reply.ToString()).Tables[0].Rows);
            int single = c.Subject(board, "单帖");
            // A subject whose ParentID is 0 instead of its own ID is still removed by Delete.
            Company.Scalar("update BBS_Subject set ParentID=0 where ID=@id", "id", single);
            mgr.Delete(single, board, out files, att);
            Assert.Empty(mgr.GetSubjectByID(single.ToString(), board.ToString()).Tables[0].Rows);
        }
    }
}
