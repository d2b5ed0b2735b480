/*
 * Covers voting on a board subject. A subject is posted with vote settings and one permitted
 * voter, and then Vote reads the settings, checks access, records one ballot and tallies the
 * results per option.
 */
using System;
using System.Data;
using Operation.BBS;
using Xunit;

namespace Operation.Tests
{
    public class VoteTests
    {
        [Fact]
        public void VoteOnASubject()
        {
            var c = new Company();
            int board = c.Board("投票");
            int voter = c.AddEmployee(c.Login + "v");
            // The options are given as the pipe-separated "甲|乙", the comma-separated voter list
            // names only voter, and 2 and 1 come back as Result and VoteOption.
            new SubjectManager(c.Login).Add(out int subject, board.ToString(), c.EpId, c.EmId, c.Login, "127.0.0.1", 0, "选哪个", false, DateTime.Now, "",
                "请投票", "", true, 2, 1, "甲|乙", true, voter + ",", DateTime.Now.AddDays(7), false, 0, 0, "");
            var vote = new Vote(c.Login);
            DataRow set = vote.GetVoteSet(subject, board).Tables[0].Rows[0];
            Assert.Equal(2, set["Result"]);
            Assert.Equal(1, set["VoteOption"]);
            // Only the listed employee may vote, so the poster is refused.
            Assert.True(vote.IsVoteAccess(voter, subject, board));
            Assert.False(vote.IsVoteAccess(c.EmId, subject, board));
            Assert.False(vote.IsVote(voter, subject));
            DataTable options = vote.GetVoteReSult(subject).Tables[0];
            // One ballot is cast for the second option, identified by its ID.
            vote.PutVote(subject, voter, new[] { options.Rows[1]["ID"].ToString() });
            Assert.True(vote.IsVote(voter, subject));
            options = vote.GetVoteReSult(subject).Tables[0];
            Assert.Equal("甲", options.Rows[0]["OptionTitle"]);
            Assert.Equal(0, options.Rows[0]["VoteCount"]);
            Assert.Equal(1, options.Rows[1]["VoteCount"]);
            // total comes back as a long, hence the 1L.
            Assert.Equal(1L, options.Rows[1]["total"]);
        }
    }
}
