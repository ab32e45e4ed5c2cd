/*
 * Holds one tare record, with Weight as a string and FlowId as a double.
 */
namespace JalnoVo
{
    public class ItemTare
    {
        public double FlowId { get; set; }

        public string ItemId { get; set; }

        public string Name { get; set; }

        public string Weight { get; set; }
    }
}
