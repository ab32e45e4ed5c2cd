/*
 * Copies an operator's permissions onto a new or an existing operator, and supplies the lookup
 * data used to pick that operator. DoSavePowerCopy loads the operator named by entity.Id and
 * passes it, with the request, to the business layer's add or update save; the IsAdd flag picks
 * which one. GetPickData checks the typed operator code in one of two ways. For UserType "0" it
 * returns matching operators. For any other type it rejects a code that already exists, or else
 * returns a one-row table holding the new code. GetBranchs returns the branches for an operator
 * id.
 */
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Bll.SysManagement;
using PelmeRa.Model;
using PelmeRa.Model.SysManagement;
using PelmeRa.Web.Models;
using System;
using System.Data;
using System.Web.Http;

namespace PelmeRa.Web.Controllers.Sys
{
    /// <summary>
    /// Overrides GetFuncId and GetPickData of SheetPageController&lt;Operator&gt; and adds two POST
    /// actions.
    /// </summary>
    public class OperatorPowerCopyController : Page.SheetPageController<Operator>
    {
        protected override string GetFuncId()
        {
            return "1204";
        }
        [AcceptVerbs("Post")]
        public ObjResult DoSavePowerCopy(OperatorPowerCopy entity)
        {
            ObjResult result = new ObjResult();
            try
            {

                // If no operator is found for entity.Id, neither save runs and the ObjResult is
                // returned with its default Status and Msg.
                Operator operTager = OperatorBiz.Proxy.Load(entity.Id);
                if (operTager != null)
                {
                    // IsAdd is compared as the string "1"; any other value, null included, takes
                    // the update path.
                    if (entity.IsAdd == "1")//新增用户
                    {
                        // The business call returns error text: null or empty means success, so
                        // that text alone decides Status.
                        result.Msg = OperatorBiz.Proxy.AddSaveEntity(entity, operTager);
                        if (string.IsNullOrEmpty(result.Msg))
                        {
                            result.Msg = "新增用户权限复制成功";
                            result.Status = 1;
                        }
                        else
                        {
                            result.Status = 0;
                        }


                    }
                    else
                    {
                        // Same contract as the add path: the returned text is empty on success and
                        // is otherwise passed back to the caller as the error message.
                        result.Msg = OperatorBiz.Proxy.UpdateSaveEntity(entity, operTager);
                        if (string.IsNullOrEmpty(result.Msg))
                        {
                            result.Msg = "权限复制成功";
                            result.Status = 1;
                        }
                        else
                        {
                            result.Status = 0;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Any exception from loading or saving becomes a failed result that carries the
                // exception message, instead of an HTTP error.
                result.Msg = ex.Message;
                result.Status = 0;
            }
            return result;
        }
        [HttpPost]
        public DataTable GetBranchs(dynamic obj)
        {
            string strOpeid = (string)BaseUtil.VarToStr(obj.OperId);
            return BranchBiz.Proxy.GetBranchByOperId(strOpeid);
        }
        protected override object GetPickData(dynamic obj)
        {
            PagedList pagedResult = new PagedList();
            ObjResult result = new ObjResult();
            // Both values are read through dynamic member access on the request payload.
            string strUserType = (string)obj.Param.UserType;
            string strfieldValue = (string)obj.QueryParam.FieldValue;
            DataTable table = null;
            // With UserType "0", one exact hit is returned as it is. Zero rows or several rows
            // fall back to GetOperatorTable's result for the same value.
            if (strUserType == "0")
            {
                table = OperatorBiz.Proxy.GetOperatorById(strfieldValue);
                if (table != null && table.Rows.Count == 1)
                {
                    result.Data = table;
                }
                else
                {
                    table = OperatorBiz.Proxy.GetOperatorTable(strfieldValue);
                    result.Data = table;
                }
            }
            else
            {
                table = OperatorBiz.Proxy.GetOperatorById(strfieldValue);
                // Any other UserType means a new code is being entered, so an existing row rejects
                // it with a message and no Data.
                if (table != null && table.Rows.Count > 0)
                {
                    result.Msg = "此用户编码存在,请重新输入";
                }
                else
                {
                    // An empty lookup table gets one row with the typed value in Id, so the picker
                    // receives a one-row result; a null table is returned as null.
                    if (table != null)
                    {
                        DataRow row = table.NewRow();
                        row["Id"] = strfieldValue;
                        table.Rows.Add(row);
                    }
                    result.Data = table;
                }
            }
            // The whole ObjResult, not the bare table, goes into DataList, so callers get Msg and
            // Data together.
            pagedResult.DataList = result;
            return pagedResult;
        }
    }
}
