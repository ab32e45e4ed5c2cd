/*
 * Records an edit to an entity as one change-log entry. It loads the stored copy by the new
 * entity's primary key and walks the entity type's properties by reflection. Plain properties are
 * compared value against value after some per-type adjustments. Generic list properties are
 * matched item by item on primary key, which yields added, changed and removed entries. Every
 * difference becomes one text line, and the lines are joined and passed to Share.Log under a
 * heading built from typeDesc and the key. The comparison only finds changes while the stored copy
 * still holds the old values.
 */
using LanteTec.Bll;
using LanteTec.Model;
using GalvaVio.Web;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Models;
using ZalvoRa.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;
using System.Web.UI.WebControls;

using Microsoft.CSharp.RuntimeBinder;
using System.Linq.Expressions;
using System.Security.Policy;
using System.Web.UI;
using File = System.IO.File;

namespace PelmeRa.Web.Controllers.Page
{
    using dict = IDictionary<String, Object>;

    public partial class ListPageController<T> : ListPageController where T : Entity
    {

        #region 修改日志
        /// <summary>
        /// 生成修改日志
        /// </summary>
        protected virtual void LogUpdate(Object newEntity, string typeDesc)
        {
            // A null entity is rejected before any lookup, since its key is needed to load the
            // stored copy.
            if (newEntity == null)
            {
                throw new ArgumentNullException("newEntity");
            }
            #region 获取旧数据
            Object k = GetPkValue(newEntity);
            // The key from the new entity selects the stored record through the service client for
            // EntityType; that record is the "old" side of every comparison.
            Object original = WebGlobal.CreateSvcClient(EntityType).Load(k);
            if (original == null)
            {
                // A missing stored record throws instead of logging the whole entity as new.
                throw new Exception(String.Format("根据主键值：{0}获取实体对象[{1}]失败。", k, EntityType.Name));
            }
            #endregion
            #region 获取修改项
            // Collects one human-readable line per detected difference; they are joined and logged
            // only after all properties are checked.
            var Colstmp = new List<string>();
            string descstr;
            foreach (PropertyInfo p in EntityType.GetProperties())
            {
                if (p.GetCustomAttributes(typeof(CalcAttribute), false).Length != 0)
                {
                    continue;//计算属性
                }
                // CopyOldId is skipped only at this level; the item-level loop below skips just
                // the first three names.
                if (p.Name == "ModifyDate" || p.Name == "EncodedTitle" || p.Name == "PageName" || p.Name =="CopyOldId")
                    continue;//修改日志取消比较这些字段--- 复制商品缩略码有问题
                string desc = string.Empty; //20140804 --- 增加日志属性
                // The label comes from the first DescAttribute's Script, or stays empty when there
                // is none.
                Object[] arr = p.GetCustomAttributes(typeof(DescAttribute), false);
                if (arr != null && arr.Length > 0)
                {
                    desc = (arr[0] as DescAttribute).Script;
                }
                // Only List<> properties are detected here, by type name; any other collection
                // type falls through to the plain-value comparison.
                if (p.PropertyType.Name == "List`1")
                {
                    Type sEntityType = p.PropertyType.GetGenericArguments()[0];
                    if (sEntityType.GetCustomAttributes(typeof(CalcAttribute), false).Length != 0)
                    {
                        continue;//计算属性
                    }
                    Object val1 = p.GetValue(original, null);//旧集合值
                    Object val2 = p.GetValue(newEntity, null);//新集合值
                    dynamic enum1 = val1;
                    dynamic enum2 = val2;
                    // Holds the keys of new items that already have a key, so the removal pass can
                    // tell which old items survived.
                    List<String> cols = new List<String>();
                    foreach (Object o1 in enum2)
                    {

                        Object newPk = GetPkValue(o1);
                        string newPkStr = newPk == null ? string.Empty : newPk.ToString();
                        #region 新增
                        // An item whose key is null, empty or "0" counts as added and is logged
                        // whole as JSON, e.g. a new line with key 0 gives "新增" + label + its JSON.
                        if (string.IsNullOrEmpty(newPkStr) || newPkStr == "0")
                        {
                            Colstmp.Add(String.Format("新增{0}{1}",
                                desc,
                                Newtonsoft.Json.JsonConvert.SerializeObject(o1)
                               )
                            );
                            continue;//新增
                        }
                        #endregion
                        #region 修改
                        else
                        {
                            cols.Add(newPkStr);
                            //获取对应旧实体
                            Object old = null;
                            // Linear search for the old item whose key, as a string, matches the
                            // new one.
                            foreach (Object o in enum1)
                            {
                                Object pk = GetPkValue(o);
                                string oldPkStr = pk == null ? string.Empty : pk.ToString();
                                if (oldPkStr == newPkStr)
                                {
                                    old = o;
                                    break;
                                }
                            }
                            foreach (PropertyInfo p2 in sEntityType.GetProperties())
                            {
                                string desc2 = string.Empty;
                                Object[] arr2 = p2.GetCustomAttributes(typeof(DescAttribute), false);
                                if (arr2 != null && arr2.Length > 0)
                                {
                                    desc2 = (arr2[0] as DescAttribute).Script;
                                }

                                // Nested lists are not followed, so the item diff goes only one
                                // level deep.
                                if (p2.PropertyType.Name == "List`1"
                                    )
                                {
                                    continue;//集合忽略
                                }

                                if (
                                     p2.Name == "ModifyDate" ||  p2.Name == "EncodedTitle" || p2.Name == "PageName"//修改日志取消比较这些字段--- 复制商品缩略码有问题
                                   )
                                {
                                    continue;//修改日志取消比较这些字段
                                }
                                if (p2.GetCustomAttributes(typeof(CalcAttribute), false).Length != 0)
                                {
                                    continue;//计算属性
                                }
                                // When no old item matches the key, every old value reads as "",
                                // so each non-empty field of that item is reported as changed.
                                Object v1 = (old == null) ? "" : p2.GetValue(old, null);//旧值
                                Object v2 = p2.GetValue(o1, null);//新值
                                // Null is turned into "" on both sides, so null versus an empty
                                // string is not a change.
                                if (v1 == null)
                                {
                                    v1 = "";
                                }
                                if (v2 == null)
                                {
                                    v2 = "";
                                }
                                if (!Object.Equals(v1, v2))
                                {
                                    // Item-level lines take the form
                                    // typeDesc-label[ListProperty.ItemProperty]：原值-old,新值-new.
                                    Colstmp.Add(String.Format(@"{0}-{1}[{2}.{3}]：原值-{4},新值-{5}",
                                        typeDesc,
                                           desc2,
                                        p.Name,
                                           p2.Name,
                                        v1,
                                        v2
                                    )
                                    );
                                }
                            }
                        }
                        #endregion
                    }
                    #region 删除
                    // Removal pass: any old item whose key string is missing from cols is logged
                    // as deleted. An old item with an empty or "0" key can never be in cols, so it
                    // is always reported.
                    foreach (Object o2 in enum1)
                    {
                        Object pk = GetPkValue(o2);
                        string oldPkStr = pk == null ? string.Empty : pk.ToString();
                        if (!cols.Contains(oldPkStr))
                        {
                            Colstmp.Add(String.Format("删除{0}{1}",
                                desc,
                                Newtonsoft.Json.JsonConvert.SerializeObject(o2)
                            )
                         );//删除
                        }
                    }
                    #endregion
                }
                else
                {
                    Object val1 = p.GetValue(original, null);//旧值
                    Object val2 = p.GetValue(newEntity, null);//新值
                    #region 特殊处理

                    // For Operator.Password the new plain value is passed through
                    // StreamUtil.Encrypt before comparing, so the check is made against the
                    // encrypted form.
                    if (EntityType == typeof(PelmeRa.Model.Operator) && p.Name == "Password" && val2 != null)
                    {
                        //密码加密
                        val2 = StreamUtil.Encrypt(val2.ToString().Trim(),
                        "CHANGEME");
                    }
                    // Leading and trailing ';' are removed from RoleId, e.g. ";3;5;" becomes
                    // "3;5".
                    if (EntityType == typeof(PelmeRa.Model.Operator) && p.Name == "RoleId" && val2 != null)
                    {
                        val2 = val2.ToString().Trim(';');
                    }

                    if (EntityType == typeof(PelmeRa.Model.Operator) && p.Name == "GrantBranchName")
                    {
                        val2 = (val2 == (Object)"") ? null : val2;
                    }
                    if (EntityType == typeof(PelmeRa.Model.Operator) && p.Name == "CashierGrant")
                    {
                        // CashierGrant gets a "1" in front. If the result is longer than 41
                        // characters, a "0" is put in at index 41, e.g. a 45-character input
                        // becomes 46 characters, then 47.
                        val2 = "1" + (val2 != null ? val2.ToString() : null);
                        if (val2.ToString().Length > 41)
                        {
                            val2 = val2.ToString().Substring(0, 41) + "0" + val2.ToString().Substring(41, val2.ToString().Length - 41);

                        }
                    }

                    // For Item.PoolRate both sides go through VarToFloat when their VarToStr form
                    // is non-empty, so they are compared as the same converted type and not in
                    // their raw forms.
                    if (EntityType == typeof(PelmeRa.Model.Item) && p.Name == "PoolRate")
                    {
                        if (val1 != null && val1.VarToStr() != "")
                        {
                            val1 = val1.VarToFloat();
                        }
                        if (val2 != null && val2.VarToStr() != "")
                        {
                            val2 = val2.VarToFloat();
                        }

                    }
                    #endregion
                    if (val1 == null)
                    {
                        val1 = "";
                    }
                    if (val2 == null)
                    {
                        val2 = "";
                    }
                    // Object.Equals uses the runtime type's Equals, so boxed values of different
                    // numeric types are unequal even when their numbers match.
                    if (!Object.Equals(val1, val2))
                    {
                        // Password values are masked as "******" in the log line, even though a
                        // change was detected.
                        bool isPassword = EntityType == typeof(PelmeRa.Model.Operator) && p.Name == "Password";
                        Colstmp.Add(String.Format("{0}[{1}]：原值:{2},新值:{3}",
                        desc,
                        p.Name,
                        isPassword ? "******" : val1,
                        isPassword ? "******" : val2
                        )
                        );
                        #region 增加会员联销售人员流水
                        // A change of VipM.SalesMan also writes a salesman flow record with the
                        // key, the old and new values and the current user's ID, before the log
                        // entry is written.
                        if (EntityType == typeof(PelmeRa.Model.VipM) && p.Name == "SalesMan")
                        {
                            EntityBiz<VipMBiz, PelmeRa.Model.VipM>.Proxy.insertVipSaleManFlow(k.ToString(), val1.ToString(), val2.ToString(), Sess.User.ID);
                        }
                        #endregion
                    }
                }
            }
            #endregion
            descstr = "";
            foreach (string str in Colstmp)
            {
                // Each line is ended with a full-width "；", including the last one.
                descstr = descstr + str + "；";
            }
            // Nothing is logged when no difference was found.
            if (!string.IsNullOrEmpty(descstr))
            {
                string descstr10 = "" + string.Format("修改{0}[{1}]：", typeDesc, k);
                Share.Log(typeDesc, descstr10 + descstr);
            }
        }
        #endregion

    }
}
