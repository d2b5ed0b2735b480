/*
 * Runs CustomerManager against the database through the Company test helper. Each test adds
 * customers with Add, which posts a form built by Form. It then reads them back through detail,
 * list, export, tree and rights queries and checks the returned rows. xUnit builds a new
 * CustomerTests for every test, so each test gets its own Company c and its own otId/rlId pair
 * from the constructor, and counts such as GetTotalCustomerByEp start at zero. States the manager
 * only reads are inserted directly with Company.Scalar: extension-column settings, bulk client
 * rows, schedule relations, birthdays and right rows.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using Operation.Customer;
using ZalvoLio.Frame.Config;
using Xunit;

namespace Operation.Tests
{
    public class CustomerTests
    {
        /// <summary>
        /// Per-test company; its EpId, EmId, Login and Form feed every manager call below, and the
        /// assertions rely on no other test's customers being visible under this EpId.
        /// </summary>
        private readonly Company c = new Company();
        private readonly int otId;
        /// <summary>
        /// rlId is CustomerTypeRole's return value and otId its out value. Tests pass rlId wherever
        /// a role id is expected and otId as the customer type in forms and imports.
        /// </summary>
        private readonly int rlId;

        /// <summary>
        /// Runs before each test. Every customer added afterwards is typed with otId, and every
        /// list or rights call uses rlId.
        /// </summary>
        public CustomerTests()
        {
            rlId = c.CustomerTypeRole(out otId);
        }

        /// <summary>
        /// Builds an add/update form with a complete default record, then applies overrides. For
        /// example, Form("x", "tel", "021") keeps every default except tel. pairs must hold
        /// key/value pairs; an odd count fails with an index error at pairs[i + 1].
        /// </summary>
        private NameValueCollection Form(string name, params string[] pairs)
        {
            NameValueCollection form = c.Form("name", name, "address", "北京", "postcode", "100000", "homepage", "", "tel", "010-8888", "fax", "",
                "email", "", "industry", "制造", "district", "华北", "personTotal", "20", "fundationDate", "2001-05-01", "salesAmount", "",
                "bank", "", "account", "", "tax", "", "description", "", "note", "", "otId", otId.ToString(), "type", "");
            // The NameValueCollection indexer replaces the value of an existing key, so an
            // override never leaves two values under one key. Keys missing from the defaults, such
            // as extField1, clId or loginId, are added.
            for (int i = 0; i < pairs.Length; i += 2) form[pairs[i]] = pairs[i + 1];
            return form;
        }

        /// <summary>
        /// Adds one customer and fails the test with the manager's error text unless AddCustomer
        /// returns a positive id.
        /// </summary>
        private int Add(string name, params string[] pairs)
        {
            int clId = new CustomerManager(Form(name, pairs)).AddCustomer(out string err);
            Assert.True(clId > 0, err);
            return clId;
        }

        [Fact]
        public void AddCustomerWithItsTypeAndExtraColumns()
        {
            // Marks extField1 as an extension column for this company only. AddCustomer then
            // writes the form's extField1 value, which the detail row must show.
            Company.Scalar("insert into constDefineCusSetting(epId,coTableField,isExt) values(@epId,'extField1',1)", "epId", c.EpId);
            int clId = Add("东方公司", "extField1", "A级");
            DataRow row = new CustomerManager(c.Login).GetDetailbyId(clId).Tables[0].Rows[0];
            Assert.Equal("东方公司", row["clName"]);
            Assert.Equal("000001", row["objectTypeId"]);
            Assert.Equal("A级", row["extField1"]);
            // The form's industry value comes back in column Field2, and emId is the logged-in
            // employee's.
            Assert.Equal("制造", row["Field2"]);
            Assert.Equal(c.EmId, row["emId"]);

            int importId = 0;
            string typeId = "";
            var mgr = new CustomerManager(c.Login);
            // ImportAdd returns true and fills typeId with the type code of otId. That code
            // matches the objectTypeId read above.
            Assert.True(mgr.ImportAdd(ref importId, c.EpId, "西方公司", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", c.EmId, otId, ref typeId));
            Assert.Equal("000001", typeId);
            // Importing the same name a second time returns false. The final count of 3 (two
            // imports tried, one Add) shows that it added no row.
            Assert.False(mgr.ImportAdd(ref importId, c.EpId, "西方公司", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", c.EmId, otId, ref typeId));
            int addId = 0;
            mgr.Add(ref addId, c.EpId, "南方公司", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", c.EmId, otId, ref typeId);
            Assert.Equal(3, mgr.GetTotalCustomerByEp());
        }

        [Fact]
        public void TrialTakesFiftyCustomersACompany()
        {
            // Creates 49 customers in one statement, so the Add below is the 50th and the next one
            // crosses the trial limit.
            Company.Scalar("insert into client(epId,clName) select @epId,'客户'+cast(n as varchar) from generate_series(1,49) n", "epId", c.EpId);
            Add("第五十");
            // Over the limit, AddCustomer returns -1 with the trial message in err. ImportAdd
            // throws a plain Exception instead (Assert.Throws requires that exact type). The count
            // proves neither call added a row.
            Assert.Equal(-1, new CustomerManager(Form("第五十一")).AddCustomer(out string err));
            Assert.Contains("试用版只能添加50个客户", err);
            int clId = 0;
            string typeId = "";
            Assert.Throws<Exception>(() => new CustomerManager(c.Login).ImportAdd(ref clId, c.EpId, "第五十二", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", c.EmId, otId, ref typeId));
            Assert.Equal(50, new CustomerManager(c.Login).GetTotalCustomerByEp());
        }

        [Fact]
        public void UpdateCustomerWritesItsExtraColumns()
        {
            // The extension column must exist before both the add and the update, or extField1
            // would not be written either time.
            Company.Scalar("insert into constDefineCusSetting(epId,coTableField,isExt) values(@epId,'extField1',1)", "epId", c.EpId);
            int clId = Add("旧名", "extField1", "展会");
            // UpdateCustomer returns 0 on success. It finds the row by the form's clId and
            // rewrites the name, the extension column and tel, which lands in column Tel.
            Assert.Equal(0, new CustomerManager(Form("新名", "clId", clId.ToString(), "extField1", "网络", "tel", "021-9999")).UpdateCustomer(out string err));
            DataRow row = new CustomerManager(c.Login).GetDetailbyId(clId).Tables[0].Rows[0];
            Assert.Equal("新名", row["clName"]);
            Assert.Equal("网络", row["extField1"]);
            Assert.Equal("021-9999", row["Tel"]);
        }

        [Fact]
        public void CustomerDetails()
        {
            // With no isShowInAdd settings the column list falls back to "a.*". The two settings
            // below turn it into "a.clName,a.Tel", in insertion order.
            Assert.Equal("a.*", new CustomerManager(c.Login).GetShowInAdd());
            Company.Scalar("insert into constDefineCusSetting(epId,coTableField,isShowInAdd) values(@epId,'clName',1)", "epId", c.EpId);
            Company.Scalar("insert into constDefineCusSetting(epId,coTableField,isShowInAdd) values(@epId,'Tel',1)", "epId", c.EpId);
            Company.Scalar("insert into constDefineCusSetting(epId,coTableField,isExt) values(@epId,'extField1',1)", "epId", c.EpId);
            int clId = Add("详情公司", "tel", "010-5555");
            var mgr = new CustomerManager(c.Login);
            Assert.Equal("a.clName,a.Tel", mgr.GetShowInAdd());
            // The out-parameter overload returns 0 and yields the client row, whose isWatch is 0
            // because nobody watches it yet, plus a table of the company's extension-column
            // settings.
            Assert.Equal(0, new CustomerManager(c.Form("clId", clId.ToString())).GetDetailbyId(out string err, out DataTable dt, out DataTable ext));
            Assert.Equal("详情公司", dt.Rows[0]["clName"]);
            Assert.Equal(0, dt.Rows[0]["isWatch"]);
            Assert.Equal("extField1", ext.Rows[0]["coTableField"]);
            Assert.Equal(1, mgr.GetTotalCustomerByEp());
            // A fragment of the number matches: "5555" finds "010-5555" with count 1. A number
            // that matches nothing returns 0 and leaves dt null.
            Assert.Equal(1, new CustomerManager(c.Form("tel", "5555")).GetClientByTel(out err, out dt));
            Assert.Equal(clId, dt.Rows[0]["clId"]);
            Assert.Equal(0, new CustomerManager(c.Form("tel", "7777")).GetClientByTel(out err, out dt));
            Assert.Null(dt);
        }

        [Fact]
        public void CustomerListIsPagedByAction()
        {
            // GetListByCondition arguments used here: access level, action, EpId, EmId, role, page
            // size, page index, two conditions, order, and total. With no order, the newest
            // customer comes first.
            int own = Add("自己的");
            int other = c.AddEmployee(c.Login + "o");
            // The loginId override makes the other employee the owner, so access level 1 filters
            // this customer out.
            int theirs = Add("别人的", "loginId", other.ToString());
            int hidden = Add("不让看");
            var mgr = new CustomerManager(c.Login);
            // Page size 2 on page 1 gives a total of 3 but only the first page of rows. Its first
            // row is hidden, the last one added.
            DataSet page = mgr.GetListByCondition(0, "", c.EpId, c.EmId, rlId, 2, 1, "", "", "", out int total);
            Assert.Equal(3, total);
            Assert.Equal(hidden, page.Tables[0].Rows[0]["clId"]);
            Assert.Equal("客户", page.Tables[0].Rows[0]["otName"]);
            // Ordering by k.clId puts the oldest customer, own, first.
            page = mgr.GetListByCondition(0, "", c.EpId, c.EmId, rlId, 10, 1, "", "", "k.clId", out total);
            Assert.Equal(own, page.Tables[0].Rows[0]["clId"]);
            // Access level 0 for hidden under this role takes it out of the role's list. The total
            // drops from 3 to 2.
            new CustomerManager(c.Form("clIds", hidden + ",", "rlId", rlId.ToString(), "accessLevel", "0")).SaveCustomerRight(out string err);
            mgr.GetListByCondition(0, "", c.EpId, c.EmId, rlId, 10, 1, "", "", "", out total);
            Assert.Equal(2, total);
            // Level 1 also adds the owner filter, leaving only own. theirs belongs to the other
            // employee, and hidden is already excluded.
            page = mgr.GetListByCondition(1, "", c.EpId, c.EmId, rlId, 10, 1, "", "", "", out total);
            Assert.Equal(own, page.Tables[0].Rows[0]["clId"]);
            Assert.Equal(1, total);
            // Page index 0 returns null with total 0 rather than an empty page.
            Assert.Null(mgr.GetListByCondition(0, "", c.EpId, c.EmId, rlId, 10, 0, "", "", "", out total));
            Assert.Equal(0, total);

            // Watching theirs makes it the only row under the myWatch action.
            new CustomerManager(c.Form("clId", theirs.ToString())).WatchCustomer(out err);
            page = mgr.GetListByCondition(0, "myWatch", c.EpId, c.EmId, rlId, 10, 1, "", "", "", out total);
            Assert.Equal(theirs, page.Tables[0].Rows[0]["clId"]);
            // A schedule row related to own through ObjectsRelation puts own under the today
            // action. The week action counts it as well.
            int schedule = (int)Company.Scalar("insert into schedule(epId) values(@epId);select SCOPE_IDENTITY()", "epId", c.EpId);
            Company.Scalar("insert into ObjectsRelation(epId,objectAId,objectAtype,objectBId,objectBtype) values(@epId,@schedule,'schedule',@own,'client')",
                "epId", c.EpId, "schedule", schedule, "own", own);
            page = mgr.GetListByCondition(0, "today", c.EpId, c.EmId, rlId, 10, 1, "", "", "", out total);
            Assert.Equal(own, page.Tables[0].Rows[0]["clId"]);
            mgr.GetListByCondition(0, "week", c.EpId, c.EmId, rlId, 10, 1, "", "", "", out total);
            Assert.Equal(1, total);
            // A contact whose birthday is tomorrow, 30 years ago, puts theirs under 3dayBirthday
            // as the only match.
            Company.Scalar("insert into linkman(epId,clId,LMName,Birthday) values(@epId,@clId,'寿星',dateadd(day,1,dateadd(year,-30,getdate())))",
                "epId", c.EpId, "clId", theirs);
            page = mgr.GetListByCondition(0, "3dayBirthday", c.EpId, c.EmId, rlId, 10, 1, "", "", "", out total);
            Assert.Equal(theirs, page.Tables[0].Rows[0]["clId"]);
            Assert.Equal(1, total);
        }

        [Fact]
        public void OpAccessLimitsToTheRolesTypesAndOwnCustomers()
        {
            // Level 0 yields only the role's type-prefix condition. Level 1 appends the owner
            // condition a.emId=EmId.
            Assert.Equal("and ( c.objectTypeId like '000001%') ", CustomerManager.GetCustomerOpAccess(c.EpId, c.EmId, 0, c.Login).ToString());
            Assert.Equal("and ( c.objectTypeId like '000001%')  and a.emId=" + c.EmId + " ", CustomerManager.GetCustomerOpAccess(c.EpId, c.EmId, 1, c.Login).ToString());
            // A second Company, whose setup did not go through CustomerTypeRole, gets the
            // objectTypeId='-1' condition instead of a type prefix.
            var stranger = new Company();
            Assert.Equal("and (c.objectTypeId='-1')", CustomerManager.GetCustomerOpAccess(stranger.EpId, stranger.EmId, 0, stranger.Login).ToString());
        }

        [Fact]
        public void ExportCustomers()
        {
            // The export uses Chinese column headers and lists the newest customer first. Page
            // size 1 cuts it to a single row.
            Add("导出一");
            Add("导出二", "industry", "贸易");
            DataTable sheet = new CustomerManager(c.Login).GetToExcelByCustomer(c.EpId, c.EmId, 10, 1, "", "", "").Tables[0];
            Assert.Equal(2, sheet.Rows.Count);
            Assert.Equal("导出二", sheet.Rows[0]["名称"]);
            Assert.Equal("贸易", sheet.Rows[0]["行业"]);
            Assert.Equal("客户", sheet.Rows[0]["类型"]);
            Assert.Single(new CustomerManager(c.Login).GetToExcelByCustomer(c.EpId, c.EmId, 1, 1, "", "", "").Tables[0].Rows);
        }

        [Fact]
        public void DeleteCustomers()
        {
            int a = Add("甲");
            int b = Add("乙");
            int third = Add("丙");
            var mgr = new CustomerManager(c.Login);
            // DeleteCustomer returns 0 and the detail query then finds no row. Deleting the same
            // id again returns -1.
            Assert.Equal(0, new CustomerManager(c.Form("clId", a.ToString())).DeleteCustomer(out string err));
            Assert.Empty(mgr.GetDetailbyId(a).Tables[0].Rows);
            Assert.Equal(-1, new CustomerManager(c.Form("clId", a.ToString())).DeleteCustomer(out err));
            // The form of another company's login cannot delete b; the call returns -1 and b
            // survives for the batch delete.
            Assert.Equal(-1, new CustomerManager(new Company().Form("clId", b.ToString())).DeleteCustomer(out err));
            // clIds is a comma-separated id list. After the batch delete the company has no
            // customers left.
            Assert.Equal(0, new CustomerManager(c.Form("clIds", b + "," + third)).BatchDeleteCustomer(out err));
            Assert.Equal(0, mgr.GetTotalCustomerByEp());
        }

        [Fact]
        public void WatchTogglesTheWatch()
        {
            // Each WatchCustomer call on the same form toggles the watch. The first returns 1 and
            // creates one watcherId relation row; the second returns 0 and removes it.
            int clId = Add("关注");
            var form = c.Form("clId", clId.ToString());
            Assert.Equal(1, new CustomerManager(form).WatchCustomer(out string err));
            Assert.Equal(1, Company.Scalar("select count(*) from ObjectsRelation where objectAtype='watcherId' and objectBId=@clId", "clId", clId));
            Assert.Equal(0, new CustomerManager(form).WatchCustomer(out err));
            Assert.Equal(0, Company.Scalar("select count(*) from ObjectsRelation where objectAtype='watcherId' and objectBId=@clId", "clId", clId));
        }

        [Fact]
        public void CustomerTree()
        {
            // Class ids are 6-digit root codes with children appended as "1" plus 5 digits, for
            // example 000001 → 000001100001.
            int root = Add("总部");
            int branch = Add("分部");
            var mgr = new CustomerManager(c.Login);
            // No customer has a root code yet, so the next root is 000001.
            Assert.Equal("000001", mgr.GetNewRootClassId(c.EpId, c.EmId));
            // Another company's 000005 row must not raise this company's next root code.
            Company.Scalar("insert into client(epId,clName,clTypeId,child_number) values(@epId,'别家','000005',1)", "epId", new Company().EpId);
            Company.Scalar("update client set clTypeId='000001',child_number=1,child_count=1 where clId=@clId", "clId", root);
            Company.Scalar("update client set clTypeId='000001100001',parentTypeId='000001' where clId=@clId", "clId", branch);
            // With 000001100001 already under 000001, the next child id is 000001100002. number
            // and count come back from the parent's child_number and child_count values of 1.
            mgr.GetNewCurrentClassId(c.EpId, c.EmId, "000001", out int number, out int count, out string classId);
            Assert.Equal("000001100002", classId);
            Assert.Equal(1, count);
            Assert.Equal(1, number);
            // Once root has parentTypeId '' it counts as a root, so the next root code rises to
            // 000002.
            Company.Scalar("update client set parentTypeId='' where clId=@clId", "clId", root);
            Assert.Equal("000002", mgr.GetNewRootClassId(c.EpId, c.EmId));
            Assert.Equal(0, new CustomerManager(c.Form("emId", c.EmId.ToString(), "clId", "0")).GetCustomerByParent(out string err, out DataTable dt));
            Assert.Equal("分部", dt.Rows[0]["clName"]);
            // Only roots that have children are returned, so 总部 is the only row and 000001 has
            // none.
            Assert.Equal("总部", Assert.Single(mgr.GetCustomerByHaveChild(c.EpId, c.EmId, "").Tables[0].Select())["text"]);
            Assert.Empty(mgr.GetCustomerByHaveChild(c.EpId, c.EmId, "000001").Tables[0].Rows);
            Assert.Equal("000001100001", mgr.GetCustomerByParent(c.EpId, c.EmId, "000001").Tables[0].Rows[0]["id"]);
            Assert.Equal("000001", Assert.Single(mgr.GetCustomerByParent(c.EpId, c.EmId, "").Tables[0].Select())["id"]);
            Assert.Equal(0, mgr.GetCustomerByParent_Role(c.EpId, rlId, "000001").Tables[0].Rows[0]["isCheck"]);
            Assert.Equal("000001", Assert.Single(mgr.GetCustomerByParent_Role(c.EpId, rlId, "").Tables[0].Select())["id"]);
            Assert.Equal(0, mgr.GetCustomerByParent_EmId(c.EpId, c.EmId, "000001").Tables[0].Rows[0]["isCheck"]);
            Assert.Equal("000001", Assert.Single(mgr.GetCustomerByParent_EmId(c.EpId, c.EmId, "").Tables[0].Select())["id"]);
            Assert.Equal(2, mgr.GetCustomerTreeByEmId(c.EpId, c.EmId).Tables[0].Rows.Count);
            Assert.Equal("000001", mgr.GetAllCustomerTree(c.EpId).Tables[0].Rows[0]["Id"]);
            // No rights were saved for the role, so its customer tree is empty.
            Assert.Empty(mgr.GetCustomerTreeByRlId(c.EpId, rlId).Tables[0].Rows);
            // A root at 000010 makes the next root 000011. The next code is the highest root plus
            // one, not the root count plus one.
            Company.Scalar("insert into client(epId,clName,clTypeId,parentTypeId) values(@epId,'十号','000010','')", "epId", c.EpId);
            Assert.Equal("000011", mgr.GetNewRootClassId(c.EpId, c.EmId));
        }

        [Fact]
        public void CustomerRightsOfARole()
        {
            int clId = Add("授权");
            Company.Scalar("update client set clTypeId='000001100001',parentTypeId='000001' where clId=@clId", "clId", clId);
            var mgr = new CustomerManager(c.Login);
            // Saving with empty lists returns false. A valid employee save returns true, while a
            // non-numeric id such as "x" makes the call return false.
            Assert.False(mgr.SaveRoleRights(c.EpId, "user", 0, new ArrayList(), new ArrayList()));
            Assert.True(mgr.SaveRoleRights(c.EpId, "employee", c.EmId, new ArrayList { clId }, new ArrayList { "000001100001" }));
            Assert.False(mgr.SaveRoleRights(c.EpId, "employee", c.EmId, new ArrayList { "x" }, new ArrayList { "" }));
            // After the employee save, the child class under 000001 reads back as checked for that
            // employee.
            Assert.Equal(1, mgr.GetCustomerByParent_EmId(c.EpId, c.EmId, "000001").Tables[0].Rows[0]["isCheck"]);
            Assert.True(mgr.SaveRoleRights(c.EpId, "user", rlId, new ArrayList { clId }, new ArrayList { "000001" }));
            Assert.Equal(clId, mgr.GetCustomerTreeByRlId(c.EpId, rlId).Tables[0].Rows[0]["clId"]);
            Assert.Equal(1, mgr.GetCustomerByParent_Role(c.EpId, rlId, "000001").Tables[0].Rows[0]["isCheck"]);
            // clIds may carry leading and trailing commas. Access level 2 then lists the client
            // for level 2 and nothing for level 0.
            Assert.Equal(0, new CustomerManager(c.Form("clIds", "," + clId + ",", "rlId", rlId.ToString(), "accessLevel", "2")).SaveCustomerRight(out string err));
            Assert.Equal(clId, mgr.GetLimitRightClient(rlId, 2).Tables[0].Rows[0]["clId"]);
            Assert.Empty(mgr.GetLimitRightClient(rlId, 0).Tables[0].Rows);
            // CheckRightByRlId answers per role: the role that was granted 000001 passes, while
            // rlId + 1 does not.
            Assert.True(mgr.CheckRightByRlId(c.EpId, rlId, "000001"));
            Assert.False(mgr.CheckRightByRlId(c.EpId, rlId + 1, "000001"));
            // Inserts the right row that GetCustomerOpAccess reads, which starts at 0.
            // SaveCustomerOpAccess then changes it to 1.
            Company.Scalar("insert into [right](epId,objectId,flag,rightFlag,rightId) values(@epId,@rlId,1,3,0)", "epId", c.EpId, "rlId", rlId);
            Assert.Equal(0, mgr.GetCustomerOpAccess(rlId));
            mgr.SaveCustomerOpAccess(rlId, 1);
            Assert.Equal(1, mgr.GetCustomerOpAccess(rlId));
            Assert.Equal(0, new CustomerManager(c.Form("emId", c.EmId.ToString())).SaveCustomerType(c.EpId, c.EmId.ToString(), "000001", out err));
        }

        [Fact]
        public void ImportCustomersFromAnExcelSheet()
        {
            // The copy target is UploadPath + file joined as plain strings, so UploadPath must end
            // with a directory separator for the file to land inside it.
            string file = "import" + c.EpId + ".xlsx";
            File.Copy(Path.Combine(AppContext.BaseDirectory, "customers.xlsx"), CurConfigInfo.Instance.UploadPath + file, true);
            new CustomerManager(c.Login).ImportExcel(c.EmId, c.EpId, file, "Sheet1");
            // Ordered by a.clId the oldest import comes first, so row 2 is the last sheet row. Its
            // values come back in the export's Chinese columns.
            DataTable sheet = new CustomerManager(c.Login).GetToExcelByCustomer(c.EpId, c.EmId, 10, 1, "", "", "a.clId").Tables[0];
            Assert.Equal(3, sheet.Rows.Count);
            Assert.Equal(new object[] { "甲公司", "上海", "021-1111", "a@a.cn", "客户", "制造", "20", "2001-01-01", "一" },
                new[] { sheet.Rows[2]["名称"], sheet.Rows[2]["地址"], sheet.Rows[2]["电话"], sheet.Rows[2]["公司邮箱"], sheet.Rows[2]["类型"],
                        sheet.Rows[2]["行业"], sheet.Rows[2]["公司人数"], sheet.Rows[2]["成立时间"], sheet.Rows[2]["备注"] });
            // 3 imported plus 45 inserted gives 48, so another 3-row import would reach 51. It
            // throws, and the count staying 48 shows it added none of the rows.
            Company.Scalar("insert into client(epId,clName) select @epId,'客户'+cast(n as varchar) from generate_series(1,45) n", "epId", c.EpId);
            Assert.ThrowsAny<Exception>(() => new CustomerManager(c.Login).ImportExcel(c.EmId, c.EpId, file, "Sheet1"));
            Assert.Equal(48, new CustomerManager(c.Login).GetTotalCustomerByEp());
        }

        [Fact]
        public void TestProcedureCountsItsRows()
        {
            // One added customer ensures the procedure has at least one row to count. The total it
            // reports must equal the rows it returns.
            Add("计数");
            DataSet ds = new CustomerManager(c.Login).Test(out int total);
            Assert.True(total > 0);
            Assert.Equal(total, ds.Tables[0].Rows.Count);
        }
    }
}
