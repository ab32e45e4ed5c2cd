/*
 * Maps a card-writer settings row to an entity. It stores raw codes for branch, type, series and
 * port. Each code has a read-only name column resolved through left joins to Branch and to the
 * CardPort, CardType and CardSeries dictionaries. Because every join is a left join, a code with
 * no matching row still loads, and its name is null.
 */
using System;

using LanteTec.Model;

namespace PelmeRa.Model.Vip
{
    /// <summary>
    /// 写卡器设置表
    /// </summary>
    [Desc("写卡器设置表")]
    [Table("CardWriterSetting")]
    [JoinTables(@" left join Branch b on b.Id = a.BranchId
                   left join Dict:CardPort c on c.Id = a.Port
                   left join Dict:CardType d on d.Id = a.Type
                   left join Dict:CardSeries e on e.Id = a.Series ")]
    public class CardWriterSetting : Entity
    {
        /// <summary>
        /// Id is the primary key, a string code rather than a generated number.
        /// </summary>
        [PK]
        [Desc("写卡器编码")]
        public string Id { get; set; }

        [Desc("写卡器名称")]
        public string Name { get; set; }

        [Desc("机构编码")]
        public string BranchId { get; set; }

        [Desc("机构名称")]
        [Derive("b.Name")]
        public string BranchName { get; set; }

        /// <summary>
        /// Type holds the dictionary code; TypeName below reads the name from alias d, which is
        /// joined on this code.
        /// </summary>
        [Desc("写卡器类型")]
        public string Type { get; set; }

        [Desc("写卡器类型")]
        [Derive("d.Name")]
        public string TypeName { get; set; }

        /// <summary>
        /// Series is resolved the same way through alias e; SeriesName is null when the code has no
        /// dictionary row.
        /// </summary>
        [Desc("写卡器系列")]
        public string Series { get; set; }

        [Desc("写卡器系列")]
        [Derive("e.Name")]
        public string SeriesName { get; set; }

        /// <summary>
        /// Port is stored as a string code and resolved through alias c; the join does not check it
        /// against any physical port.
        /// </summary>
        [Desc("写卡器端口")]
        public string Port { get; set; }

        [Desc("写卡器端口")]
        [Derive("c.Name")]
        public string PortName { get; set; }

        [Desc("备注")]
        public string Memo { get; set; }
    }
}
