/*
 * Data contract for a picture tied to a template: ids for the picture, template and operator, a
 * position, the raw image bytes in FileData, a Func string, and width and height kept as strings.
 */
namespace ElleRio.BaseInfo
{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    public class POSTemplatePicEntity
    {
        [DataMember]
        public string Id { get; set; }


        [DataMember]
        public string TemplateId { get; set; }


        [DataMember]
        public string OperId { get; set; }


        [DataMember]
        public string Position { get; set; }


        [DataMember]
        public byte[] FileData { get; set; }


        [DataMember]
        public string Func { get; set; }


        [DataMember]
        public string PicWidth { get; set; }


        [DataMember]
        public string PicHeight { get; set; }
    }
}
