/*
 * Keeps attachment records in the AttachInfo table, with every query filtered by the EpId
 * inherited from DB so each call only sees one enterprise's rows. An attachment is stored with
 * CoObjID -1 until UpdateAttachmentOfObject links it to an owning object. DeleteNotLink and
 * DeleteAtt clear out rows still at -1, and DeleteAtt also removes their files under
 * AbsUploadPath. DeleteAtt reads the object table name from the collection given to the second
 * constructor, so it needs an instance built that way.
 */
using System;
using System.Collections.Specialized;
using System.Text;
using System.Data;
using ZalvoLio.Frame.Data;
using Operation.Dal;
using System.Data.Common;

namespace Operation.AttachMent
{
    public class AttachmentManager : DB
    {
        /// <summary>
        /// Request values passed to the collection constructor. It stays null when the UserID
        /// constructor is used, and DeleteAtt reads "objTable" from it.
        /// </summary>
        private NameValueCollection m_datas;

        public AttachmentManager(string UserID) : base(UserID) { }

        /// <summary>
        /// The "UserID" entry of the collection becomes the user passed to the DB base, and the
        /// whole collection is kept for DeleteAtt.
        /// </summary>
        public AttachmentManager(NameValueCollection datas) : base(datas["UserID"])
        {
            m_datas = datas;
        }

        /// <summary>
        /// Returns the unlinked rows this user created for objtable, then deletes them. The select
        /// runs first, so the returned DataSet holds the rows that were deleted, and callers can
        /// use it to find the files to remove.
        /// </summary>
        public DataSet DeleteNotLink(string objtable)
        {
            DbCommand selectCmd = DBConnection.GetSqlStringCommand("select * from AttachInfo where ObjectTable=@ObjectTable and CoObjID=-1 and epId=@EpId and creatorId=@CreatorId");
            DBConnection.AddInParameter(selectCmd, "ObjectTable", DbType.AnsiString, objtable);
            DBConnection.AddInParameter(selectCmd, "EpId", DbType.Int32, this.EpId);
            DBConnection.AddInParameter(selectCmd, "CreatorId", DbType.Int32, this.LoginId);
            DataSet ObjAttachesDs = DBConnection.ExecuteDataSet(selectCmd);
            DbCommand deleteCmd = DBConnection.GetSqlStringCommand("delete from AttachInfo where ObjectTable=@ObjectTable and CoObjID=-1 and epId=@EpId and creatorId=@CreatorId");
            DBConnection.AddInParameter(deleteCmd, "ObjectTable", DbType.AnsiString, objtable);
            DBConnection.AddInParameter(deleteCmd, "EpId", DbType.Int32, this.EpId);
            DBConnection.AddInParameter(deleteCmd, "CreatorId", DbType.Int32, this.LoginId);
            DBConnection.ExecuteNonQuery(deleteCmd);
            return ObjAttachesDs;

        }

        /// <summary>
        /// Same select-then-delete as the overload above, but the enterprise and creator come from
        /// the arguments instead of the logged-in EpId and LoginId. The string values are bound as
        /// Int32 parameters.
        /// </summary>
        public DataSet DeleteNotLink(string objtable, string epId, string emId)
        {
            DbCommand selectCmd = DBConnection.GetSqlStringCommand("select * from AttachInfo where ObjectTable=@ObjectTable and CoObjID=-1 and epId=@EpId and creatorId=@CreatorId");
            DBConnection.AddInParameter(selectCmd, "ObjectTable", DbType.AnsiString, objtable);
            DBConnection.AddInParameter(selectCmd, "EpId", DbType.Int32, epId);
            DBConnection.AddInParameter(selectCmd, "CreatorId", DbType.Int32, emId);
            DataSet ObjAttachesDs = DBConnection.ExecuteDataSet(selectCmd);
            DbCommand deleteCmd = DBConnection.GetSqlStringCommand("delete from AttachInfo where ObjectTable=@ObjectTable and CoObjID=-1 and epId=@EpId and creatorId=@CreatorId");
            DBConnection.AddInParameter(deleteCmd, "ObjectTable", DbType.AnsiString, objtable);
            DBConnection.AddInParameter(deleteCmd, "EpId", DbType.Int32, epId);
            DBConnection.AddInParameter(deleteCmd, "CreatorId", DbType.Int32, emId);
            DBConnection.ExecuteNonQuery(deleteCmd);
            return ObjAttachesDs;
        }


        /// <summary>
        /// An empty or null objectId leaves coObjId null, so the CoObjID parameter is bound as null
        /// rather than a number. A non-numeric objectId throws FormatException from
        /// Convert.ToInt32.
        /// </summary>
        public DataSet GetAttachmentsByObject(string objectName, string objectId)
        {
            int? coObjId = null;
            if (!string.IsNullOrEmpty(objectId))
            {
                coObjId = Convert.ToInt32(objectId);
            }
            StringBuilder ls_Sql = new StringBuilder();
            ls_Sql.Append("select * from AttachInfo where ObjectTable=@ObjectTable and CoObjID=@CoObjID and epId=@EpId");
            DbCommand dc = DBConnection.GetSqlStringCommand(ls_Sql.ToString());
            DBConnection.AddInParameter(dc, "EpID", DbType.Int32, EpId);
            DBConnection.AddInParameter(dc, "ObjectTable", DbType.AnsiString, objectName);
            DBConnection.AddInParameter(dc, "CoObjID", DbType.Int32, coObjId);
            return DBConnection.ExecuteDataSet(dc);
        }

        /// <param name="tableName">对象的源表名</param>
        public void Add(int epId, DateTime createTime, int creatorID, string coObj, string tableName, string objectId,
            string fileName, string fileType, string fileSize, string filePath, string contentType)
        {
            try
            {
                // The arguments are passed positionally to the stored procedure, so their order
                // must match its parameter list.
                DBConnection.ExecuteNonQuery("spCRM_AddAttachInfo", epId, createTime, creatorID, coObj, tableName, objectId,
                    fileName, fileType, fileSize, filePath, contentType);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void Add(int epId, out int id, DateTime createTime, int creatorID, string coObj, string tableName, string objectId,
            string fileName, string fileType, string fileSize, string filePath, string contentType)
        {
            try
            {
                // The id is the first column of the first row the procedure returns. If it returns
                // no value, Convert.ToInt32(null) gives 0.
                id = Convert.ToInt32(DBConnection.ExecuteScalar("spCRM_AddAttachInfo", epId, createTime, creatorID, coObj, tableName,
                    objectId, fileName, fileType, fileSize, filePath, contentType));
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// File paths are read before the stored procedure runs, because afterwards the rows may be
        /// gone. No files are removed here; the caller gets the path list.
        /// </summary>
        public void DeleteFilesByobjectId(string tabName, string objectId, out string attFiles)
        {
            try
            {
                DataSet dsAtt = GetAttachmentsByObject(tabName, objectId);
                attFiles = "";
                foreach (DataRow drAtt in dsAtt.Tables[0].Rows)
                {
                    // Each path is followed by a comma, so rows "a.txt" and "b.doc" give
                    // "a.txt,b.doc," with a trailing separator.
                    attFiles += drAtt["FilePath"] + ",";
                }
                DBConnection.ExecuteNonQuery("spCRM_DeleteAttachments", tabName, objectId, EpId);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void Delete(string id)
        {
            try
            {
                StringBuilder ls_Sql = new StringBuilder();
                // Matching on epId as well as ID means an id belonging to another enterprise
                // deletes nothing.
                ls_Sql.Append("delete from AttachInfo where ID=@id and epId=@epId");
                DbCommand dc = DBConnection.GetSqlStringCommand(ls_Sql.ToString());
                DBConnection.AddInParameter(dc, "epId", DbType.Int32, this.EpId);
                DBConnection.AddInParameter(dc, "id", DbType.Int32, id);
                DBConnection.ExecuteNonQuery(dc);

            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
        /// <summary>
        /// Returns 0 with a success message, or -1 with the exception text in strErr. If this
        /// instance was built with only a UserID, reading m_datas throws inside the try, so the
        /// call returns -1.
        /// </summary>
        public int DeleteAtt(out string strErr)
        {
            try
            {
                string objTable = m_datas["objTable"];

                // Rows leave the database before any file is touched. If a file delete then fails,
                // its row is already gone and the loop stops at that file.
                DataSet ObjAttachesDs = this.DeleteNotLink(objTable);
                string att_file = "";
                System.IO.FileInfo fi = null;
                if (ObjAttachesDs.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < ObjAttachesDs.Tables[0].Rows.Count; i++)
                    {
                        att_file = ObjAttachesDs.Tables[0].Rows[i]["filePath"].ToString();
                        // Rows with an empty path have no file on disk to remove, so they are
                        // skipped.
                        if (att_file != "")
                        {
                            // Stored paths use forward slashes. They are turned into the system's
                            // directory separator and appended to AbsUploadPath, so on Windows
                            // "doc/a.txt" becomes AbsUploadPath + "doc\a.txt".
                            fi = new System.IO.FileInfo(this.AbsUploadPath + att_file.Replace('/', System.IO.Path.DirectorySeparatorChar));
                            // Files that are already missing are passed over, so a stale path does
                            // not turn the whole call into an error.
                            if (fi.Exists)
                            {
                                fi.Delete();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                strErr = "发生错误！" + ex.Message;
                return -1;
            }
            strErr = "操作成功";
            return 0;
        }
        /// <summary>
        /// Convert.ToInt32 throws on a non-numeric id, while a null id becomes 0. The epid filter
        /// keeps other enterprises' rows out of the result.
        /// </summary>
        public DataSet GetAttachmentById(string id)
        {
            StringBuilder ls_Sql = new StringBuilder();
            ls_Sql.Append("select * from attachinfo where id=@id and epid=@epid ");
            DbCommand dc = DBConnection.GetSqlStringCommand(ls_Sql.ToString());
            DBConnection.AddInParameter(dc, "id", DbType.Int32, Convert.ToInt32(id));
            DBConnection.AddInParameter(dc, "epid", DbType.Int32, this.EpId);
            return DBConnection.ExecuteDataSet(dc);

        }

        public void UpdateAttachmentOfObject(int newObjId, string attachIds)
        {
            try
            {
                // Empty pieces from the split are skipped, so "3,7," updates rows 3 and 7 only.
                // Each id runs as its own command outside any transaction, so an exception part
                // way through leaves the earlier rows already linked.
                string[] attachids = attachIds.Split(',');
                foreach (string id in attachids)
                {
                    if (id != "")
                    {
                        // The epId condition keeps ids from other enterprises from being relinked.
                        DbCommand dc = DBConnection.GetSqlStringCommand("update AttachInfo set CoObjID=@CoObjID where ID=@id and epId=@epId");
                        DBConnection.AddInParameter(dc, "CoObjID", DbType.Int32, newObjId);
                        DBConnection.AddInParameter(dc, "id", DbType.Int32, id);
                        DBConnection.AddInParameter(dc, "epId", DbType.Int32, this.EpId);
                        DBConnection.ExecuteNonQuery(dc);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

    }

}
