/*
 * Data contract for one photo capture: photo, face and branch ids, int Gender and Age, a string
 * OperDate, and a DateTime PhotographDate that holds DateTime.MinValue if it is never set.
 */
using System;
using System.Runtime.Serialization;

namespace ElleRio
{
    [DataContract]
    public class PhotoGraphEntity
    {
        [DataMember]
        public string PhotoGraphId { get; set; }
        [DataMember]
        public string FaceId { get; set; }
        [DataMember]
        public string BranchId { get; set; }
        [DataMember]
        public string OperDate { get; set; }
        [DataMember]
        public int Gender { get; set; }
        [DataMember]
        public int Age { get; set; }
        [DataMember]
        public DateTime PhotographDate { get; set; }
    }
}
