using System.Collections.Generic;
using LanteTec.Model;
using PelmeRa.Model.BaseInfo;

namespace PelmeRa.Model
{
    /// <summary>
    /// 机构信息表
    /// </summary>
    [Desc("机构信息")]
    [Table("Branch")]
    [Join("Branch", "p", "p.id = a.ParentId")]
    [Join("Branch", "c", "c.id = a.DeliveryBranchId")]
    [Join("Branch", "f", "f.id = a.DefaultPOSStorage")]
    [Join("LeagueGrade", "k", "k.id = a.LeagueId")]
    [Join("BranchRegion", "b", "b.id = a.BranchRegion")]
    [Join("Dict:Property", "d", "d.Id=a.Property")]
    [Join("Dict:DeliveryPriceFlag", "e", "e.Id=a.DeliveryPriceFlag")]
    [Join("BranchCls", "g", "g.id = a.BranchClsId")]
    [Join("BranchManageScope", "h", "h.id = a.ManageScope")]
    public class Branch : Entity
    {
        /// <summary>
        /// 机构编码
        /// </summary>
        [PK]
        [Desc("机构编码")]
        public string Id { get; set; }

        /// <summary>
        /// 机构名称
        /// </summary>
        [Title]
        [Desc("机构名称")]
        public string Name { get; set; }

        /// <summary>
        /// 上级机构
        /// </summary>
        [Desc("上级机构")]
        public string ParentId { get; set; }

        /// <summary>
        /// 上级机构名称
        /// </summary>
        [Desc("上级机构")]
        [Derive("p.Name")]
        public string PName { get; set; }

        /// <summary>
        /// 属性
        /// </summary>
        [Desc("属性")]
        public string Property { get; set; }

        /// <summary>
        /// 属性名称
        /// </summary>
        [Desc("机构属性")]
        [Derive("d.Name")]
        public string PropertyName { get; set; }

        /// <summary>
        /// 配送管理机构
        /// </summary>
        [Desc("配送管理机构")]
        public string DeliveryBranchId { get; set; }

        /// <summary>
        /// 配送管理机构
        /// </summary>
        [Desc("配送中心")]
        [Derive("c.Name")]
        public string DeliveryBranchName { get; set; }

        /// <summary>
        /// 配送管理机构配送标识
        /// </summary>
        [Desc("配送中心配送标志")]
        [Derive("c.DeliveryFlag")]
        public string DeliveryBranchFlag { get; set; }

        /// <summary>
        /// 配送价格
        /// </summary>
        [Desc("配送价格类型")]
        public string DeliveryPriceFlag { get; set; }

        /// <summary>
        /// 配送价格名称
        /// </summary>
        [Desc("配送价格")]
        [Derive("e.Name")]
        public string DeliveryPriceFlagName { get; set; }

        /// <summary>
        /// 配送中心标识
        /// </summary>
        [Desc("配送中心属性")]
        [CharBool]
        public bool DeliveryFlag { get; set; }

        /// <summary>
        /// 送货天数
        /// </summary>
        [Desc("送货天数")]
        public int DeliveryDays { get; set; }

        /// <summary>
        /// 补货周期
        /// </summary>
        [Desc("补货周期")]
        public int ReplenishCycle { get; set; }

        /// <summary>
        /// 加盟商编码
        /// </summary>
        [Desc("加盟商编码")]
        public string LeagueId { get; set; }
        /// <summary>
        /// LeagueIdName is not a column of Branch. It is read as k.Name, where k is the LeagueGrade
        /// join on k.id = a.LeagueId declared on this class. The alias here must match that Join
        /// attribute, so renaming or removing alias k breaks this derived column. Every Derive on
        /// Branch follows the same rule with its own alias: p, c, f, b, d, e, g and h. When
        /// LeagueId matches no LeagueGrade row, the name reads as whatever that join yields for an
        /// unmatched row.
        /// </summary>
        [Derive("k.Name")]
        public string LeagueIdName { get; set; }

        /// <summary>
        /// 配送加价率
        /// </summary>
        [Desc("配送加价率")]
        [Precision(4)]
        public double DeliveryRisingRate { get; set; }

        /// <summary>
        /// 使用会员卡标志
        /// </summary>
        [Desc("是否使用会员卡")]
        [CharBool]
        public bool SavingCardFlag { get; set; }

        /// <summary>
        /// 机构区域
        /// </summary>
        [Desc("机构区域")]
        public string BranchRegion { get; set; }

        /// <summary>
        /// 机构区域
        /// </summary>
        [Desc("机构区域")]
        [Derive("b.Name")]
        public string BranchRegionName { get; set; }

        /// <summary>
        /// 助记码
        /// </summary>
        [Desc("助记码")]
        public string MnemonicCode { get; set; }

        /// <summary>
        /// 系统码
        /// </summary>
        [Desc("系统码")]
        public string SystemId { get; set; }

        /// <summary>
        /// 联系人
        /// </summary>
        [Desc("联系人")]
        public string Linkman { get; set; }

        /// <summary>
        /// 地址
        /// </summary>
        [Desc("地址")]
        public string Addr { get; set; }

        /// <summary>
        /// 邮编
        /// </summary>
        [Desc("邮编")]
        public string Zip { get; set; }

        /// <summary>
        /// 电子邮箱
        /// </summary>
        [Desc("电子邮件地址")]
        public string Email { get; set; }

        /// <summary>
        /// 联系电话
        /// </summary>
        [Desc("联系电话")]
        public string Tel { get; set; }

        /// <summary>
        /// 传真
        /// </summary>
        [Desc("传真")]
        public string Fax { get; set; }

        /// <summary>
        /// 上下级关系
        /// </summary>
        [Desc("关系")]
        public string Relation { get; set; }

        /// <summary>
        /// 营业面积
        /// </summary>
        [Desc("营业面积")]
        public int OperatingArea { get; set; }

        /// <summary>
        /// 营业人数
        /// </summary>
        [Desc("营业人数")]
        public int People { get; set; }

        /// <summary>
        /// 显示标志
        /// </summary>
        [Desc("显示标志")]
        [CharBool]
        public bool DisplayFlag { get; set; }

        /// <summary>
        /// 出入库标志
        /// </summary>
        [Desc("出入库标志")]
        [CharBool]
        public bool InOutStockFlag { get; set; }

        /// <summary>
        /// 机构营业员标志
        /// </summary>
        [Desc("启用营业员")]
        [CharBool]
        public bool SalesManFlag { get; set; }

        /// <summary>
        /// 前端收银界面标志
        /// </summary>
        [Desc("是否具零售功能")]
        [CharBool]
        public bool POSFlag { get; set; }

        /// <summary>
        /// 缺省前台出货仓库
        /// </summary>
        [Desc("缺省前台出货仓库")]
        public string DefaultPOSStorage { get; set; }
        /// <summary>
        /// 缺省前台出货仓库名称
        /// </summary>
        [Desc("缺省前台出货仓库")]
        [Derive("f.Name")]
        public string DefaultPOSStorageName { get; set; }

        /// <summary>
        /// 其它1
        /// </summary>
        [Desc("其它1")]
        public string Other1 { get; set; }

        /// <summary>
        /// 其它2
        /// </summary>
        [Desc("其它2")]
        public string Other2 { get; set; }

        /// <summary>
        /// 零头处理方式
        /// </summary>
        [Desc("零头处理方式")]
        public string RoundFlag { get; set; }

        /// <summary>
        /// 缴款银行
        /// </summary>
        [Desc("缴款银行")]
        public string PaymentBank { get; set; }

        /// <summary>
        /// 缴款账号
        /// </summary>
        [Desc("缴款账号")]
        public string PaymentAccountNo { get; set; }

        /// <summary>
        /// 使用标志
        /// </summary>
        [Desc("使用标志")]
        [CharBool]
        public bool UseFlag { get; set; }

        /// <summary>
        /// 是否打印小票
        /// </summary>
        [Desc("是否打印小票")]
        [CharBool]
        public bool ReceiptPrintFlag { get; set; }

        /// <summary>
        /// 小票打印模板
        /// </summary>
        [Desc("小票打印模板")]
        public string PosPrintTemplate { get; set; }

        /// <summary>
        /// 机构类别编码
        /// </summary>
        [Desc("机构类别")]
        public string BranchClsId { get; set; }
        /// <summary>
        /// 机构类别名称
        /// </summary>
        [Desc("机构类别")]
        [Derive("g.Name")]
        public string BranchClsName { get; set; }

        /// <summary>
        /// 加盟商价格类型
        /// </summary>
        [Desc("加盟商价格类型")]
        public string PriceType { get; set; }

        /// <summary>
        /// 经营范围（经营范围模板编码）
        /// </summary>
        [Desc("经营范围")]
        public string ManageScope { get; set; }
        /// <summary>
        /// 经营范围名称
        /// </summary>
        [Desc("经营范围名称")]
        [Derive("h.Name")]
        public string ManageScopeName { get; set; }

        /// <summary>
        /// 加盟商信用额度 
        /// </summary>
        [Desc("加盟商信用额度")]
        public double LeagueCreditLine { get; set; }

        /// <summary>
        /// 24小时营业方式
        /// </summary>
        [Desc("是否开启24小时营业")]
        [CharBool]
        public bool DutyTimeFlag { get; set; }

        /// <summary>
        /// 当班时间
        /// </summary>
        [Desc("当班时间")]
        public string BranchDutyTime { get; set; }

        /// <summary>
        /// 电子发票地址
        /// </summary>
        [Desc("电子发票地址")]
        public string EInvoiceUrl { get; set; }

        /// <summary>
        /// 自动收货
        /// </summary>
        [Desc("允许配送单自动收货")]
        [CharBool]
        public bool IsAutoRecieved { get; set; }

        /// <summary>
        /// 周边门店
        /// </summary>
        [Desc("周边门店")]
        [Calc]
        public object AroundBranchList { get; set; }

        /// <summary>
        /// 有数商品
        /// </summary>
        [Desc("有数商品目录")]
        [Calc]
        public object YsItemList { get; set; }

        /// <summary>
        /// 自定义信息
        /// </summary>
        [Calc]
        public List<CustomProperty> CustomerProData { get; set; }

        /// <summary>
        /// 要货开始时间
        /// </summary>
        [Desc("要货开始时间")]
        public string RequestBeginTime { get; set; }

        /// <summary>
        /// 要货结束时间
        /// </summary>
        [Desc("要货结束时间")]
        public string RequestEndTime { get; set; }
    }
}
