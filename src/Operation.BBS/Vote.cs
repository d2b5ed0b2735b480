/*
 * Checks whether a user may vote or has voted on a forum subject, reads a subject's options and
 * totals, and records votes through a stored procedure. Subject rows live in per-board tables
 * named BBS_Subject_ plus the board ID, so boardID selects the table to query.
 */
using System.Data;
using System.Collections.Specialized;
using System.Data.SqlClient;
using Operation.Dal;

namespace Operation.BBS
{
	/// <summary>
	/// [投票]数据层
	/// </summary>
	public class Vote : DB
	{

		NameValueCollection m_datas;

		public Vote(string UserID)
			: base(UserID)
		{ 
		}

		public Vote(NameValueCollection datas):base( datas["UserID"])
		{
			m_datas = datas;
		}

		#region  BasicMethod


		/// <summary>
		/// 是否可以参加投票
		/// </summary>
		public bool IsVoteAccess(int userID,int subjectID,int boardID)
		{
			// Voting is allowed only when BBS_VoteAccess holds a row for this subject and voter.
			if(DBConnection.ExecuteScalar(CommandType.Text,"select a.ID from BBS_Subject_" + boardID + " a,BBS_VoteAccess b"
							+ " where a.ID=b.subjectID and a.ID=" + subjectID + " and VoterID=" + userID) != null)
			{
				return true;
			}
			else
			{
				return false;
			}
		}


		/// <summary>
		/// 是否进行过投票
		/// </summary>
		public bool IsVote(int userID,int subjectID)
		{
			if(DBConnection.ExecuteScalar(CommandType.Text,"select ID from BBS_VoteInfo  where subjectID=" + subjectID + " and VoterID=" + userID) != null)
			{
				return true;
			}
			else
			{
				return false;
			}
		}


		/// <summary>
		/// 获取投票结果
		/// </summary>
		public DataSet GetVoteReSult(int subjectID)
		{
			// The subquery repeats the sum over all options on every row, so each option can be
			// set against the total.
			return DBConnection.ExecuteDataSet(CommandType.Text,"select ID, OptionTitle,VoteCount,(select sum(voteCount) from BBS_Vote"
											+ " where SubjectID=" + subjectID + ") as total from BBS_Vote"
											+ " where SubjectID=" + subjectID + " order by ID");
		}


		/// <summary>
		/// 获取[投票设置]用于参加投票页面
		/// </summary>
		public DataSet GetVoteSet(int subjectID,int boardID)
		{
			return DBConnection.ExecuteDataSet(CommandType.Text,"select ID,Result,VoteOption,IsVoteEnd,IsVoteAccess"
							+ " from BBS_Subject_" + boardID + " where ID=" + subjectID);
		}


		/// <summary>
		/// 投票
		/// </summary>
		public void PutVote(int subjectID,int voterID,string[] bbsVoteID)
		{
			string strBBSVoteID=string.Join(",",bbsVoteID);
			// Several IDs get a trailing comma: "4","9" become "4,9,", while a single "4" stays
			// "4" and an empty array gives "".
			if (bbsVoteID.Length > 1)
			{
				strBBSVoteID = strBBSVoteID + ",";
			}

			DBConnection.ExecuteNonQuery("spBBS_PutVote",subjectID,voterID,strBBSVoteID);
		}


		#endregion  BasicMethod
	}
}
