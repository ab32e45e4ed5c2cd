/*
 * Builds the role's navigation menu as JSON. It loads the functions the current role is granted
 * and removes a set of function IDs chosen by the session's MultiVersion_Type. It then skips one
 * of two member modules depending on a system setting. The remaining rows are grouped into
 * modules, then function groups, then a two-level function list, and the result is serialized. The
 * remaining actions are placeholders.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.Http;
using Newtonsoft.Json;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Global;
using System.Data;
using System.Linq;
using System;
using ZalvoRa.Core;
using GalvaVio.Web;

namespace PelmeRa.Web.Controllers
{
    /// <summary>
    /// Holds the old, new and confirmation passwords plus a user ID for a password change.
    /// </summary>
    public class LoginChangePWModel
    {
        public string OldPwd { get; set; }
        public string NewPwd { get; set; }
        public string ConfirmPwd { get; set; }
        public string UserId { get; set; }
    }

    /// <summary>
    /// Carries a single integer status value.
    /// </summary>
    public class CheckRedisStatus
    {
        public int Status { get; set; }
    }

    /// <summary>
    /// The RequestAuthorize filter applies to every action in this controller.
    /// </summary>
    [RequestAuthorize]
    public class MenuController : ApiController
    {
        /// <summary>
        /// 获取菜单数据
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public string GetIndex(object obj)
        {
            // Expects a SessUser stored under the "User" session key; its role number selects
            // which granted functions are loaded.
            SessUser sessUser = this.SessionExt().Get<SessUser>("User");
            string roleNoCur = sessUser.RoleNO;
            string multiVersion = sessUser.MultiVersion_Type;

            EntityParams ep = new EntityParams();

            //获取角色拥有权限功能
            DataTable func_data = RoleFuncGrantBiz.Proxy.GetOwnedFunc(roleNoCur, WebSoftGlobal.Adapter.GetCusId());

            // Filtering through the table's default view lets the row filter run before ToTable
            // copies the matching rows.
            DataView view = func_data.DefaultView;
            // Each condition below appends quoted IDs to the exclusion list. Some IDs, such as
            // '0785', can be appended twice, which has no effect on an IN filter.
            string filterFuncIDStr = @"'0802','0805','1401','0495'"; //互动   
            //只有3场、高级、电商、云模式版显示 教育服务部门
            if (!new List<string> { "B", "I", "Z", "E" }.Contains(Sess.User.MultiVersion_Type))
            {
                filterFuncIDStr = filterFuncIDStr + @",'0821','0863','0867','1024'";
            }
            if (!new List<string> { "B", "E" }.Contains(Sess.User.MultiVersion_Type))
            {
                filterFuncIDStr = filterFuncIDStr + @",'0792'"; //盘点
            }
            if (Sess.User.MultiVersion_Type != "E")
            {
                filterFuncIDStr = filterFuncIDStr + @",'0785','1025'";
            }
            if (Sess.User.MultiVersion_Type != "C" && Sess.User.MultiVersion_Type != "Z" && Sess.User.MultiVersion_Type != "H" && Sess.User.MultiVersion_Type != "A")
            {
                filterFuncIDStr = filterFuncIDStr + @",'0675','0676','0924'"; //今日销售,发货单,配货单 上下款式
            }
            //如果不是单店
            if (Sess.User.MultiVersion_Type != "C")
            {
                filterFuncIDStr = filterFuncIDStr + @",'0665','0666'"; //定位打卡，会员充值
            }
            if (Sess.User.MultiVersion_Type != "C" && Sess.User.MultiVersion_Type != "E" && Sess.User.MultiVersion_Type != "H")
            {
                filterFuncIDStr = filterFuncIDStr + @",'0785','0665','0666'"; //定位打卡，会员充值
            }
            if (Sess.User.MultiVersion_Type == "C" || Sess.User.MultiVersion_Type == "A")
            {
                //把门店配置去掉
                filterFuncIDStr = filterFuncIDStr + @",'0112'"; //门店配置
            }
            if (Sess.User.MultiVersion_Type == "C")
            {
                filterFuncIDStr = filterFuncIDStr + @",'0137','0821','0863','0867'"; //门店类、营业员类、会员等级类
            }

            if (Sess.User.MultiVersion_Type != "B")
            {
                filterFuncIDStr = filterFuncIDStr + @",'0716'"; //生日提醒,会员消费记录
            }
            if (Sess.User.MultiVersion_Type != "A")
            {
                filterFuncIDStr = filterFuncIDStr + @",'0486'"; //积分变动记录
            }

            // The resulting filter has the form " FuncId not in ('0802',...,'0486') ". Only the
            // IDs added for the current MultiVersion_Type are excluded.
            view.RowFilter = " FuncId not in (" + filterFuncIDStr + ") ";
            func_data = view.ToTable();

            List<ModuleData> dataList = new List<ModuleData>();

            // When the Retail_OpenYs setting equals "1", the module named by the first literal
            // below is hidden; otherwise the one named by the second is. Either way, only one of
            // the two modules is shown.
            bool isOpenYs = BaseUtil.VarToStr(SysSettingBiz.Proxy.Load("Retail_OpenYs").Value) == "1";
            foreach (var moduleRows in func_data.AsEnumerable().GroupBy(x => x.Field<string>("ModuleId")))
            {
                string moduleName = moduleRows.First().Field<string>("ModuleName");

                if (isOpenYs)
                {
                    if (moduleName == "会员管理") continue;
                }
                else
                {
                    if (moduleName == "有数会员") continue;
                }


                ModuleData module = new ModuleData();
                // int.Parse throws if a ModuleId value is not numeric. Module-level fields all
                // come from the group's first row.
                module.ModuleId = int.Parse(moduleRows.First()["ModuleId"].ToString());
                module.ModuleName = moduleRows.First().Field<string>("ModuleName");
                module.ModuleIcon = moduleRows.First().Field<string>("ModuleIcon");
                // The Sort column is read as a short and widened to int.
                module.ModuleSort = Convert.ToInt32(moduleRows.First().Field<short>("Sort"));
                module.FuncGroupList = new List<FuncGroup>();
                foreach (var groupRows in moduleRows.GroupBy(g => g.Field<string>("FuncGroupId")))
                {
                    FuncGroup group = new FuncGroup();
                    group.FuncGroupId = groupRows.First().Field<string>("Id");
                    group.FuncGroupName = groupRows.First().Field<string>("FuncGroupName");
                    group.FuncGroupSort = groupRows.First().Field<int>("FuncGroupSort");
                    group.FuncList = new List<Func>();
           

                    // Functions are selected from the whole filtered table by comparing each row's
                    // FuncGroupId text with the group's ID, not only from the rows of this module.
                    var groupFuncs = (from funcRow in func_data.AsEnumerable()
                                where funcRow["FuncGroupId"].ToString() == @group.FuncGroupId
                                select funcRow into row
                                select new Func()
                                {
                                    // An empty FuncSort becomes 0, so such functions sort first.
                                    // Pinyin and router names are derived from FuncName.
                                    FuncId = row["FuncId"].ToString(),
                                    FuncName = row["FuncName"].ToString(),
                                    FuncGrant = row["FuncGrant"].ToString(),
                                    FuncCaption = row["FuncCaption"].ToString(),
                                    FuncSort = !row.IsNull("FuncSort") ? int.Parse(row["FuncSort"].ToString()) : 0,
                                    FuncUrl = row["FuncUrl"].ToString(),
                                    PinYin = row["FuncName"] == null ? "" : ChineseConvertor.GetChineseSpell(row["FuncName"].ToString()),
                                    RouterName = row["FuncName"] == null ? "" : ChineseConvertor.GetChineseSpell(row["FuncName"].ToString()),
                                    GroupFlag = row["GroupFlag"].ToString()
                                }).ToList();

                    // ToString turns a DBNull GroupFlag into "", so ungrouped functions land here
                    // as top-level entries.
                    var reportGroupList = groupFuncs.ToList().Where(a => a.GroupFlag == null || a.GroupFlag == "").ToList();
                    // A GroupFlag of "-1" marks a parent entry, and its children are rows whose
                    // GroupFlag equals the parent's FuncId. For example, A (flag ""), P (flag
                    // "-1", FuncId "0900") and C (flag "0900") produce [A, P] with
                    // P.ReportFuncList = [C].
                    foreach (var fItem in groupFuncs.ToList().Where(a => a.GroupFlag == "-1").ToList())
                    {
                        var children = groupFuncs.ToList().Where(a => a.GroupFlag == fItem.FuncId).ToList();
                        if (children != null && children.Count > 0)
                        {
                            fItem.ReportFuncList = children;
                        }
                        // A parent is added even without children. A row whose GroupFlag matches
                        // no parent is not listed at all.
                        reportGroupList.Add(fItem);
                    }

                    // Top-level entries are ordered by FuncSort; child lists keep their query
                    // order.
                    group.FuncList = reportGroupList.OrderBy(o => o.FuncSort).ToList();
                    module.FuncGroupList.Add(group);
                }
                dataList.Add(module);
            }
            // Modules appear in the order their ModuleId first occurs in the filtered table. They
            // are not sorted by ModuleSort.
            return JsonConvert.SerializeObject(dataList);
        }

        /// <summary>
        /// Returns two fixed strings.
        /// </summary>
        public IEnumerable<string> Get()
        {
            return new string[] { "value1", "value2" };
        }

        /// <summary>
        /// Returns an empty string for any id.
        /// </summary>
        public string Get(int id)
        {
            return "";
        }

        /// <summary>
        /// Accepts a body value and does nothing with it.
        /// </summary>
        public void Post([FromBody]string value)
        {
        }

        /// <summary>
        /// Accepts an id and body value and performs no update.
        /// </summary>
        public void Put(int id, [FromBody]string value)
        {
        }

        /// <summary>
        /// Performs no deletion for the given id.
        /// </summary>
        public void Delete(int id)
        {
        }
    }
}
