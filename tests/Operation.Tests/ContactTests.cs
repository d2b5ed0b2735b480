/*
 * Tests LinkManManager on contacts (linkman rows) of customers (client rows), and NoteManager on
 * customer notes. Customer inserts client rows directly, and Form builds a full contact form from
 * c.Form with default values that the extra pairs override. Managers are built from a form to add,
 * update or delete and from the login alone to read and list; the write methods return 0 on
 * success and -1 with an error text. The assertions check paging totals, filters, quoting in
 * GetWhereSql and that rows of another company stay out of c's lists.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using Operation.Customer;
using Xunit;

namespace Operation.Tests
{
    public class ContactTests
    {
        private readonly Company c = new Company();

        /// <summary>
        /// Inserts a customer for c's company and employee with postCode 100000, returning its new
        /// clId; the cast expects Scalar to give an int.
        /// </summary>
        private int Customer(string name)
        {
            return (int)Company.Scalar("insert into client(epId,clName,postCode,address,emId) values(@epId,@name,'100000','北京',@emId);select SCOPE_IDENTITY()",
                "epId", c.EpId, "name", name, "emId", c.EmId);
        }

        /// <summary>
        /// Extra arguments alternate key and value and overwrite the defaults, e.g. ("birthday",
        /// "") clears the birthday; an odd count throws at pairs[i + 1].
        /// </summary>
        private NameValueCollection Form(int clId, string name, params string[] pairs)
        {
            NameValueCollection form = c.Form("clId", clId.ToString(), "name", name, "duty", "经理", "sex1", "1", "tel", "010-1234", "mobile", "13900000000",
                "email", "", "msn", "", "qq", "", "birthday", "1980-03-02", "note", "");
            for (int i = 0; i < pairs.Length; i += 2) form[pairs[i]] = pairs[i + 1];
            return form;
        }

        /// <summary>
        /// The new lmId is read back as the company's highest lmId, so this expects no other
        /// contact to be added to the company at the same time.
        /// </summary>
        private int Add(int clId, string name)
        {
            Assert.Equal(0, new LinkManManager(Form(clId, name)).Add(out string err));
            return (int)Company.Scalar("select max(lmId) from linkman where epId=@epId", "epId", c.EpId);
        }

        [Fact]
        public void ContactsAreAddedUpdatedAndDeleted()
        {
            int clId = Customer("联系公司");
            int lmId = Add(clId, "张三");
            var mgr = new LinkManManager(c.Login);
            DataRow row = mgr.GetDetailbyId(lmId).Tables[0].Rows[0];
            // The sex1 value "1" is stored as Sex 1 and the birthday text "1980-03-02" as a date.
            Assert.Equal(new object[] { "张三", 1, new DateTime(1980, 3, 2), clId }, new[] { row["LMName"], row["Sex"], row["Birthday"], row["clId"] });
            // An empty birthday on update stores DBNull.
            Assert.Equal(0, new LinkManManager(Form(clId, "张三丰", "lmId", lmId.ToString(), "birthday", "")).Update(out string err));
            row = mgr.GetDetailbyId(lmId).Tables[0].Rows[0];
            Assert.Equal("张三丰", row["LMName"]);
            Assert.Equal(DBNull.Value, row["Birthday"]);
            // AddForTel reads its own l-prefixed field names instead of the ones Form sets.
            var tel = c.Form("lName", "李四", "lDuty", "", "lSex1", "0", "lTel", "", "lMobile", "13700000000", "lEmail", "", "lMsn", "", "lqq", "",
                "lBirthday", "", "lNote", "");
            Assert.Equal(0, new LinkManManager(tel).AddForTel(clId, out err));
            // A name of only a space is rejected with -1 and the missing-name message, so only 张三丰
            // and 李四 remain for the customer.
            tel["lName"] = " ";
            Assert.Equal(-1, new LinkManManager(tel).AddForTel(clId, out err));
            Assert.Equal("没有填写姓名", err);
            Assert.Equal(2, Company.Scalar("select count(*) from linkman where clId=@clId", "clId", clId));
            Assert.Equal(0, new LinkManManager(c.Form("lmId", lmId.ToString())).Delete(out err));
            Assert.Empty(mgr.GetDetailbyId(lmId).Tables[0].Rows);
        }

        [Fact]
        public void ContactLists()
        {
            int a = Customer("甲公司");
            int b = Customer("乙公司" + c.EpId);
            Add(a, "张三");
            Add(a, "李四");
            int wang = Add(b, "王五");
            // This contact names another company's epId in the form and does not count in c's
            // totals below.
            new LinkManManager(Form(b, "张三", "epId", new Company().EpId.ToString())).Add(out string err);
            var mgr = new LinkManManager(c.Login);
            // The total counts all 3 contacts of the company while the page holds 2; the last one
            // added comes first.
            DataSet page = mgr.GetListByCondition(c.EpId, 0, 0, 2, 1, "", "", out int total);
            Assert.Equal(3, total);
            Assert.Equal(wang, page.Tables[0].Rows[0]["lmId"]);
            mgr.GetListByCondition(c.EpId, b, 0, 10, 1, "", "a.Duty='经理'", out total);
            Assert.Equal(1, total);
            // Page number 0 gives null instead of an empty set.
            Assert.Null(mgr.GetListByCondition(c.EpId, a, 0, 10, 0, "", "", out total));

            // Birthday comes back as text without zero padding, "1980-3-2", together with the
            // customer's name.
            page = mgr.GetListByCondition("乙公司" + c.EpId, "", "", "", "", "", "", "", "", "1980-01-01", "1980-12-31", 10, 1, out total);
            Assert.Equal(1, total);
            Assert.Equal("1980-3-2", page.Tables[0].Rows[0]["Birthday"]);
            Assert.Equal("乙公司" + c.EpId, page.Tables[0].Rows[0]["CLName"]);
            // The sex filter "0" excludes the one contact, which has Sex 1.
            mgr.GetListByCondition("乙公司" + c.EpId, "", "", "0", "", "", "", "", "", "1980-01-01", "1980-12-31", 10, 1, out total);
            Assert.Equal(0, total);
            DataTable sms = mgr.GetListByCondition("", "张", "", "1", "", "", "", "", "", "1980-01-01", "1980-12-31", "1").Tables[0];
            Assert.Equal("13900000000", sms.Rows[0]["Mobile"]);
            Assert.Single(sms.Rows);
            // Single quotes in the value are doubled, so O'Neil becomes O''Neil inside like
            // '%...%'.
            Assert.Equal("where a.LMName like '%O''Neil%'", mgr.GetWhereSql("", "LMName", "O'Neil"));
            // An existing where clause is extended with "and"; an empty value leaves it unchanged.
            Assert.Equal("where x and a.QQ like '%1%'", mgr.GetWhereSql("where x", "QQ", "1"));
            Assert.Equal("where x", mgr.GetWhereSql("where x", "QQ", ""));
        }

        [Fact]
        public void ContactListOfTheCustomerTypesTheRoleMayUse()
        {
            int clId = Customer("类型公司");
            Add(clId, "赵六");
            Add(Customer("无类型公司"), "钱七");
            // Only this customer gets the type code, and only its contact is listed, with the type
            // name.
            Company.Scalar("update client set objectTypeId='000001' where clId=@clId", "clId", clId);
            c.CustomerTypeRole(out int otId);
            DataSet page = new LinkManManager(c.Login).GetListByConditionType(0, c.EpId, 0, 0, 10, 1, "", "", out int total);
            Assert.Equal(1, total);
            Assert.Equal("赵六", page.Tables[0].Rows[0]["LMName"]);
            Assert.Equal("客户", page.Tables[0].Rows[0]["otName"]);
        }

        [Fact]
        public void MailLabelsOfTheCustomers()
        {
            int a = Customer("甲");
            int b = Customer("乙");
            Add(a, "张三");
            Add(a, "李四");
            Add(b, "王五");
            // The non-numeric "x" in the ID list is skipped; one row comes back per customer, with
            // b first.
            DataTable labels = new LinkManManager(c.Login).GetListByPrintMail(c.EpId, a + "," + b + ",x").Tables[0];
            Assert.Equal(2, labels.Rows.Count);
            Assert.Equal(new object[] { b, "乙", "100000" }, new[] { labels.Rows[0]["clId"], labels.Rows[0]["clName"], labels.Rows[0]["postCode"] });
            // A list with no IDs gives null.
            Assert.Null(new LinkManManager(c.Login).GetListByPrintMail(c.EpId, ","));
        }

        [Fact]
        public void Notes()
        {
            int clId = Customer("笔记公司");
            Assert.Equal(0, new NoteManager(c.Form("clId", clId.ToString(), "title", "拜访", "content", "谈了价格")).Add(out string err));
            // A note for the same customer from another company is not counted, so the total stays
            // 1.
            new NoteManager(new Company().Form("clId", clId.ToString(), "title", "别家", "content", "")).Add(out err);
            DataSet page = new NoteManager(c.Login).GetListByCondition(c.EpId, c.EmId, clId, 10, 1, "", "", "", out int total);
            Assert.Equal(1, total);
            // creatorName holds the login name of the note's author.
            Assert.Equal(c.Login, page.Tables[0].Rows[0]["creatorName"]);
            string nId = page.Tables[0].Rows[0]["nId"].ToString();
            Assert.Equal(0, new NoteManager(c.Form("nId", nId, "clId", clId.ToString(), "title", "再访", "content", "签约")).Update(out err));
            Assert.Equal(0, new NoteManager(c.Form("nId", nId)).GetNoteById(out err, out DataTable dt));
            Assert.Equal("再访", dt.Rows[0]["title"]);
            // Update sets modifyDate to today's date with no time part.
            Assert.Equal(DateTime.Today, dt.Rows[0]["modifyDate"]);
            Assert.Equal(0, new NoteManager(c.Form("nId", nId)).Delete(out err));
            new NoteManager(c.Form("nId", nId)).GetNoteById(out err, out dt);
            Assert.Empty(dt.Rows);
            // As with contacts, page number 0 gives null.
            Assert.Null(new NoteManager(c.Login).GetListByCondition(c.EpId, c.EmId, clId, 10, 0, "", "", "", out total));
        }
    }
}
