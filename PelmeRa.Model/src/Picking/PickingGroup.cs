/*
 * Maps a picking group to the Picking table with two child lists declared on the Picking_no
 * column: its operators and its item lines. The two calculated properties read PickingOperatorList
 * on each access and flatten it into semicolon-separated text, so they reflect the list's current
 * contents.
 */
using System.Collections.Generic;
using LanteTec.Model;
using PelmeRa.Model.FreshGood;

namespace PelmeRa.Model.Picking
{
    [Desc("商品")]
    [Table("Picking")]
    public class PickingGroup:Entity
    {
        [PK]
        [Desc("拣货组编号")]
        public string Picking_no { get; set; }

        [Desc("拣货组名称")]
        public string Picking_name { get; set; }

        [OneToMany("Picking_no")]
        public List<PickingOperator> PickingOperatorList
        {
            get { return GetChildren<PickingOperator>("PickingOperatorList"); }
            set { SetChildren("PickingOperatorList", value); }
        }

        [Calc]
        public string PickingOperId 
        {
            get 
            {
                
                // Each id is appended with a trailing ';' and the last one is cut off afterwards:
                // ids "01" and "02" give "01;02;" and then "01;02"; an empty list gives "".
                string ids = "";
                PickingOperatorList.ForEach(x =>
                {
                    ids += x.OperatoeId + ";";
                });
                if (ids.Length>0)
                {
                    ids = ids.Substring(0, ids.Length - 1);
                }
                return ids;
            }
        }

        [Calc]
        public string PickingOperName
        {
            get
            {
                string names = "";
                PickingOperatorList.ForEach(x =>
                {
                    // A null Name concatenates as an empty string but still adds its separator, so
                    // names "A" and null give "A;;", trimmed to "A;".
                    names += x.Name + ";";
                });
                if (names.Length > 0)
                {
                    names = names.Substring(0, names.Length - 1);
                }
                return names;
            }
        }

        [OneToMany("Picking_no")]
        public List<PickingItem> Details
        {
            get { return GetChildren<PickingItem>("Details"); }
            set { SetChildren("Details", value); }
        }
               
    }
    [Desc("拣货人员")]
    [Table("PickingOperator")]
    [JoinTables(@" left join Operator b on b.Id = a.OperatoeId ")]
    public class PickingOperator : Entity
    {
        [PK]
        [Desc("流水号")]
        public double FlowId { get; set; }

        [Desc("拣货组编号")]
        public string Picking_no { get; set; }

        [Desc("序号")]
        public int Sequence { get; set; }

        /// <summary>
        /// The JoinTables clause matches OperatoeId against Operator.Id to derive Name; when no
        /// operator matches, Name is null.
        /// </summary>
        [Desc("拣货人员编号")]
        public string OperatoeId { get; set; }

        [Desc("拣货人员名称")]
        [Derive("b.Name")]
        public string Name { get; set; }
    }
}
