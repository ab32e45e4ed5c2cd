/*
 * Defines the data shapes for member cards and their recharges, and the request and response
 * bodies of a QR-code payment HTTP interface. The entity classes derive from Entity and describe
 * their tables through attributes. Table names the table, and JoinTables supplies left joins in
 * which the main table is aliased a. Each Derive property takes a SQL expression over those
 * aliases, so a code column such as VipClsId pairs with a display column such as VipClsName.
 * VipRecharge is a header whose Details list holds VipRechargeEntry rows, which OneToMany ties to
 * it through SheetId. The Evtatix classes carry no table attributes: EvtatixSetInfo wraps a
 * request whose body is either a QR-code or an order-query body, both based on
 * EvtatixSetInfoParentBody, and the result classes hold the returned status, codes and body.
 */
using System;
using System.Collections.Generic;
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// Member card record. Every join is a left join, so a card whose class, branch, region, trade,
    /// introducer or staff code has no match still yields its row, with the matching name columns
    /// null. Dict:CardFlag, Dict:Status and Dict:SexFlag join dictionary lookups. VipTrade is
    /// joined three times (h, i, j), once per trade column, and Vip itself is joined again as vip
    /// on IntroduceCard.
    /// </summary>
    [Desc("会员档案")]
    [Table("Vip")]
    [JoinTables(@" left join VipCls b on b.Id = a.VipClsId 
                   left join Branch c on c.Id = a.BranchId
                   left join Dict:CardFlag d on d.Id = a.CardFlag
                   left join Dict:Status e on e.Id = a.Status
                   left join Dict:SexFlag f on f.Id = a.Sex 
                   left join VipRegion g on g.Id=a.VipRegionId
                   left join VipTrade h on h.Id=a.TradeId
                   left join VipTrade i on i.Id=a.TradeId2
                   left join VipTrade j on j.Id=a.TradeId3
                   left join BranchRegion branchRegion on branchRegion.Id = c.BranchRegion
                   left join BranchCls branchCls on branchCls.Id = c.BranchClsId
                   left join Vip vip on vip.Id=a.IntroduceCard 
                   left join Operator k on k.Id = a.SalesMan
                   left join Operator o on o.Id=a.AssistantID ")]
    public class VipM : Entity
    {
        /// <summary>
        /// Card number; the introducer join compares another Vip row's IntroduceCard against this
        /// column.
        /// </summary>
        [PK]
        [Desc("卡号")]
        public string Id { get; set; }

        [Desc("卡类别")]
        public string VipClsId { get; set; }
        /// <summary>
        /// VipClsId is matched against VipCls.Id under alias b, and this name reads b.Name, so an
        /// unknown class code gives a null name.
        /// </summary>
        [Desc("卡类别")]
        [Derive("b.Name")]
        public string VipClsName { get; set; }
        /// <summary>
        /// Taken from the card class row b, so every card of one class shows the same value here.
        /// </summary>
        [Desc("是否储值")]
        [Derive("b.SavingFlag")]
        public string SavingFlag { get; set; }

        [Desc("卡类型")]
        public string CardFlag { get; set; }
        [Desc("卡类型")]
        [Derive("d.Name")]
        public string CardFlagName { get; set; }

        [Desc("原始卡号")]
        public string OriginalId { get; set; }

        [Desc("卡流水号")]
        public string FlowId { get; set; }

        [Desc("卡状态")]
        public string Status { get; set; }

        /// <summary>
        /// isnull maps a null Status to '0', so a card with no status reads as 未制卡. A code outside
        /// '0' to '5', say '7', matches no branch and, since there is no else clause, yields null.
        /// </summary>
        [Desc("卡状态")]
        [Derive(@"(case isnull(a.Status,'0') 
                  when '0' then '未制卡'
                  when '1' then '未发卡'
                  when '2' then '正常'
                  when '3' then '无效'
                  when '4' then '挂失'
                  when '5' then '回收' end)")]
        public string StatusName { get; set; }

        /// <summary>
        /// The date fields are non-nullable DateTime, so a date that was never assigned holds
        /// DateTime.MinValue rather than null.
        /// </summary>
        [Desc("开始有效期")]
        public DateTime BeginDate { get; set; }

        [Desc("结束有效期")]
        public DateTime EndDate { get; set; }

        [Desc("制卡日期")]
        public DateTime MakeDate { get; set; }

        [Desc("发卡日期")]
        public DateTime SendDate { get; set; }

        [Desc("发卡机构编码")]
        public string BranchId { get; set; }
        [Desc("发卡机构")]
        [Derive("c.Name")]
        public string BranchName { get; set; }
        /// <summary>
        /// Region and class of the issuing branch come through two hops: Vip to Branch c on
        /// BranchId, then c.BranchRegion and c.BranchClsId to their own tables. Both are null when
        /// the branch itself has no match.
        /// </summary>
        [Desc("发卡机构区域编码")]
        [Derive("branchRegion.Id")]
        public string BranchRegionId { get; set; }
        [Desc("发卡机构区域名称")]
        [Derive("branchRegion.Name")]
        public string BranchRegionName { get; set; }
        [Desc("发卡机构类别编码")]
        [Derive("branchCls.Id")]
        public string BranchClsId { get; set; }
        [Desc("发卡机构类别名称")]
        [Derive("branchCls.Name")]
        public string BranchClsName { get; set; }

        [Desc("会员姓名")]
        public string Name { get; set; }

        [Desc("性别")]
        public string Sex { get; set; }
        /// <summary>
        /// Name of the sex code from the SexFlag dictionary; the code itself stays in Sex.
        /// </summary>
        [Desc("性别")]
        [Derive("f.Name")]
        public string SexFlag { get; set; }

        [Desc("身高")]
        public string Height { get; set; }

        [Desc("会员等级")]
        public string Grade { get; set; }

        [Desc("身份证号")]
        public string IdentityCardId { get; set; }

        [Desc("体重")]
        public string Weight { get; set; }

        [Desc("联系电话")]
        public string Tel { get; set; }

        [Desc("手机号码")]
        public string Mobile { get; set; }

        [CharBool]
        [Desc("接收短信标志")]
        public bool AcceptMessageFlag { get; set; }

        [Desc("邮编")]
        public string Zip { get; set; }

        [Desc("Email")]
        public string Email { get; set; }

        [Desc("QQ")]
        public string QQ { get; set; }

        [Desc("生日")]
        public DateTime Birthday { get; set; }

        [Desc("阴历生日")]
        public DateTime LunarBirthday { get; set; }

        [Desc("会员地址")]
        public string Addr { get; set; }

        [Desc("工作单位")]
        public string WorkUnit { get; set; }

        [Desc("区域")]
        public string VipRegionId { get; set; }
        [Desc("区域")]
        [Derive("g.Name")]
        public string VipRegionName { get; set; }

        /// <summary>
        /// Three trade slots, each joined to VipTrade under its own alias (h, i, j). The same trade
        /// code in two slots resolves to the same name.
        /// </summary>
        [Desc("会员特性1")]
        public string TradeId { get; set; }
        [Desc("会员特性1")]
        [Derive("h.Name")]
        public string TradeName { get; set; }

        [Desc("会员特性2")]
        public string TradeId2 { get; set; }
        [Desc("会员特性2")]
        [Derive("i.Name")]
        public string TradeName2 { get; set; }

        [Desc("会员特性3")]
        public string TradeId3 { get; set; }
        [Desc("会员特性3")]
        [Derive("j.Name")]
        public string TradeName3 { get; set; }

        [Desc("业务员")]
        public string SalesMan { get; set; }
        [Desc("业务员")]
        [Derive("k.Name")]
        public string SalesManName { get; set; }

        [Desc("押金")]
        public double Deposit { get; set; }

        [Desc("会费")]
        public double Dues { get; set; }

        [Desc("累计消费次数")]
        public double TotalConsTimes { get; set; }

        [Desc("累计消费金额")]
        public double TotalConsAmt { get; set; }

        [Desc("累计积分")]
        public double TotalIntegral { get; set; }

        [Desc("可用积分")]
        public double Integral { get; set; }

        [Desc("充值总额")]
        public double RechargingAmt { get; set; }

        [Desc("余额")]
        public double Balance { get; set; }

        /// <summary>
        /// Holds the balance as an encrypted string; DecryptBalance turns it back into a number on
        /// each read.
        /// </summary>
        [Desc("卡余额加密")]
        public string EncryptBalance { get; set; }

        [Desc("附属卡1")]
        public string AncillaryId1 { get; set; }

        [Desc("附属卡2")]
        public string AncillaryId2 { get; set; }

        [Desc("卡密码")]
        public string Password { get; set; }

        [Desc("其它1")]
        public string Other1 { get; set; }

        [Desc("其它2")]
        public string Other2 { get; set; }


        /// <summary>
        /// 微会员
        /// 该会员对应的微会员的ID
        /// </summary>
        [Desc("微会员ID")]
        public string Other3 { get; set; }



        [Desc("数值1")]
        public double Num1 { get; set; }

        [Desc("数值2")]
        public double Num2 { get; set; }

        [Desc("数值3")]
        public double Num3 { get; set; }

        [Desc("操作员")]
        public string OperId { get; set; }

        [Desc("操作日期")]
        public DateTime OperDate { get; set; }

        [Desc("注册日期")]
        public DateTime RegistDate { get; set; }

        [Desc("用户名")]
        public string LoginAccount { get; set; }

        [Desc("密码")]
        public string LoginPassword { get; set; }

        [Desc("会员卡号")]
        public string Sn { get; set; }

        [CharBool]
        [Desc("允许会员卡网上商城支付")]
        public bool VipOnlinePayFlag { get; set; }

        [Desc("介绍人卡号")]
        public string IntroduceCard { get; set; }

        /// <summary>
        /// Filled through the second join of Vip on IntroduceCard; an empty or unknown introducer
        /// card leaves the name null.
        /// </summary>
        [Desc("介绍人姓名")]
        [Derive("Vip.Name")]
        public string IntroduceCardName { get; set; }

        /// <summary>
        /// Stored as an encrypted string like EncryptBalance; DecryptSmallChange gives its numeric
        /// value.
        /// </summary>
        [Desc("电子零钱")]
        public string SmallChange { get; set; }

        [Desc("其中赠送金额")]
        public double PresentBalance { get; set; }

        [Desc("备注")]
        public string Memo { get; set; }

        [Desc("结婚纪念日")]
        public DateTime WeddingDate { get; set; }

        [Desc("宝宝生日")]
        public DateTime BabyBirthday { get; set; }

        [Desc("到时提醒")]
        public DateTime RemindDate { get; set; }

        /// <summary>
        /// Like SavingFlag, this comes from the card class row b rather than from a column of the
        /// card.
        /// </summary>
        [Desc("退卡标识")]
        [Derive("b.ReturnCardFlag")]
        public string ReturnCardFlag { get; set; }

        /// <summary>
        /// The getter always returns an empty string and the setter drops its value, so DepositAmt,
        /// PresentAmt, BalanceAfter, DepositStatus and SendFlag keep nothing. Assigning "100" and
        /// reading it back gives "".
        /// </summary>
        [Calc]
        [Desc("充值金额")]
        public string DepositAmt { get => "" ; set {} }//充值金额

        [Calc]
        [Desc("赠送金额")]
        public string PresentAmt { get => ""; set {} }//赠送金额

        [Calc]
        [Desc("充值后余额")]
        public string BalanceAfter { get => ""; set {} }//充值后余额

        [Calc]
        [Desc("充值结果")]
        public string DepositStatus { get => ""; set {} }//充值结果

        [Calc]
        [Desc("发卡结果")]
        public string SendFlag { get => ""; set {} }//发卡结果

        /// <summary>
        /// The select expression is an empty-string literal. The number comes from the getter,
        /// which decrypts EncryptBalance each time it is read, and assignments are discarded.
        /// </summary>
        [Derive("''")]
        [Desc("余额")]
        public double DecryptBalance {
            get
            {
                // No ciphertext means a zero balance, and Decrypt is never called on a null or
                // empty string.
                if (string.IsNullOrEmpty(EncryptBalance))
                {
                    return 0;
                }

                double ret = 0f;

                // The same fixed key is used here and in DecryptSmallChange. TryParse always
                // writes ret: decrypted text "12.5" gives 12.5, while text such as "abc" sets ret
                // to 0 with no error raised. Parsing follows the current culture's number format.
                double.TryParse(ZalvoRa.Core.StreamUtil.Decrypt(EncryptBalance, "12345679"), out ret);

                return ret;
            }

            // Setting the decrypted balance has no effect; the getter only reads EncryptBalance,
            // so that is the field whose change alters the result.
            set
            {
            }
        }

        [Derive("''")]
        [Desc("电子零钱")]
        public double DecryptSmallChange
        {
            get
            {
                // Same steps as DecryptBalance, applied to SmallChange: null or empty gives 0
                // without decrypting.
                if (string.IsNullOrEmpty(SmallChange))
                {
                    return 0;
                }

                double ret = 0f;

                // Text that does not parse as a double leaves ret at 0, so the caller sees 0.
                double.TryParse(ZalvoRa.Core.StreamUtil.Decrypt(SmallChange, "12345679"), out ret);

                return ret;
            }

            // Assignments are discarded; the value always follows SmallChange.
            set
            {
            }
        }

        [Desc("挂账信用额度")]
        public double CreditAmt { get; set; }//会员挂账总信用额度

        [Desc("可用挂账额度")]
        public double ValidCreditAmt { get; set; }//会员可用挂账额度
        
        /// <summary>
        /// Joined to Operator as alias o through a.AssistantID to fill AssistantName, separately
        /// from SalesMan, which joins Operator as k.
        /// </summary>
        [Desc("业务员")]
        public string AssistantId { get; set; }
        [Desc("业务员")]
        [Derive("o.Name")]
        public string AssistantName { get; set; }

        [Desc("可挂账机构范围")]
        public string VipCreditBranchGrantFlag { get; set; }//指定和继承
        /// <summary>
        /// Unlike the Calc properties above, GrantBranchId and GrantBranchName are ordinary
        /// auto-properties, so values assigned to them are kept on the object.
        /// </summary>
        [Calc]
        [Desc("可挂账机构")]
        public string GrantBranchId { get; set; }
        [Calc]
        [Desc("可挂账机构名称")]
        public string GrantBranchName { get; set; }
        [Desc("结账周期")]
        public int SettlePeriod { get; set; }//单位，天        

        /// <summary>
        /// Nothing in this class creates the list, so it is null on a new instance until assigned.
        /// </summary>
        [Desc("特色属性")]
        [Calc]
        public List<CustomProperty> PropertyListInfo { get; set; }        


        /// <summary>
        /// LabelListInfo and VipPhotoName select a constant empty-string literal, not a column of
        /// Vip.
        /// </summary>
        [Desc("手工标签")]
        [Derive(" '' ")]
        public string LabelListInfo { get; set; }

        [Desc("图片名称")]
        [Derive(" '' ")]
        public string VipPhotoName { get; set; }

        [Desc("最近消费时间")]
        public DateTime LastConsumeDate { get; set; }
    }

    /// <summary>
    /// Photo record keyed by a numeric FlowId; VipId holds a card number and Memo a note, with no
    /// joins declared.
    /// </summary>
    [Table("VipPhoto")]
    [Desc("会员照片")]
    public class VipPhoto : Entity
    {
        [PK]
        [Desc("FlowId")]
        public double FlowId { get; set; }

        [Desc("卡号")]
        public string VipId { get; set; }

        [Desc("备注")]
        public string Memo { get; set; }  
    }

    /// <summary>
    /// Recharge document header. Type joins SysSheetTemplate on SheetType to give TypeName, OperId
    /// joins Operator, BranchId joins Branch and VipId joins Vip for the member's name. All are
    /// left joins, so unmatched codes leave those names null.
    /// </summary>
    [Desc("会员充值主表")]
    [Table("VipRecharge")]
    [JoinTables(@"  left join SysSheetTemplate z on z.SheetType = a.Type
                    left join Operator b on b.Id = a.OperId 
                    left join Branch d on d.Id=a.BranchId
                    left join Vip g on g.Id = a.VipId")]
    public class VipRecharge : Entity
    {
        /// <summary>
        /// Document number; the linked VipRechargeEntry rows carry it in SheetId.
        /// </summary>
        [PK]
        [Desc("单据编号")]
        public string Id { get; set; }

        [Desc("单据类型")]
        public string Type { get; set; }
        [Desc("单据类型")]
        [Derive("z.SheetName")]
        public string TypeName { get; set; }

        [Desc("机构编码")]
        public string BranchId { get; set; }
        [Desc("机构名称")]
        [Derive("d.Name")]
        public string BranchName { get; set; }

        [Desc("会员卡号")]
        public string VipId { get; set; }
        [Desc("会员名称")]
        [Derive("g.Name")]
        public string VipName { get; set; }

        /// <summary>
        /// Amount, PayAmt, PresentAmt and LimitPresentAmt are separate stored doubles; nothing in
        /// this class computes one from another.
        /// </summary>
        [Desc("充值金额")]
        public double Amount { get; set; }

        [Desc("充值日期")]
        public DateTime BusinessDate { get; set; }

        [Desc("制单人")]
        public string OperId { get; set; }
        [Desc("制单人")]
        [Derive("b.Name")]
        public string OperName { get; set; }

        [Desc("制单日期")]
        public DateTime OperDate { get; set; }

        [Desc("制单机构")]
        public string OperBranchId { get; set; }

        [Desc("充值方案编码")]
        public string RechargeSchemeId { get; set; }

        [Desc("业务员")]
        public string SalesMan { get; set; }

        [Desc("付款金额")]
        public double PayAmt { get; set; }

        [Desc("赠送金额")]
        public double PresentAmt { get; set; }

        [Desc("专项赠送金额")]
        public double LimitPresentAmt { get; set; }

        [Desc("备注")]
        public string Memo { get; set; }

        [Desc("充值标志")]
        public string ReturnDeposit { get; set; }

        /// <summary>
        /// Read-only: each read calls GetChildren with the name Details, and OneToMany names
        /// SheetId as the VipRechargeEntry column that ties a line to this header.
        /// </summary>
        [OneToMany("SheetId")]
        public List<VipRechargeEntry> Details { get { return this.GetChildren<VipRechargeEntry>("Details"); } }       
    }

    /// <summary>
    /// One payment line of a recharge. PayWay is joined twice, to Payment as b and to the PayWay
    /// dictionary as e, and PayWayName reads b.Name. SellWay goes through the Sellway dictionary as
    /// d and CoinId through Currency as c.
    /// </summary>
    [Desc("会员充值子表")]
    [Table("VipRechargeEntry")]
    [JoinTables(@" left join Payment b on b.Id = a.PayWay 
                   left join Dict:Sellway d on d.Id = a.Sellway 
                   left join Dict:PayWay e on e.Id = a.PayWay 
                   left join Currency c on c.Id = a.CoinId   ")]
    public class VipRechargeEntry : Entity
    {
        [PK]
        [Desc("FlowId")]
        public string FlowId { get; set; }

        [Desc("单据编码")]
        public string SheetId { get; set; }

        [Desc("序号")]
        public int Sequence { get; set; }

        [Desc("销售方式")]
        public string SellWay { get; set; }
        [Desc("销售方式")]
        [Derive("d.Name")]
        public string SellWayName { get; set; }

        [Desc("付款方式")]
        public string PayWay { get; set; }
        [Desc("付款方式")]
        [Derive("b.Name")]
        public string PayWayName { get; set; }

        [Desc("券号")]
        public string CardId { get; set; }

        [Desc("币种")]
        public string CoinId { get; set; }
        [Desc("币种")]
        [Derive("c.Name")]
        public string CoinName { get; set; }

        [Desc("汇率")]
        public double ExchangeRate { get; set; }

        [Desc("付款金额")]
        public double PayAmt { get; set; }

        [Desc("备注")]
        public string Memo { get; set; }
    }

    /// <summary>
    /// Regions form a tree through ParentId. The self join b gives each region its parent's name,
    /// and a top region whose ParentId is empty or unmatched gets a null PName.
    /// </summary>
    [Desc("会员区域")]
    [Table("VipRegion")]
    [JoinTables(@" left join VipRegion b on b.Id=a.ParentId")]
    public class VipRegion : Entity
    {
        [PK]
        [Desc("区域编码")]
        public string Id { get; set; }

        [Desc("区域名称")]
        public string Name { get; set; }

        [Desc("上级区域编码")]
        public string ParentId { get; set; }
        [Desc("上级区域名称")]
        [Derive("b.Name")]
        public string PName { get; set; }

        [Desc("备注")]
        public string Memo { get; set; }
    }

    /// <summary>
    /// Trade lookup, read in Id order through OrderBy. VipM joins it three times, once per trade
    /// slot.
    /// </summary>
    [Desc("会员特性")]
    [Table("VipTrade")]
    [OrderBy(" a.Id ")]
    public class VipTrade : Entity
    {
        [PK]
        [Desc("特性编码")]
        public string Id { get; set; }

        [Desc("特性名称")]
        public string Name { get; set; }
    }

    /// <summary>
    /// Unlike the classes above, PVoucher has no Table or JoinTables attribute. It holds display
    /// names such as SheetName, OperName and BranchFlagName directly rather than codes joined to
    /// names.
    /// </summary>
    public class PVoucher : Entity
    {
        [PK]
        [Desc("单据编号")]
        public string Id { get; set; }

        [Desc("活动名称")]
        public string ActivityName { get; set; }        

        [Desc("促销方式")]
        public string SheetName { get; set; }

        [Desc("制单人")]
        public string OperName { get; set; }

        [Desc("起始日期")]
        public DateTime BeginDate { get; set; }

        [Desc("结束日期")]
        public DateTime EndDate { get; set; }

        [Desc("机构范围")]
        public string BranchFlagName { get; set; }

        [Desc("促销范围")]
        public string PromotionFlagName { get; set; }
    }

    /// <summary>
    /// 返回值包体
    /// </summary>
    public class EvtatixGetInitResultInfo
    {
        /// <summary>
        /// code and msg report the result of the init call. data carries the key and store details,
        /// and body reuses the QR-code result body type.
        /// </summary>
        public int code { get; set; } // 返回码
        public string msg { get; set; } // 返回信息

        public EvtatixGetInitResultInfo_data data { get; set; }

        public string timestamp { get; set; }

        public EvtatixGetQRcodePayResultInfoBody body { get; set; }
    }
    /// <summary>
    /// data包体
    /// 其中有workKey，每15分钟开启一次。
    /// </summary>
    public class EvtatixGetInitResultInfo_data
    {        
        /// <summary>
        /// A second status code inside data, separate from the outer code of the envelope.
        /// </summary>
        public int code { get; set; } // 返回状态码
        public string sign { get; set; } // 本次签名
        /// <summary>
        /// Described like EvtatixSetInfo.ticket, which its own comment says comes from the init
        /// call.
        /// </summary>
        public string workKey { get; set; } // 工作公钥
        public string prevTime { get; set; } // 上次获取时间
        public string message { get; set; } // 返回码描述
        public string storeId { get; set; } // 店铺外部id
        public string userId { get; set; } // 云后台用户ID
        public string deviceId { get; set; } // 设备自编号
        public string sid { get; set; } // 门店ID
        public string merchantAdminId { get; set; } // 商户管理员ID
        public string merchantId { get; set; } // 商户ID
        public string name { get; set; } // 店铺名称
        /// <summary>
        /// prevSign and prevTime keep the previous signature and its time beside the current sign
        /// and time.
        /// </summary>
        public string prevSign { get; set; } // 上次签名
        public string storeName { get; set; } // 门店名称
        public string id { get; set; } // 云后台店铺ID
        public string time { get; set; } // 本次签名时间
        public string productType { get; set; } // 云商品类型
        public string cid { get; set; } // 设备号
        public string loglevel { get; set; } // 日志级别 ,0全部日志，1错误及以上日志，2出错日志，推荐线上设置为1，依据此参数进行日志记录
    }
    /// <summary>
    /// 上传品牌营业信息返回值
    /// </summary>
    public class EvtatixGetUploadEvtatixItemResultInfo
    {
        /// <summary>
        /// Only a code and a message come back from the item upload.
        /// </summary>
        public int code { get; set; } // 返回码
        public string msg { get; set; } // 返回信息
    }
    /// <summary>
    /// 返回值查询订单包体
    /// </summary>
    public class EvtatixGetQuerryResultInfo
    {
        /// <summary>
        /// Creating the body here means a new instance starts with a non-null body; assigning null
        /// to body afterwards still replaces it.
        /// </summary>
        public EvtatixGetQuerryResultInfo()
        {
            this.body = new EvtatixGetQuerryResultInfoBody();
        }
        /// <summary>
        /// 状态码
        /// -1系统错误, 0错误, 1正确, -201非法请求, -202非法签名, -203 非法数字签名
        /// </summary>           
        public int status { get; set; }
        /// <summary>
        /// 成功或者失败信息
        /// </summary>
        public string message { get; set; }
        /// <summary>
        /// 结果码
        /// </summary>
        public string result_code { get; set; }
        /// <summary>
        /// 机构编码
        /// </summary>
        public string mch_code { get; set; }
        /// <summary>
        /// 系统当前返回时间
        /// </summary>
        public string timestamp { get; set; }
        /// <summary>
        /// 系统返回码, 0 成功查询, 201 请求非法, 202 签名错误, 203 非法数字签名, other订单错误
        /// </summary>
        public string err_code { get; set; }
        /// <summary>
        /// 系统返回码描述
        /// </summary>
        public string err_msg { get; set; }
        /// <summary>
        /// 签名
        /// </summary>
        public string sign { get; set; }


        /// <summary>
        /// 二维码对应的体
        /// </summary>
        public EvtatixGetQuerryResultInfoBody body { get; set; }
    }

    /// <summary>
    /// 返回包体
    /// </summary>
    public class EvtatixGetQuerryResultInfoBody
    {
        /// <summary>
        /// 支付状态
        /// </summary>
        public string pay_status { get; set; }
        /// <summary>
        /// 订单总金额（分）
        /// </summary>
        public int total_amount { get; set; }
        /// <summary>
        /// 无折扣金额（分）
        /// </summary>
        public int undiscount_amount { get; set; }
        /// <summary>
        /// 支付方式
        /// </summary>
        public string payType { get; set; }

        /// <summary>
        /// 支付时间（标准时间格式）系统记录
        /// </summary>
        public string pay_time { get; set; }
        /// <summary>
        /// 商家优惠金额
        /// </summary>
        public int shop_discount_amount { get; set; }
        /// <summary>
        /// 商家优惠金额文案
        /// </summary>
        public string shop_discount_amount_desc { get; set; }
        /// <summary>
        /// 平台优惠金额
        /// </summary>
        public int platform_discount_amount { get; set; }
        /// <summary>
        /// 平台优惠金额文案
        /// </summary>
        public string platform_discoun { get; set; }
        /// <summary>
        /// 商家优惠补贴
        /// </summary>
        public int shop_amount { get; set; }
        /// <summary>
        /// 用户优惠补贴
        /// </summary>
        public int user_amount { get; set; }
        /// <summary>
        /// 微微堂订单号
        /// </summary>
        public string orderNo { get; set; }
        /// <summary>
        /// 微微堂交易号
        /// </summary>
        public string evtatix_trade_no { get; set; }

        /// <summary>
        /// 第三方支付交易号
        /// </summary>
        public string trade_no { get; set; }

        /// <summary>
        /// 系统订单号
        /// </summary>
        public string out_trade_no { get; set; }
        /// <summary>
        /// 订单详情,这里是microtime值
        /// </summary>
        public string order_info { get; set; }

        /// <summary>
        /// 自定义字段
        /// </summary>
        public string attach { get; set; }
        /// <summary>
        /// 订单创建时间（标准时间格式）系统记录
        /// </summary>
        public string create_time { get; set; }
        /// <summary>
        /// 支付宝返回用户ID
        /// </summary>
        public string openid { get; set; }
        /// <summary>
        /// 订单确认码
        /// </summary>
        public string confirm_code { get; set; }
    }
    /// <summary>
    /// 上传品牌菜品营业信息（new版）
    /// </summary>
    [Serializable]
    public class EVTATIXItemNewEntry
    {
        /// <summary>
        /// Item entry for upload: price and box_price are floats while min_order_count is a string,
        /// and is_sold_out is an int flag.
        /// </summary>
        public string name { get; set; } // 菜品名称
        public string app_food_code { get; set; } // 自编码
        public float price { get; set; } // 价格
        public string min_order_count { get; set; } // 起点份数
        public float box_price { get; set; } // 打包费
        public int box_num { get; set; } // 包装量
        public string unit { get; set; } // 计量单位
        public string category_name { get; set; } // 语义分类名称
        public int is_sold_out { get; set; } // 是否沽清
    }
    /// <summary>
    /// 支付通用包体
    /// </summary>
    public class EvtatixSetInfoParentBody
    {
        /// <summary>
        /// Empty base class. In the shown code its role is to let EvtatixSetInfo.body hold either
        /// an EvtatixSetQRcodeBody or an EvtatixSetQuerryInfoBody.
        /// </summary>
        public EvtatixSetInfoParentBody()
        {
        }
    }

    /// <summary>
    /// Result of a QR-code payment request; body.code_url carries the QR code data.
    /// </summary>
    public class EvtatixGetQRcodePayResultInfo
    {
        /// <summary>
        /// A fresh instance starts with status 1, an empty result_code and an empty body whose
        /// code_url is still null, until response values replace them.
        /// </summary>
        public EvtatixGetQRcodePayResultInfo()
        {
            this.body = new EvtatixGetQRcodePayResultInfoBody();
            this.status = 1;
            this.result_code = "";
        }
        /// <summary>
        /// 状态编码 200 为正常，
        ///  0为错误， -1为系统异常
        /// </summary>
        public int status { get; set; }
        /// <summary>
        /// 返回描述，错误时请根据此描述进行重试操作
        /// </summary>
        public string message { get; set; }
        /// <summary>
        /// 结果码
        /// </summary>
        public string result_code { get; set; }
        /// <summary>
        /// 机构号
        /// </summary>
        public string mch_code { get; set; }
        /// <summary>
        /// 系统时间
        /// </summary>
        public string timestamp { get; set; }
        /// <summary>
        /// 返回码
        /// </summary>
        public string err_code { get; set; }
        /// <summary>
        /// 返回描述，当err_code = 0 时描述对应请求的状态， other时返回对应的代码说明
        /// </summary>
        public string err_msg { get; set; }
        /// <summary>
        /// 签名
        /// </summary>
        public string sign { get; set; }
        /// <summary>
        /// 二维码对应的体
        /// </summary>
        public EvtatixGetQRcodePayResultInfoBody body { get; set; }
    }
    /// <summary>
    /// 返回值包体
    /// </summary>
    public class EvtatixGetQRcodePayResultInfoBody
    {
        /// <summary>
        /// 二维码数据
        /// </summary>
        public string code_url { get; set; }
    }
    /// <summary>
    /// 收款二维码设置体body
    /// </summary>
    public class EvtatixSetQRcodeBody : EvtatixSetInfoParentBody
    {
        /// <summary>
        /// Every string starts empty and total_amount at 0, so unset fields hold empty strings
        /// rather than null. total_amount is an int count of fen: 1999 means 19.99, and an int tops
        /// out at 2,147,483,647.
        /// </summary>
        public EvtatixSetQRcodeBody()
        {
            // 微微堂订单编号
            this.orderNo = "";
            // 订单信息（json列表格式），对应微微堂提供的格式
            this.orderNo_info = "";
            //订单总价（单位：分），请根据订单总价以及传入的barcode进行判断其支付方式，如果此项设置错误会引起支付金额错误
            this.total_amount = 0;
            // 创建ip地址，记录当前操作主机的IP地址，web端设置为主机ip地址，pc端设置为机器上外网的ip地址
            this.mch_create_ip = "";
            // 交易结果的回调地址
            this.notify_url = "";
        }
        /// <summary>
        /// 微微堂订单编号
        /// </summary>
        public string orderNo { get; set; }
        /// <summary>
        /// 订单信息（json列表格式），对应微微堂提供的格式
        /// </summary>
        public string orderNo_info { get; set; }
        /// <summary>
        /// 订单总价（单位：分），请根据订单总价以及传入的barcode进行判断其支付方式，如果此项设置错误会引起支付金额错误
        /// </summary>
        public int total_amount { get; set; }
        /// <summary>
        /// 创建ip地址，记录当前操作主机的IP地址，web端设置为主机ip地址，pc端设置为机器上外网的ip地址
        /// </summary>
        public string mch_create_ip { get; set; }
        /// <summary>
        /// 交易结果的回调地址
        /// </summary>
        public string notify_url { get; set; }
    }
    /// <summary>
    /// 订单查询的body体
    /// </summary>
    public class EvtatixSetQuerryInfoBody : EvtatixSetInfoParentBody
    {
        /// <summary>
        /// 订单号
        /// </summary>
        public string orderNo { get; set; }
    }
    /// <summary>
    /// 支付通用主体
    /// </summary>
    public class EvtatixSetInfo
    {
        /// <summary>
        /// Defaults fix version 2.0, UTF-8 and MD5 signing, and body starts as a QR code request;
        /// an order query must replace body with EvtatixSetQuerryInfoBody.
        /// </summary>
        public EvtatixSetInfo()
        {
            // ticket is the only property not set here, so it stays null until a value from the
            // init call is assigned.
            this.service = "";
            this.version = "2.0";
            this.charset = "UTF-8";
            this.sign_type = "MD5";
            this.mch_code = "";
            this.timestamp = "";
            // sign starts empty. Under the rule documented on sign, it is built from timestamp,
            // ticket and the body JSON, so it can only be computed after those are set.
            this.sign = "";
            this.body = new EvtatixSetQRcodeBody();
        }
        /// <summary>
        /// 工作公钥，请调用init接口获取
        /// </summary>
        public string ticket { get; set; }
        /// <summary>
        /// 自定义参数，默认为此参数，如果传入参数需按照此参数传入
        /// </summary>
        public string version { get; set; }
        /// <summary>
        /// 服务名，根据不同请求传入不同的值（1002）
        /// </summary>
        public string service { get; set; }
        /// <summary>
        /// 编码
        /// </summary>
        public string charset { get; set; }
        /// <summary>
        /// 签名类型 默认为：MD5
        /// </summary>
        public string sign_type { get; set; }
        /// <summary>
        /// 商户编码
        /// </summary>
        public string mch_code { get; set; }
        /// <summary>
        /// 系统时间，默认为系统时间戳，在ticket有效期内都有效，但如果调用查询接口时，时间和系统时间相距5分钟 则返回：err_code = 203 err_msg = INVALID_TIMESTAMPS 返回timestamps过期
        /// </summary>
        public string timestamp { get; set; }
        /// <summary>
        /// 签名，加密方式如下：字符串拼接方式为：sign_key=''&amp;timestamp=''&amp;ticket=''&amp;param(json格式)=''&amp;sign_type=''的MD5值，json格式需要除去空格，其中ticket为此次相关请求获取的ticket，timestamp值跟字段timestamp一致，sign_key值为交易密钥，sign_type为MD5，param值为http提交的body参数体，也是已经转码的json格式。
        /// </summary>
        public string sign { get; set; }
        /// <summary>
        /// body各子请求的实际参数「根据接口提供的参数定义赋值即可」 data需要经过DES加密处理,最后需要经过urlencode处理
        /// </summary>
        public EvtatixSetInfoParentBody body { get; set; }
    }
}
