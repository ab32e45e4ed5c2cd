/*
 * Generation request input: start and end numbers, ProChar and LasChar strings, RandCode, a count,
 * a validity flag with days, and begin and end dates held as strings.
 */
namespace PelmeRa.Web.Models.Promotion
{
    public class GenerateModel
    {
        public int GiftValidPeriodFlag { get; set; }
        public string StartNo { get; set; }
        public string EndNo { get; set; }
        public string ProChar { get; set; }
        public string LasChar { get; set; }
        public int RandCode { get; set; }
        public int ValidDays { get; set; }
        public int Count { get; set; }
        public string BeginDate { get; set; }
        public string EndDate { get; set; }
    }

}
