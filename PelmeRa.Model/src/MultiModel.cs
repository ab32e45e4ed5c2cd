namespace PelmeRa.Model
{
    /// <summary>
    /// The value of a multi-select picker: the picked codes and their names, each joined with
    /// ';' in the same order.
    /// </summary>
    public class MultiModel
    {
        public string Ids { get; set; }
        public string Names { get; set; }
    }
}
