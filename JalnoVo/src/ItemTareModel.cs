/*
 * Has the same four properties and types as ItemTare but is a separate type, so values have to be
 * copied property by property.
 */
namespace JalnoVo
{
    public class ItemTareModel
    {
        public double FlowId { get; set; }

        public string ItemId { get; set; }

        public string Name { get; set; }

        public string Weight { get; set; }
    }
}
