/*
 * Drives the user-info layer end to end against a fresh Company in each test: it adds employees,
 * creates, renames and deletes roles, attaches roles to employees and toggles a role's share
 * right. Each manager is built in one of two ways. Built from a login, it exposes typed methods.
 * Built from a NameValueCollection form, it exposes methods that report through an out err string
 * and return 0 on success or -1 on failure. Every test then reads back through a login-built
 * manager's Get methods to confirm that the form-driven writes landed.
 */
using System.Collections.Specialized;
using System.Data;
using Operation.UserInfo;
using Xunit;

namespace Operation.Tests
{
    public class UserInfoTests
    {
        [Fact]
        public void AddEmployeeAndListTheCompany()
        {
            var c = new Company();
            var form = new NameValueCollection { { "epId", c.EpId.ToString() }, { "emName", "李四" }, { "Birthday", "1985-06-01" },
                { "isOp", "1" }, { "isAdmin", "0" }, { "UserID", c.Login } };
            Assert.Equal(0, new UserInfoManager(form).AddUser(out string err));
            Assert.Equal("操作成功", err);
            DataTable list = new UserInfoManager(c.Login).GetListByEpId(c.EpId).Tables[0];
            // The company's own login user comes back first and the new employee second, so the
            // list holds exactly these two rows in this order.
            Assert.Equal(new object[] { c.Login, "李四" }, new[] { list.Rows[0]["emName"], list.Rows[1]["emName"] });
            // With an unparseable birthday, AddUser returns -1 and the error prefix instead of
            // throwing.
            form["Birthday"] = "不是日期";
            Assert.Equal(-1, new UserInfoManager(form).AddUser(out err));
            Assert.StartsWith("发生错误！", err);
            // When SaveData fails, err is the error prefix followed directly by the submitted
            // name.
            Assert.Equal(-1, new UserInfoManager(c.Form("name", "王五")).SaveData(out err));
            Assert.Equal("发生错误！王五", err);
        }

        [Fact]
        public void RolesAreAddedRenamedAndDeleted()
        {
            var c = new Company();
            var mgr = new RoleManager(c.Login);
            // The typed Add returns the new role id, so a positive value means the role was
            // created.
            int sales = mgr.Add(c.EpId, "销售");
            Assert.True(sales > 0);
            // The form-driven Add returns 0 rather than an id, so the id is looked up by name on
            // the next line.
            Assert.Equal(0, new RoleManager(c.Form("roleName", "客服")).Add(out string err));
            int service = mgr.GetIdByRlName(c.EpId, "客服");
            // Update keeps the rlId and changes only the name; the lookup by the new name
            // returning the same id confirms this.
            Assert.Equal(0, new RoleManager(c.Form("roleName", "售后", "rlId", service.ToString())).Update(out err));
            Assert.Equal(service, mgr.GetIdByRlName(c.EpId, "售后"));
            Assert.Equal(0, new RoleManager(c.Form("rlId", sales.ToString())).Delete(out err));
            DataTable all = mgr.GetAll(c.EpId).Tables[0];
            // After sales is deleted, only the renamed role remains.
            Assert.Single(all.Rows);
            Assert.Equal("售后", all.Rows[0]["roleName"]);
            Assert.Equal(0, new RoleManager(c.Form("rlId", service.ToString())).Delete(out err));
            Assert.Empty(mgr.GetAll(c.EpId).Tables[0].Rows);
        }

        [Fact]
        public void SaveRoleGivesTheEmployeeTheRole()
        {
            var c = new Company();
            // A single SaveRole call both creates the role named in the form and links emId to it,
            // handing back the new id through rlId.
            Assert.Equal(0, new RoleManager(c.Form("emId", c.EmId.ToString(), "roleName", "经理")).SaveRole(out string err, out int rlId));
            DataTable roles = new RoleManager(c.Login).GetRoleByUser(c.EpId, c.EmId).Tables[0];
            Assert.Single(roles.Rows);
            Assert.Equal(rlId, roles.Rows[0]["rlId"]);
            Assert.Equal("经理", roles.Rows[0]["roleName"]);
        }

        [Fact]
        public void RoleShareRight()
        {
            var c = new Company();
            var mgr = new RoleManager(c.Login);
            // Before any right has been saved, the check reports false for this employee.
            Assert.False(mgr.GetAuditRightByRole(c.EpId, c.EmId));
            // With rlId 0, SaveRoleRight creates the role by name as well as its right row with
            // isShare set to 1.
            Assert.Equal(0, new RoleManager(c.Form("rlId", "0", "emId", c.EmId.ToString(), "roleName", "审核", "isShare", "1")).SaveRoleRight(out string err));
            int rlId = mgr.GetIdByRlName(c.EpId, "审核");
            DataRow right = mgr.GetAuditRight(c.EpId, rlId).Tables[0].Rows[0];
            Assert.Equal(1, right["isShare"]);
            // The employee is added to a newly created, different role, and after that the check
            // reports true.
            new RoleUserManager(c.Login).AddRoleUser(c.EpId, mgr.Add(c.EpId, "普通"), c.EmId.ToString());
            Assert.True(mgr.GetAuditRightByRole(c.EpId, c.EmId));
            string shareId = right["isShareId"].ToString();
            // SaveEditRoleRight needs the existing right row's isShareId; setting isShare to 0
            // makes the check report false again.
            Assert.Equal(0, new RoleManager(c.Form("rlId", rlId.ToString(), "isShareId", shareId, "isShare", "0")).SaveEditRoleRight(out err));
            Assert.Equal(0, mgr.GetAuditRight(c.EpId, rlId).Tables[0].Rows[0]["isShare"]);
            Assert.False(mgr.GetAuditRightByRole(c.EpId, c.EmId));
            // UpdateRoleRight with the same keys sets the flag back to 1.
            Assert.Equal(0, new RoleManager(c.Form("rlId", rlId.ToString(), "isShareId", shareId, "isShare", "1")).UpdateRoleRight(out err));
            Assert.Equal(1, mgr.GetAuditRight(c.EpId, rlId).Tables[0].Rows[0]["isShare"]);
        }

        [Fact]
        public void RoleMembers()
        {
            var c = new Company();
            int other = c.AddEmployee(c.Login + "b");
            int rlId = new RoleManager(c.Login).Add(c.EpId, "组员");
            int second = new RoleManager(c.Login).Add(c.EpId, "组长");
            var mgr = new RoleUserManager(c.Login);
            // Ids are comma-separated, and the trailing comma is accepted; both employees are
            // added.
            Assert.True(mgr.AddRoleUser(c.EpId, rlId, c.EmId + "," + other + ","));
            // A non-numeric id makes the call return false, and the count of 2 shows other was not
            // added twice.
            Assert.False(mgr.AddRoleUser(c.EpId, rlId, other + ",x"));
            Assert.Equal(2, mgr.GetbyRlId(c.EpId, rlId).Tables[0].Rows.Count);
            // Role id 0 is rejected.
            Assert.False(mgr.AddRoleUser(c.EpId, 0, c.EmId.ToString()));
            // UpdateRole replaces the role's members with only other.
            mgr.UpdateRole(c.EpId, rlId, other.ToString());
            Assert.Equal(other, mgr.GetbyRlId(c.EpId, rlId).Tables[0].Rows[0]["emId"]);
            Assert.Single(mgr.GetbyRlId(c.EpId, rlId).Tables[0].Rows);
            // This overload takes all three arguments as ints and puts the company's employee into
            // the second role.
            mgr.AddRoleUser(c.EpId, c.EmId, second);
            // Adding other to the second role through the form also removes other from the first
            // role, which leaves that role empty.
            Assert.Equal(0, new RoleUserManager(c.Form("rlId", second.ToString(), "emId", other.ToString())).AddRoleUser(out string err));
            Assert.Empty(mgr.GetbyRlId(c.EpId, rlId).Tables[0].Rows);
            DataTable all = mgr.GetAll(c.EpId).Tables[0];
            Assert.Equal(2, all.Rows.Count);
            Assert.Equal(second, all.Rows[0]["rlId"]);
            Assert.Equal(2, mgr.GetAllRoleUser(c.EpId).Tables[0].Rows.Count);
        }
    }
}
