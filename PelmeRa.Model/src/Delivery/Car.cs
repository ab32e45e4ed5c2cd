/*
 * Maps one row of the Car table, keyed by a numeric flow number, and turns its status code into a
 * label in SQL.
 */
using LanteTec.Model;

namespace PelmeRa.Model.Delivery
{
    [Desc("车辆管理"), Table("Car")]
    public class Car : Entity
    {
        [PK, Desc("流水号")]
        public double FlowId { get; set; }
        [Desc("车牌号")]
        public string CarNo { get; set; }
        [Desc("车辆状态")]
        public string CarState { get; set; }
        /// <summary>
        /// A null CarState counts as '0', the first label; codes 0 to 3 get the four labels, and
        /// any other code yields null.
        /// </summary>
        [Desc("车辆状态"), Derive(@"(case isnull(a.CarState,'0') 
                  when '0' then '正常'
                  when '1' then '维修'
                  when '2' then '撤销' 
                  when '3' then '报废' end)")]
        public string CarStateName { get; set; }
        [Desc("核定载重")]
        public string ApprovedLoad { get; set; }
        [Desc("核定载人")]
        public string ApprovedPersonCount { get; set; }
        [Desc("车主姓名")]
        public string CarOwner { get; set; }
        [Desc("车辆型号")]
        public string CarModel { get; set; }
        [Desc("车辆颜色")]
        public string CarColor { get; set; }
        [Desc("车主身份证")]
        public string CarOwnerIdentityCardId { get; set; }
        [Desc("车主联系电话")]
        public string CarOwnerMobile { get; set; }
        /// <summary>
        /// The getter always rebuilds the text from CarNo and CarOwner, and the setter drops input:
        /// CarNo "A1" with CarOwner "W" gives "A1(W)", and a null owner gives "A1()".
        /// </summary>
        [Derive("''"), Title]
        public string CarDesc { get { return CarNo + "(" + CarOwner + ")"; } set { } }
    }
}
