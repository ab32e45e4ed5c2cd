/*
 * Defines an item combination keyed by Id, with a parent item and its lines in Details, for
 * data-contract serialization.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    [DataContract]
    public class ItemCombineEntity
    {
        [DataMember]
        public string Id { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string CombineSplitFlag { get; set; }
        [DataMember]
        public string ParentItemId { get; set; }
        [DataMember]
        public string Memo { get; set; }
        [DataMember]
        public string OperDate { get; set; }
        [DataMember]
        public string ModifyDate { get; set; }
        /// <summary>
        /// Func is a free string whose values are not checked here.
        /// </summary>
        [DataMember]
        public string Func { get; set; }
        /// <summary>
        /// Details is null until assigned. Each entry's CombineId is not filled from Id here.
        /// </summary>
        [DataMember]
        public List<ItemCombineEntryEntity> Details { get; set; }
    }
}
