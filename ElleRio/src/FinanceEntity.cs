/*
 * Data contract that bundles SQL text with lists for parameter names, parameter values, data types
 * and returned parameters. Each list entry is a string array, and inParamesValue adds one more
 * level of nesting.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace ElleRio
{
     [DataContract]
    public class FinanceEntity
    {
         [DataMember]
         public List<string[]> backDataTypes { get; set; }
         [DataMember]
         public List<string[]> backParames { get; set; }
         [DataMember]
         public List<string[]> dataTypes { get; set; }
         [DataMember]
         public List<string[]> inParamesName { get; set; }
         [DataMember]
         public List<List<string[]>> inParamesValue { get; set; }
         [DataMember]
         public List<string[]> sqlStr { get; set; }
    }
}
