/*
 * Tests AttachmentManager against the database: adding attachments, reading them by record and by
 * id, linking uploads saved with object id -1 to a record, and deleting rows and files. xUnit
 * builds a new class instance for each test, so each test gets its own Company c, and the
 * assertions check that reads and deletes stay within the login's company.
 */
using System;
using System.Data;
using System.IO;
using Operation.AttachMent;
using ZalvoLio.Frame.Config;
using Xunit;

namespace Operation.Tests
{
    public class AttachmentTests
    {
        private readonly Company c = new Company();

        /// <summary>
        /// Uses the overload that hands back the new ID; only the file name part of the path is
        /// stored as the name, so "doc/a.txt" gives "a.txt" while filePath keeps "doc/a.txt".
        /// </summary>
        private int Add(string objectId, string filePath)
        {
            new AttachmentManager(c.Login).Add(c.EpId, out int id, DateTime.Now, c.EmId, "client", "client", objectId, Path.GetFileName(filePath), "txt", "1", filePath, "text/plain");
            return id;
        }

        [Fact]
        public void AttachmentsOfARecord()
        {
            var mgr = new AttachmentManager(c.Login);
            int id = Add("7", "doc/a.txt");
            mgr.Add(c.EpId, DateTime.Now, c.EmId, "client", "client", "7", "b.txt", "txt", "2", "doc/b.txt", "text/plain");
            DataTable rows = mgr.GetAttachmentsByObject("client", "7").Tables[0];
            Assert.Equal(2, rows.Rows.Count);
            // The earlier attachment comes first, so the test expects rows in the order they were
            // added.
            Assert.Equal(id, rows.Rows[0]["ID"]);
            // An empty object id matches no attachment of the record type.
            Assert.Empty(mgr.GetAttachmentsByObject("client", "").Tables[0].Rows);
            Assert.Equal("doc/a.txt", mgr.GetAttachmentById(id.ToString()).Tables[0].Rows[0]["filePath"]);
            // A manager logged in for a fresh company gets no row for the same ID, so
            // GetAttachmentById is scoped to the login's company.
            Assert.Empty(new AttachmentManager(new Company().Login).GetAttachmentById(id.ToString()).Tables[0].Rows);
        }

        [Fact]
        public void UploadsAreLinkedToTheirRecord()
        {
            int a = Add("-1", "a.txt");
            int b = Add("-1", "b.txt");
            var other = new Company();
            // Inserted directly under another company's epId with CoObjID -1, to check that
            // linking ignores rows of other companies.
            int foreign = (int)Company.Scalar("insert into AttachInfo(epId,ObjectTable,CoObjID) values(@epId,'client',-1);select SCOPE_IDENTITY()", "epId", other.EpId);
            // The ID list is comma-separated with a trailing comma; only a and b belong to c's
            // company.
            new AttachmentManager(c.Login).UpdateAttachmentOfObject(42, a + "," + b + "," + foreign + ",");
            Assert.Equal(2, new AttachmentManager(c.Login).GetAttachmentsByObject("client", "42").Tables[0].Rows.Count);
            // The foreign row is still unlinked at -1 after the call.
            Assert.Equal(-1, Company.Scalar("select CoObjID from AttachInfo where ID=@id", "id", foreign));
        }

        [Fact]
        public void DeleteAttachments()
        {
            var mgr = new AttachmentManager(c.Login);
            int single = Add("5", "x.txt");
            mgr.Delete(single.ToString());
            Assert.Empty(mgr.GetAttachmentById(single.ToString()).Tables[0].Rows);

            Add("6", "a.doc");
            Add("6", "b.pdf");
            mgr.DeleteFilesByobjectId("client", "6", out string files);
            // File names come back comma-joined with a trailing comma, in the order they were
            // added.
            Assert.Equal("a.doc,b.pdf,", files);
            Assert.Empty(mgr.GetAttachmentsByObject("client", "6").Tables[0].Rows);

            Add("-1", "u1.txt");
            // The first call returns the one unlinked row it clears and the second finds none, so
            // the rows are gone after the first call.
            Assert.Single(mgr.DeleteNotLink("client").Tables[0].Rows);
            Assert.Empty(mgr.DeleteNotLink("client").Tables[0].Rows);
            Add("-1", "u2.txt");
            // Employee id EmId + 1 did not add the upload, so nothing is returned; the real
            // uploader's id returns the u2 row.
            Assert.Empty(mgr.DeleteNotLink("client", c.EpId.ToString(), (c.EmId + 1).ToString()).Tables[0].Rows);
            Assert.Single(mgr.DeleteNotLink("client", c.EpId.ToString(), c.EmId.ToString()).Tables[0].Rows);

            string file = "folder" + c.EpId + "/upload.txt";
            Directory.CreateDirectory(CurConfigInfo.Instance.UploadPath + "folder" + c.EpId);
            File.WriteAllText(CurConfigInfo.Instance.UploadPath + file, "x");
            Add("-1", file);
            // The manager built from a form with objTable "client" returns 0 and removes the
            // upload's file under UploadPath; the login-only manager then returns -1.
            Assert.Equal(0, new AttachmentManager(c.Form("objTable", "client")).DeleteAtt(out string err));
            Assert.False(File.Exists(CurConfigInfo.Instance.UploadPath + file));
            Assert.Equal(-1, mgr.DeleteAtt(out err));
        }
    }
}
