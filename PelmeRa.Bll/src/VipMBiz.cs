/*
 * Business logic for member (VipM) records. It looks members up by id, mobile number, ID card or
 * card serial number. It drives the card lifecycle (issue, lost, resume, return, change, cancel,
 * delete) by filling stored-procedure models and running them through Session.ExecProc. It also
 * handles stored-value and points operations. Every balance write keeps the plain Balance and the
 * StreamUtil-encrypted EncryptBalance in step, using one fixed key. Serial numbers come from
 * Create_Random as 28 digits and are stored in the form Sn_Encrypt produces, so IsExistSn and
 * GetVipInfo transform their input the same way before searching. Batch methods build an IN list
 * from the selected keys and call the single-member methods in a loop.
 */
using System.Collections.Generic;
using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using ZalvoRa.Core;
using PelmeRa.Dal;
using PelmeRa.Model;
using System;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Security.Cryptography;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 业务逻辑类VipM 的摘要说明。
    /// </summary>
    public class VipMBiz : EntityBiz<VipMBiz, VipM>
    {
        #region 加载类别录表实体


        #region 判断资料是否已经存在

        /// <summary>
        /// 判断资料是否已经存在
        /// </summary>
        /// <param name="id">资料名称</param>
        public virtual bool IsExistId(string id)
        {
            if (Session.Exists<VipM>(id))
                return true;
            else
                return false;
        }

        /// <summary>
        /// 判断手机号倍否已经存在
        /// </summary>
        /// <param name="mobile">手机号</param>
        public virtual bool IsExistMobile(string mobile)
        {
            mobile = BaseUtil.VarToStr(mobile);
            // Looks up one member whose Mobile column equals the normalised value. A hit only
            // counts when the found record has a non-empty Id, so a blank record is treated as no
            // match.
            VipM model = Session.SearchBy<VipM>("Mobile", mobile);
            return ((model != null) && (BaseUtil.VarToStr(model.Id) != "" ? true : false));
        }

        /// <summary>
        /// 判断磁条卡号是否已经存在
        /// </summary>
        /// <param name="Sn">磁条卡号</param>
        public virtual bool IsExistSn(string Sn,out string snNumber)
        {
            // Only strings of 28 or more characters count as serial data. Shorter input returns
            // false with snNumber set to empty, and no query is made. Longer input is transformed
            // by Sn_Encrypt and compared with the stored Sn column, and the transformed form is
            // handed back through snNumber.
            if (Sn.Length >= 28)
            {
                snNumber = Sn_Encrypt(Sn);
            }
            else
            {
                snNumber = "";
                return false;
            }
            Sn = BaseUtil.VarToStr(Sn);
            VipM model = Session.SearchBy<VipM>("Sn", snNumber);
            return ((model != null) && (BaseUtil.VarToStr(model.Id) != "" ? true : false));
        }

        /// <summary>
        /// 判断手机号倍否已经存在
        /// </summary>
        /// <param name="mobile">手机号</param>
        /// <param name="id">会员编号</param>
        public virtual bool IsExistMobile2(string mobile, string id = "")
        {
            bool b = false;
            // Both the mobile number and the member id must be non-empty. Otherwise false is
            // returned without calling VipDao.
            if (!string.IsNullOrEmpty(id) && !string.IsNullOrEmpty(mobile))
            {
                b = Get<Dal.VipDao>().IsExistMobile(mobile,id);
            }
            return b;
        }

        /// <summary>
        /// 判断身份证号倍否已经存在
        /// </summary>
        /// <param name="id">会员编号</param>
        /// <param name="IDCardId">身份证号</param>
        public virtual bool IsExistIDCard(string id, string IDCardId)
        {
            IDCardId = BaseUtil.VarToStr(IDCardId);
            VipM  model= Session.SearchBy<VipM>("IdentityCardId", IDCardId);
            // Counts as a duplicate only when another member holds the ID card number. The match's
            // Id is compared case-insensitively with id, so for id "v001" a found record "V001"
            // returns false.
            return (model != null && BaseUtil.VarToStr(model.Id) != "" && BaseUtil.VarToStr(model.Id).ToLower() != BaseUtil.VarToStr(id).ToLower());
        }
        #endregion

        /// <summary>
        /// 新建多条记录
        /// </summary>
        /// <param name="VipList"></param>
        [Transaction]
        public virtual void InsertMList(List<VipM> VipList)
        {
            // Inserts in list order; an empty list does nothing.
            foreach (VipM model in VipList)
            {
                Session.Insert(model);
            }
        }

        /// <summary>
        /// 查询会员卡是否有效
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public virtual bool CheckId(string id)
        {
            // Validity is decided entirely by VipDao; this class adds no check.
            return Get<Dal.VipDao>().CheckId(id);
        }
        /// <summary>
        /// 会员失卡处理
        /// </summary>
        /// <param name="vipId"> 会员卡</param>
        public virtual void MakeLost(string vipId, string operId, string DispenseBranch, string reason="")
        {
            // All work is passed to the VipLostStatus procedure with card, operator, branch and
            // reason; no entity field is changed here.
            VipM model = Session.Load<VipM>(vipId);
            VipLostStatus procModel = new VipLostStatus();
            procModel.VipId = vipId;
            procModel.OperId = operId;
            procModel.BranchId = DispenseBranch;
            procModel.Reason = reason;
            Session.ExecProc(procModel);
        }

        /// <summary>
        /// 会员失卡处理(解除失卡)
        /// </summary>
        /// <param name="vipId"> 会员卡</param>
        public virtual void MakeResume(string vipId, string operId, string DispenseBranch,string reason="")
        {
            VipM model = Session.Load<VipM>(vipId);
            // Same shape as MakeLost, but runs VipDeleteLostStatus with the same four values.
            VipDeleteLostStatus procModel = new VipDeleteLostStatus();
            procModel.VipId = vipId;
            procModel.OperId = operId;
            procModel.BranchId = DispenseBranch;
            procModel.Reason = reason;
            Session.ExecProc(procModel);
        }

        /// <summary>
        /// 会员退卡处理
        /// </summary>
        /// <param name="vipId"> 会员卡</param>
        public virtual void MakeReturn(string vipId, double returnDeposit, double balanceAmt, double returnPayAmt, string operId, string DispenseBranch)
        {
            VipM model = Session.Load<VipM>(vipId);
            // Returned deposit, remaining balance and refund payment are passed unchanged, and the
            // operation time is formatted as text to the second.
            VipCashFlowUpLoad procModel = new VipCashFlowUpLoad();
            procModel.VipId = vipId;
            procModel.Deposit = returnDeposit;
            procModel.BalanceAmt = balanceAmt;
            procModel.ReturnPayAmt = returnPayAmt;
            procModel.OperId = operId;
            procModel.OperBranchId = DispenseBranch;
            procModel.OperDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            procModel.Type = "6"; //6 退卡
            procModel.OperType = "2"; //退卡
            Session.ExecProc(procModel);
        }

        /// <summary>
        /// 会员注销处理
        /// </summary>
        /// <param name="vipId"> 会员卡</param>
        public virtual void Makecancel(string vipId)
        {
            VipM model = Session.Load<VipM>(vipId);
            // Cancellation is a plain status update to "3" on the loaded entity, with no procedure
            // call or cash-flow record.
            model.Status = "3";
            Session.Update(model);
        }

        /// <summary>
        /// 会员变更处理
        /// </summary>
        /// <param name="vipId"> 会员卡</param>
        public virtual void MakeChange(string vipId, string newVipId, string DispenseBranch, string operId)
        {
            VipM model = new VipM();
            model = Session.Load<VipM>(vipId);
            VipChangeCard procModel = new VipChangeCard();
            procModel.NewVipId = newVipId;
            procModel.OldVipId = vipId;
            procModel.OperId = operId;
            procModel.BranchId = DispenseBranch;
            // The stored balance is decrypted with the same key the deposit methods use to encrypt
            // it, then converted to a number. The procedure's EncryptBalance property therefore
            // receives the plain balance of the old card: text decrypting to "150.5" is passed as
            // 150.5.
            procModel.EncryptBalance = BaseUtil.VarToFloat(StreamUtil.Decrypt(model.EncryptBalance, "12345679"));

            Session.ExecProc(procModel);
        }

        /// <summary>
        /// 更新介绍卡信息
        /// </summary>
        /// <param name="newCardID"></param>
        /// <param name="oldCardID"></param>
        public virtual void updateIntroduceCard(string newCardID, string oldCardID)
        {
            Get<Dal.VipDao>().updateIntroduceCard(newCardID, oldCardID);
        }
        /// <summary>
        /// 根据会员号或手机获取对应会员信息
        /// </summary>
        /// <param name="vipId">会员号或手机</param>
        /// <returns></returns>
        public virtual VipM GetVipInfo(string vipId, bool isId = false)
        {
            // When nothing matches, the result is a new empty VipM rather than null, so callers
            // must check its fields.
            VipM model = new VipM();
            //3.7增加：根据序列号查询
            if (vipId.Length <= 20)
            {
                EntityParams entParam = new EntityParams();

                vipId = Sn_Encrypt(vipId);
                string filterValue = vipId.Replace("'", "''");
                // With isId the match is on Id only. Otherwise a member whose Id or Mobile equals
                // the value is accepted, and the first row returned is used.
                if (isId)
                {
                    entParam.SqlFilter = " a.Id ='" + filterValue + "'";
                }
                else
                {
                    entParam.SqlFilter = " a.Id ='" + filterValue + "' or a.Mobile='" + filterValue + "'";
                }

                List<VipM> models = Proxy.ListByParams(entParam);
                if (models.Count > 0)
                {
                    model = models[0];
                }
            }
            else
            {
                EntityParams entParam = new EntityParams();
                // Serial input of 28 or more characters is transformed so it matches the stored
                // form; input of 21 to 27 characters is searched as typed.
                vipId = Sn_Encrypt(vipId);
                entParam.SqlFilter = " a.Sn ='" + vipId.Replace("'", "''") + "'";
                List<VipM> models = Proxy.ListByParams(entParam);
                if (models.Count > 0)
                {
                    model = models[0];
                }
            }
            return model;
        }
        /// <summary>
        /// 会员发卡
        /// </summary>
        /// <param name="SelectedKeys">会员列表，多个卡之间用逗号分隔</param>
        /// <param name="DispenseBranch">发卡门店</param>
        /// <param name="OperId">操作人</param>
        /// <param name="validDay">有效天数</param>
        [Transaction]
        public virtual void DispenseVip(string SelectedKeys, string DispenseBranch, string OperId, double validDay)
        {
            EntityParams pars = new EntityParams();
            // Only selected members with status "1" or "5" are issued; other keys are skipped
            // without notice. BuildIdInList turns the key list into a quoted IN list.
            pars.SqlFilter = " a.Id in " + BuildIdInList(SelectedKeys) + " and (a.Status = '1' or a.Status = '5') ";
            List<VipM> modelList = Session.ListByParams<VipM>(pars);
            foreach (VipM model in modelList)
            {
                VipM upModel = new VipM();
                upModel = Session.Load<VipM>(model.Id);

                VipCls VipCls_model = new VipCls();
                // The member's class decides how the end date is set below.
                VipCls_model = Session.Load<VipCls>(model.VipClsId);
                VipOpenCard proModel = new VipOpenCard();
                proModel.VipId = model.Id;
                proModel.VipClsId = model.VipClsId;
                proModel.CardFlag = model.CardFlag;
                proModel.Deposit = model.Deposit;
                proModel.IntroduceCard = model.IntroduceCard;
                proModel.Password = model.Password;
                proModel.OperDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
                proModel.BeginDate = DateTime.Now.ToString("yyyy-MM-dd");
                proModel.Birthday = BaseUtil.VarToDate(model.Birthday).ToString("yyyy-MM-dd");
                //退货客户，积分卡客户，特卖客户，永久有效
                if (VipCls_model.VipClsCardFlag == "1")
                {
                    model.EndDate = DateTime.Now;
                }
                else if (!BaseUtil.Dequal(validDay, 0, 4))
                {
                    // When BaseUtil.Dequal does not judge validDay equal to zero, the end date is
                    // validDay − 1 days from now, so the issue day counts as day one: validDay 30
                    // ends 29 days later. A zero validDay keeps the stored EndDate.
                    model.EndDate = DateTime.Now.AddDays(validDay - 1);
                }
                // This runs after the checks above, so for a paid class with a positive Validity
                // the month-based date overrides both. For example, Validity 12 gives one year
                // from now.
                if (VipCls_model.PaidFlag == "1" && VipCls_model.Validity > 0)
                {
                    model.EndDate = DateTime.Now.AddMonths(VipCls_model.Validity);
                }
                proModel.EndDate = BaseUtil.VarToDate(model.EndDate).ToString("yyyy-MM-dd");

                proModel.Name = model.Name;

                // The member's own branch wins; the dispensing branch is used only when none is
                // stored.
                if (string.IsNullOrEmpty(model.BranchId))
                {
                    proModel.BranchId = DispenseBranch;
                }
                else
                {
                    proModel.BranchId = model.BranchId;
                }
                proModel.Sex = model.Sex;
                proModel.IdentityCardId = model.IdentityCardId;
                proModel.Mobile = model.Mobile;
                proModel.OperId = OperId;
                // One procedure call per member. The entity is not updated here; the computed end
                // date only reaches the procedure through proModel.
                Session.ExecProc(proModel);
            }
        }

        /// <summary>
        /// 通过IC卡发卡
        /// </summary>
        /// <param name="CardId"></param>
        /// <param name="DispenseBranch"></param>
        /// <param name="OperId"></param>
        /// <param name="validDay"></param>
        [Transaction]
        public virtual void DispenseVipByIC(string CardId, string DispenseBranch, string OperId, double validDay)
        {
            VipM upModel = new VipM();
            // Issues a single card loaded by id, with no status filter. It always records the
            // dispensing branch rather than the member's own.
            upModel = Session.Load<VipM>(CardId);
            VipOpenCard proModel = new VipOpenCard();
            proModel.VipId = upModel.Id;
            proModel.VipClsId = upModel.VipClsId;
            proModel.CardFlag = upModel.CardFlag;
            proModel.Deposit = upModel.Deposit;
            proModel.IntroduceCard = upModel.IntroduceCard;
            proModel.Password = upModel.Password;
            proModel.OperDate = DateTime.Now.ToString("yyyy-MM-dd");
            // A BeginDate that converts to the default DateTime text is sent as 1900-01-01; any
            // other date is sent as yyyy-MM-dd. Birthday below follows the same rule.
            if (BaseUtil.VarToDate(upModel.BeginDate).ToString() == "0001-1-1 0:00:00")
            {
                proModel.BeginDate = "1900-01-01";

            }
            else
            {
                proModel.BeginDate = BaseUtil.VarToDate(upModel.BeginDate).ToString("yyyy-MM-dd");
            }
            // Unlike DispenseVip, the end date is now plus the full validDay, with no subtraction
            // and no class settings consulted: validDay 30 ends 30 days later.
            if (!BaseUtil.Dequal(validDay, 0, 4))
            {
                upModel.EndDate = DateTime.Now.AddDays(validDay);
            }
            proModel.EndDate = BaseUtil.VarToDate(upModel.EndDate).ToString("yyyy-MM-dd");
            proModel.Name = upModel.Name;
            proModel.BranchId = DispenseBranch;
            proModel.Sex = upModel.Sex;
            proModel.IdentityCardId = upModel.IdentityCardId;
            proModel.Mobile = upModel.Mobile;
            if (BaseUtil.VarToDate(upModel.Birthday).ToString() == "0001-1-1 0:00:00")
            {
                proModel.Birthday = "1900-01-01";

            }
            else
            {
                proModel.Birthday = BaseUtil.VarToDate(upModel.Birthday).ToString("yyyy-MM-dd");
            }
            proModel.OperId = OperId;
            Session.ExecProc(proModel);

        }
        public override void Delete(string key)
        {
            // Deletes directly through the Session; it does not call ValiteDelete itself.
            Session.Delete<VipM>(key);
        }
        /// <summary>
        /// 验证会员是否可以删除
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public virtual string ValiteDelete(string key)
        {
            string msg = "";
            // CheckDelete with Type "Vip" reports through RetParm. A value of -1 means the card is
            // in use and produces the error message. Any other value leaves the message empty,
            // meaning the member may be deleted.
            CheckDelete procModel = new CheckDelete();
            procModel.Type = "Vip";
            procModel.KeyValue = key;
            Session.ExecProc(procModel);

            if (procModel.RetParm == -1)
            {
                msg = "会员卡[" + key + "]已在业务中被使用，不能删除!";
            }

            return msg;

        }
        #endregion

        #region VipCardDeposit

        /// <summary>
        /// VipCard类型储值交易
        /// </summary>
        [Transaction]
        public virtual double Deposit_VipCardInsert(string CardId, double ActualAmt, double SumAmt, double PayAmt, string OperId, string OperBranchId, bool ISIC, bool ISImport)
        {
            try
            {
                // The balance is read from the encrypted field and decrypted, recomputed, then
                // written back in both plain and encrypted form so the two stay equal.
                VipM model = Session.Load<VipM>(CardId);
                double UpdateBalance = BaseUtil.VarToFloat(StreamUtil.Decrypt(model.EncryptBalance, "12345679"));
                // For IC cards SumAmt is taken as the card's new balance. Otherwise ActualAmt is
                // added to the stored balance: stored 100 plus ActualAmt 50 gives 150.
                model.Balance = ISIC ? SumAmt : UpdateBalance + ActualAmt;
                model.EncryptBalance = StreamUtil.Encrypt(BaseUtil.VarToStr(model.Balance), "12345679");
                Session.Update(model);

                VipCashFlow flowModel = new VipCashFlow();
                flowModel.VipId = CardId;
                flowModel.AcqtualAmt = ActualAmt;
                flowModel.PayAmt = PayAmt;
                flowModel.BalanceAmt = model.Balance;

                // The flow row records the amounts and the resulting balance. Memo tells an import
                // (ISImport true) apart from an ordinary top-up.
                flowModel.Type = "0";
                flowModel.OperId = OperId;
                flowModel.OperDate = DateTime.Now;
                flowModel.BranchId = OperBranchId;
                if (ISImport)
                {
                    flowModel.Memo = "系统导入";
                }
                else
                {
                    flowModel.Memo = "系统充值";
                }
                Session.Insert(flowModel);
                // Returns the new flow id. An exception is thrown on, so the transaction also
                // rolls back the balance.
                return flowModel.FlowId;
            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// 会员积分兑换金额
        /// </summary>
        [Transaction]
        public virtual bool Transfer_Vip_IntergralToAmt(string CardId, double TransferIntegral, double TransferBalance, string TransferFlag, string BalanceAfter, string OperId, string OperBranchId)
        {
            try
            {
                // All balance logic is in the procedure. BalanceAfter must already be the
                // encrypted new balance, as Transfer_VipCard_IntergralToAmt produces it. Returns
                // true, or rethrows on failure.
                TransferVip_IntergralToAmt proModel = new TransferVip_IntergralToAmt();
                proModel.VipId = CardId;
                proModel.TransIntegral = TransferIntegral;
                proModel.TransBalance = TransferBalance;
                proModel.TransferFlag = TransferFlag;
                proModel.EncryptBalance = BalanceAfter;
                proModel.OperId = OperId;
                proModel.OperBranchId = OperBranchId;
                Session.ExecProc(proModel);
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
        /// <summary>
        /// 会员储值
        /// </summary>
        [Transaction]
        public virtual bool Deposit_VipCard(string CardId, double ActualAmt, double presentAmt, double limitPresentAmt, double SumAmt, double PayAmt, double BalanceAfter, string OperId, string OperBranchId, bool ISIC, bool ISImport, string RechargeSchemeId, string SalesMan, bool isList = false, string returnDeposit = "1",string PayStyle="")
        {
            try
            {
                string memo = isList ? "后台会员批量充值产生" : "后台会员充值产生";

                //生成储值单
                VipRecharge RecModel = new VipRecharge();
                // The sheet number comes from MiscBiz with prefix "VR" for the operating branch.
                // It links the header, its payment line and the deposit procedure.
                RecModel.Id = DataBiz<MiscBiz>.Proxy.GetSheetNo("VR", OperBranchId);
                RecModel.Type = "VR";
                RecModel.BranchId = OperBranchId;
                // The recharge amount includes the present: ActualAmt 100 and presentAmt 20 give
                // Amount 120.
                RecModel.Amount = ActualAmt + presentAmt;
                RecModel.PresentAmt = presentAmt;
                RecModel.LimitPresentAmt = limitPresentAmt;
                RecModel.VipId = CardId;
                RecModel.RechargeSchemeId = RechargeSchemeId;
                // When returnDeposit is anything other than "1", the payment is stored as
                // negative, so PayAmt 200 becomes -200. The entry line below uses the same rule.
                RecModel.PayAmt = returnDeposit == "1" ? PayAmt : -Math.Abs(PayAmt);
                RecModel.BusinessDate = System.DateTime.Now.Date;
                RecModel.OperDate = System.DateTime.Now;
                RecModel.OperBranchId = OperBranchId;
                RecModel.OperId = OperId;
                RecModel.Memo = memo + "," + PayStyle;
                RecModel.ReturnDeposit = returnDeposit;
                RecModel.SalesMan = SalesMan;
                Session.Insert(RecModel);


                VipRechargeEntry RecEntryModel = new VipRechargeEntry();
                RecEntryModel.SheetId = RecModel.Id;
                RecEntryModel.Sequence = 1;
                RecEntryModel.PayWay = "A";//现金
                RecEntryModel.CardId = "";
                RecEntryModel.CoinId = "RMB";
                RecEntryModel.ExchangeRate = 1;
                RecEntryModel.PayAmt = returnDeposit == "1" ? PayAmt : -Math.Abs(PayAmt);
                RecEntryModel.Memo = memo;
                // The single cash entry is written through InseretRechargeEntry with every value
                // converted to text, not through Session.Insert.
                Proxy.InseretRechargeEntry(RecEntryModel.SheetId, RecEntryModel.Sequence.ToString(), RecEntryModel.PayWay, RecEntryModel.CardId, RecEntryModel.CoinId, RecEntryModel.ExchangeRate.ToString(), RecEntryModel.PayAmt.ToString(), RecEntryModel.Memo);

                VipCardDeposit_Vip procModel = new VipCardDeposit_Vip();
                procModel.RechargeId = RecModel.Id;
                //批量充值会因为读取的EncryptBalance没更新导致批量充值不成功
                double UpdateBalance = 0;
                if (isList)
                {
                    // For batch use, the current encrypted balance is read from the database and
                    // decrypted. Amount is added and the sum rounded to two decimals through "f2"
                    // formatting, so 80 plus 120 gives 200.00.
                    UpdateBalance = BaseUtil.VarToFloat((BaseUtil.VarToFloat(StreamUtil.Decrypt(Proxy.GetVipBalance(RecModel.VipId), "12345679")) + RecModel.Amount).ToString("f2"));
                }
                else
                {
                    // Single deposits use the caller's BalanceAfter as the new balance.
                    UpdateBalance = BalanceAfter;
                }

                string encryptBalance = StreamUtil.Encrypt(UpdateBalance.ToString(), "12345679");
                procModel.EncryptBalance = encryptBalance;
                // The deposit procedure receives only the sheet id and the encrypted new balance.
                Session.ExecProc(procModel);
                AutoSendMessage amodel = new AutoSendMessage();
                amodel.SheetId = RecModel.Id;
                amodel.ClsType = "4";
                // After the deposit, AutoSendMessage runs for the same sheet with ClsType "4".
                Session.ExecProc(amodel);
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public virtual string GetVipBalance(string vipid)
        {
            // Returns the balance still encrypted; Deposit_VipCard decrypts it.
            return Get<Dal.VipDao>().GetVipBalance(vipid);
        }
        public virtual void InseretRechargeEntry(string SheetId, string Sequence, string PayWay, string CardId, string CoinId, string ExchangeRate, string PayAmt, string Memo)
        {
            // Forwards the text values unchanged to VipDao.InseretPad.
            Get<Dal.VipDao>().InseretPad(SheetId, Sequence, PayWay, CardId, CoinId, ExchangeRate, PayAmt, Memo);
        }
        public virtual string UpdateICBalance(string CardId, double SumAmt)
        {
            try
            {
                // Overwrites the balance with SumAmt and keeps Balance and EncryptBalance in step.
                // Returns an empty string on success; any exception becomes a message instead of
                // being rethrown.
                VipM model = Session.Load<VipM>(CardId);
                model.Balance = SumAmt;
                model.EncryptBalance = StreamUtil.Encrypt(BaseUtil.VarToStr(model.Balance), "12345679");
                Session.Update(model);

                return "";
            }
            catch
            {
                return "更新余额失败！";
            }
        }
        #endregion

        #region 批量储值
        /// <summary>
        /// 批量处理积分转储值
        /// </summary>
        /// <param name="SelectedKeys"></param>
        /// <returns></returns>
        public virtual List<VipM> Transfer_VipCard_IntergralToAmt(string SelectedKeys, double transferIntegral, double BalanceTrans, string TransferFlag, string TransferInterals, string OperId, string OperBranchId, List<string> list = null)
        {
            try
            {
                EntityParams pars = new EntityParams();
                pars.SqlFilter = "  a.Status = '2' ";
                // Keys are separated by semicolons. Quotes are doubled and each semicolon becomes
                // a closing-and-opening quote pair, so "V1;V2" becomes ('V1','V2'). Only members
                // with status "2" are included.
                SelectedKeys = SelectedKeys.Replace("'", "''").Replace(";", "','");
                pars.SqlFilter = pars.SqlFilter + " and a.Id in ('" + SelectedKeys + "') ";
                List<VipM> modelList = Session.ListByParams<VipM>(pars);

                foreach (VipM model in modelList)
                {
                    double balance = model.Balance;
                    double temp = 0;
                    // If the member's integral exceeds transferIntegral, the fixed BalanceTrans is
                    // credited. Otherwise the whole integral is converted at TransferInterals
                    // points per unit: 300 points with TransferInterals "100" credit 3.
                    if (model.Integral > transferIntegral)//兑余额
                    {
                        temp = BalanceTrans;
                    }
                    else
                    {
                        temp = BaseUtil.VarToFloat(model.Integral) / BaseUtil.VarToFloat(TransferInterals);
                    }

                    // The new balance is computed from the plain Balance column, encrypted here,
                    // and passed to the single-member transfer.
                    string BalanceAfter = StreamUtil.Encrypt(BaseUtil.VarToStr(balance + temp), "12345679");
                    Transfer_Vip_IntergralToAmt(model.Id, transferIntegral, BalanceTrans, TransferFlag, BalanceAfter, OperId, OperBranchId);
                }
                // The same filter is queried again so callers see the values after the procedures
                // ran. Any exception returns null instead.
                return Session.ListByParams<VipM>(pars);
            }
            catch (Exception)
            {
                return null;
            }



        }

        //批量储值只对储值卡使用
        public virtual bool Deposit_VipCard_ListNew(string VipId, double ActualAmt, double sumAmt, double PresentAmt, string OperId, string OperBranchId, bool ISIC, List<string> list, double BalanceBefore)
        {
            try
            {
                // The log line is added before the deposit, so it stays in list even if the
                // deposit fails and false is returned. The after-balance shown is BalanceBefore
                // plus sumAmt: 80 and 120 show 200.00.
                list.Add(string.Format("对会员充值，会员:{0}，充值金额:{1}元，赠送金额:{2}元，充值前余额:{3}元，充值后余额:{4}元", VipId, ActualAmt.ToString("f2"), PresentAmt.ToString("f2"), BalanceBefore.ToString("f2"), (BalanceBefore + sumAmt).ToString("f2")));
                // isList true with BalanceAfter 0 makes Deposit_VipCard read the balance from the
                // database. PayAmt equals ActualAmt, and no scheme or salesman is recorded.
                Deposit_VipCard(VipId, ActualAmt, PresentAmt,0, sumAmt, ActualAmt, 0, OperId, OperBranchId, ISIC, false, "", "",true);

            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 批量会员储值
        /// </summary>
        /// <param name="SelectedKeys">会员列表</param>
        /// <param name="ActualAmt">储值金额</param>
        /// <param name="sumAmt">储值合计金额</param>
        /// <param name="PresentAmt">赠送金额</param>
        /// <param name="OperId">操作人ID</param>
        /// <param name="OperBranchId">操作人所在部门</param>
        /// <param name="ISIC">是否是IC卡充值(是IC卡充值，余额变量即为卡内余额)</param>
        /// <param name="list">充值记录</param>
        /// <returns></returns>
        public virtual bool Deposit_VipCard_List(string SelectedKeys, double ActualAmt, double sumAmt, double PresentAmt, string OperId, string OperBranchId, bool ISIC, List<string> list)
        {
            try
            {
                EntityParams pars = new EntityParams();
                // Only selected members with status "2" are topped up.
                pars.SqlFilter = " a.Id in " + BuildIdInList(SelectedKeys) + " and a.Status = '2' ";
                List<VipM> modelList = Session.ListByParams<VipM>(pars);
                foreach (VipM model in modelList)
                {
                    // The before and after balances in the log come from the plain Balance column
                    // of the records read at the start.
                    list.Add(string.Format("对会员充值，会员:{0}，充值金额:{1}元，赠送金额:{2}元，充值前余额:{3}元，充值后余额:{4}元", model.Id, ActualAmt.ToString("f2"), PresentAmt.ToString("f2"), model.Balance.ToString("f2"), (model.Balance + sumAmt).ToString("f2")));
                    // Members are processed in query order. The first exception stops the loop and
                    // returns false, leaving list with lines up to and including the failed
                    // member.
                    Deposit_VipCard(model.Id, ActualAmt, PresentAmt, 0, sumAmt, ActualAmt, 0, OperId, OperBranchId, ISIC, false, "", "",true);
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }
        #endregion

        /// <summary>
        /// 将会员列表转换为SQL中的IN列表，每个卡号均作为字符串常量
        /// </summary>
        private static string BuildIdInList(string keys)
        {
            // Accepts keys with or without surrounding parentheses and with or without quotes, and
            // quotes each one afresh.
            string keyList = BaseUtil.VarToStr(keys).Trim();
            if (keyList.StartsWith("(") && keyList.EndsWith(")"))
            {
                keyList = keyList.Substring(1, keyList.Length - 2);
            }
            StringBuilder sb = new StringBuilder("(");
            foreach (string part in keyList.Split(','))
            {
                string id = part.Trim();
                // An already-quoted key is unwrapped and its doubled quotes undone before
                // re-escaping, so it is not quoted twice: "A01,'B''02', C03" becomes
                // ('A01','B''02','C03').
                if (id.Length >= 2 && id.StartsWith("'") && id.EndsWith("'"))
                {
                    id = id.Substring(1, id.Length - 2).Replace("''", "'");
                }
                if (sb.Length > 1)
                {
                    sb.Append(",");
                }
                // Every key is emitted, including empty ones, so null or empty input yields ('').
                sb.Append("'").Append(id.Replace("'", "''")).Append("'");
            }
            sb.Append(")");
            return sb.ToString();
        }

        #region 写卡查询
        public virtual DataTable WriteCardQuery(string VipClsId, string BeginCardId, string EndCardId)
        {
            // The reader is disposed once the table has been built.
            using (IDataReader reader = Get<Dal.VipDao>().WriteCardQuery(VipClsId, BeginCardId, EndCardId))
            {
                return ConvertTableFromReader(reader);
            }
        }
        #endregion

        #region ConvertTableFromReader
        /// <summary>
        /// 将Reader转成DataTable
        /// </summary>
        /// <param name="reader">Reader</param>
        /// <returns>DataTable</returns>
        public static DataTable ConvertTableFromReader(IDataReader reader)
        {
            DataTable dt = new DataTable();
            dt.Columns.Clear();
            //Head Info
            DataTable schemaTable = reader.GetSchemaTable();
            // A null schema means the command returned no result set. The table then gets a single
            // RowsAffected column holding reader.RecordsAffected.
            if (schemaTable != null)
            {
                for (int i = 0; i < schemaTable.Rows.Count; i++)
                {
                    DataRow schemaRow = schemaTable.Rows[i];
                    // Columns follow the schema rows in order, so row values are copied by
                    // ordinal. Only the current result set is read.
                    DataColumn myDataColumn = new DataColumn((string)schemaRow["ColumnName"], (Type)schemaRow["DataType"]);
                    dt.Columns.Add(myDataColumn);
                }

                while (reader.Read())
                {
                    DataRow row = dt.NewRow();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        row[i] = reader.GetValue(i);
                    }
                    dt.Rows.Add(row);
                }
            }
            else
            {
                DataColumn myDataColumn = new DataColumn("RowsAffected");
                dt.Columns.Add(myDataColumn);

                DataRow row = dt.NewRow();
                row[0] = reader.RecordsAffected;
                dt.Rows.Add(row);
            }
            // AcceptChanges leaves every row Unchanged, so a data adapter will not treat them as
            // pending inserts.
            dt.AcceptChanges();

            return dt;

        }
        #endregion

        #region 序列化卡号
        public virtual string Sn_Encrypt(string RandomSn)
        {
            // Only strings of 28 or more characters are transformed, matching the length
            // Create_Random produces; shorter ones are returned as given. The length is checked
            // before full-width and ASCII semicolons and question marks are removed.
            if (RandomSn.Length >= 28)
            {
                RandomSn = RandomSn.Replace("；", "").Replace("？", "").Replace(";", "").Replace("?", "");
                // The last eight characters of the cleaned string serve as the key for
                // StreamUtil.f_encrypt_str, so the same input always yields the same stored value.
                RandomSn = StreamUtil.f_encrypt_str(RandomSn, RandomSn.Substring(RandomSn.Length - 8, 8));
            }
            return RandomSn;
        }

        public virtual string Create_Random()
        {
            string str = "0123456789";
            int string_length = 28;
            int StrLength = str.Length;
            StringBuilder sb = new StringBuilder(string_length);
            // Uses a cryptographic generator with rejection sampling. Bytes 250 to 255 are drawn
            // again, so the remaining 250 values map onto the ten digits 25 times each and every
            // digit is equally likely.
            using (RandomNumberGenerator rd = RandomNumberGenerator.Create())
            {
                byte[] buffer = new byte[1];
                for (int i = 0; i < string_length; i++)
                {
                    do
                    {
                        rd.GetBytes(buffer);
                    } while (buffer[0] >= 250);
                    // For example, byte 137 gives 137 % 10 = 7 and appends "7".
                    sb.Append(str.Substring(buffer[0] % StrLength, 1));
                }
            }
            return sb.ToString();
        }
        public virtual bool QuerySn(string SnEncrypt)
        {
            return Get<VipDao>().QuerySn(SnEncrypt);
        }
        public virtual void UpdateSn(string CardID, string SnEncrypt)
        {
            Get<VipDao>().UpdateSn(CardID, SnEncrypt);
        }

        public virtual void UpdateSnByMag(string CardID, string SnEncrypt)
        {
            Get<VipDao>().UpdateSnByMag(CardID, SnEncrypt);
        }

        public virtual void UpdateICCard(string CardID)
        {
            Get<VipDao>().UpdateICCard(CardID);
        }

        public virtual void UpdateBalance(string CardId, string Balance, string EncryptBalance, string presentBalance)
        {
            // Values are passed as text; keeping EncryptBalance consistent with Balance is up to
            // the caller.
            Get<VipDao>().UpdateBalance(CardId, Balance, EncryptBalance,presentBalance);
        }
        #endregion

        /// <summary>
        /// 重置密码
        /// </summary>
        /// <param name="operId"></param>
        /// <param name="newPW"></param>
        public virtual void UpdatePsw(string operId, string newPW)
        {
            Get<Dal.VipDao>().UpdatePsw(operId, newPW);
        }

        /// <summary>
        /// 清除密码
        /// </summary>
        /// <param name="vipId"></param>
        public virtual void ClearPsw(string vipId)
        {
            Get<Dal.VipDao>().ClearPsw(vipId);
        }
        /// <summary>
        /// 获取所有会员ID以及姓名
        /// </summary>
        /// <returns></returns>
        public virtual Dictionary<string, string> GetAllVipNameWithIds()
        {
            using (IDataReader dataReader = Get<Dal.VipDao>().GetAllVipNames())
            {
            Dictionary<string, string> dicVipNames = new Dictionary<string, string>();
            while (dataReader.Read())
            {
                // Column 0 is the key and column 1 the value, both trimmed. Dictionary.Add throws
                // on a repeated id, which ends the read.
                dicVipNames.Add(dataReader[0].ToString().Trim(), dataReader[1].ToString().Trim());
            }
            return dicVipNames;
            }
        }
        /// <summary>
        /// 获取会员历史总积分和现有总积分
        /// </summary>
        /// <param name="viip"></param>
        public virtual void deleteTotalIntegral(VipM viip)
        {
            // Only the record's TotalIntegral and Integral values are passed to VipDao.
            Get<Dal.VipDao>().deleteTotalIntegral(viip.TotalIntegral, viip.Integral);
        }
        /// <summary>
        /// 获取会员历史总储值和现有总储值
        /// </summary>
        /// <param name="viip"></param>
        public virtual void deleteRechargingAmtl(VipM viip)
        {
            // Passes the same two fields, TotalIntegral and Integral, as deleteTotalIntegral does.
            Get<Dal.VipDao>().deleteRechargingAmt(viip.TotalIntegral, viip.Integral);
        }

        /// <summary>
        /// 获取指定会员的账户信息
        /// </summary>
        /// <param name="sql">Sql</param>
        /// <returns>账户信息</returns>
        public virtual DataSet GetVipCardInfo(string sql, string branchId = null)
        {
            return Get<Dal.VipDao>().GetVipCardInfo(sql, branchId);
        }

        /// <summary>
        /// 会员是否可退储值
        /// </summary>
        /// <param name="vipId">会员编号</param>
        /// <param name="rechargeSchemeId">储值方案编号</param>
        public virtual bool IsCanUnDeposit(string vipId, string rechargeSchemeId)
        {
            return Get<Dal.VipDao>().IsCanUnDeposit(vipId, rechargeSchemeId);
        }

        #region 生日--------------------
        public virtual int IsVipCount(string BengDate, string endDate)
        {
            return Get<Dal.VipDao>().IsVipCount(BengDate, endDate);
        }
        #endregion
        /// <summary>
        /// 根据会员编号删除会员
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public virtual bool deleteVipbyId(string id)
        {
            bool b = false;
            try
            {
                // True when VipDao reports at least one affected row.
                b = Get<Dal.VipDao>().deleteVipbyId(id)>0;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return b;
        }

        /// <summary>
        /// 根据会员ID获取会员当日的消费记录
        /// </summary>
        /// <param name="RechargeId"></param>
        /// <param name="VipId"></param>
        /// <returns></returns>
        public virtual DataTable GetVipConsumeItemById(string RechargeId, string VipId)
        {
            return DbUtil.ConvertTable(Get<Dal.VipDao>().GetVipConsumeItemById(RechargeId, VipId));
        }
        #region ----------生日-----------------------------------
        public virtual DataTable GetVipBirthday(string Operator)
        {
            return DbUtil.ConvertTable(Get<Dal.VipDao>().GetVipBirthday(Operator));
        }
        #endregion--------------------------------------------

        #region 使用范围--------

        /// <summary>
        /// 获取会员类型会员
        /// </summary>
        /// <param name="VipId"></param>
        /// <returns></returns>
        public virtual string GetVipClsId(string VipId)
        {
            return Get<Dal.VipDao>().GetVipClsId(VipId);
        }

        /// <summary>
        /// 获取门店使用范围
        /// </summary>
        /// <returns>门店使用范围</returns>
        public virtual DataTable InitUseScope(string VipClsId)
        {
            // When VipDao reports the class applies to all branches, every branch is listed;
            // otherwise only the class's configured scope.
            if (Get<Dal.VipDao>().VipClsIdIsAll(VipClsId))
            {
                return DbUtil.ConvertTable(Get<Dal.VipDao>().GetAllBranch(VipClsId));
            }
            else
            {
                return DbUtil.ConvertTable(Get<Dal.VipDao>().InitUseScope(VipClsId));
            }
        }
        #endregion

        #region
        public virtual bool isFirstDeposit(string vipId)
        {
            return Get<Dal.VipDao>().isFirstDeposit(vipId);
        }
        #endregion

        public virtual DataTable GetVipCardFlagDictionary()
        {
            return DbUtil.ConvertTable(Get<Dal.VipDao>().GetVipCardFlagDictionary());
        }

        public virtual DataTable GetVipCardFlag()
        {
            return DbUtil.ConvertTable(Get<Dal.VipDao>().GetVipCardFlag());
        }

        #region 储值赠送礼券
        /// <summary>
        /// 先生成电子礼券流水及赠送礼券流水
        /// </summary>
        /// <param name="SchemeId"></param>
        /// <param name="VipId"></param>
        /// <returns></returns>     
        public virtual DataTable CreateGiftTicketActivityEntry(string SchemeId, string VipId)
        {
            RechargeScheme_SendGift procModel = new RechargeScheme_SendGift();
            procModel.RechargeSchemeId = SchemeId;
            procModel.VipId = VipId;
            // Returns the procedure's result for the scheme and member as a DataTable.
            return this.Session.GetProcDataTable(procModel);
        }
        #endregion

        /// <summary>
        /// 获取人流信息
        /// </summary>
        /// <param name="selectDate"></param>
        /// <param name="branchNo"></param>
        /// <returns></returns>
        public virtual PassengerAnalysisEntry GetPassgerFlowInfo(string selectDate, string branchNo)
        {
            return Get<Dal.VipDao>().GetPassgerFlowInfo(selectDate, branchNo);
        }
        public virtual void InseretVipChangeFlow(string vipId, string VipClsId, string Status, string operId, string BranchId)
        {
            Get<Dal.VipDao>().InseretVipChangeFlow(vipId, VipClsId, Status, operId, BranchId);
        }
        public virtual void insertVipSaleManFlow(string vipId, string OldSaleManId, string NewSaleManId, string operId)
        {
            Get<Dal.VipDao>().insertVipSaleManFlow(vipId, OldSaleManId, NewSaleManId, operId);
        }
        public virtual System.Data.DataSet GetVipOverViewData(string ReportType, string BranchId, string tableCls, string beginDate, string endDate, string compareBeginDate = "", string compareEndDate = "")
        {
            // Passes every filter to Vip_Pr_VipOverViewData; the compare dates default to empty
            // strings.
            Vip_Pr_VipOverViewData procModel = new Vip_Pr_VipOverViewData();
            procModel.ReportType = ReportType;
            procModel.BranchId = BranchId;
            procModel.tableCls = tableCls;
            procModel.BeginDate = beginDate;
            procModel.EndDate = endDate;
            procModel.CompareBeginDate = compareBeginDate;
            procModel.CompareEndDate = compareEndDate;
            return this.Session.GetProcDataSet(procModel);
        }


        public virtual DataTable GetVipByKey(string vipId)
        {
            return DbUtil.ConvertTable(Get<Dal.VipDao>().GetMatchedVipKeys(vipId));
        }

        public virtual bool UpdatePropertyByIds(string keys, string propertyName, object propertyValue)
        {
            return Get<Dal.VipDao>().UpdatePropertyByIds(keys, propertyName, propertyValue);
        }
        /// <summary>
        /// 批量会员储值清零
        /// </summary>
        /// <returns></returns>
        [Transaction]
        public virtual bool VipDepositClear(List<string> listVipId, string operId, string branchId)
        {
            bool result = true;
            try
            { 
                // A null or empty list does nothing and returns true.
                if (listVipId!=null && listVipId.Count>0)
                {   
                    StringBuilder sbInsertVip = new StringBuilder();

                    // The temporary list is emptied and refilled in one batch: a seed row with an
                    // empty id, then one union all branch per id with quotes doubled. ["V1","O'K"]
                    // gives select '' VipId union all select 'V1' union all select 'O''K'.
                    sbInsertVip.Append("truncate table TempVipList;");
                    sbInsertVip.Append("insert into TempVipList(VipId) select '' VipId ");
                    foreach (string item in listVipId)
                    {
                        sbInsertVip.AppendFormat(" union all  select '{0}' ",BaseUtil.VarToStr(item).Replace("'", "''"));
                    }
                    // The table is filled before the clearing procedure runs.
                    this.Session.Execute(sbInsertVip.ToString(), null);

                    //重点填写储值记录
                    Vip_Pr_VipDepositClear event1 = new Vip_Pr_VipDepositClear();
                    event1.OperId = operId;
                    event1.BranchId = branchId;
                    // The procedure receives the encrypted form of "0", made with the same key as
                    // the other balance writes.
                    event1.EncryptBalance = StreamUtil.Encrypt("0", "12345679");
                    this.Session.ExecProc(event1);
                }
            }
            catch (Exception)
            {
                // Any failure is reported as false rather than rethrown.
                result = false;
            }
            return result;
        }


    }
}
