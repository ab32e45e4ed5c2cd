/*
 * Holds one bulletin with a title, content, operator, dates and a read flag, with the dates kept
 * as strings.
 */
namespace JalnoVo
{
    public class BulletinContent
    {
        /// <summary>
        /// FlowId is an int here, unlike the double FlowId on several other records in this
        /// namespace.
        /// </summary>
        public int FlowId { get; set; }
        public string Ttitle { get; set; }//标题
        public string Content { get; set; }
        public string Oper { get; set; }
        public string OperDate { get; set; }
        public string ExpiryDate { get; set; }
        public string ReadFlag { get; set; }
    }
}
