/*
 * Plain holder, with no serialization attributes, for a name, a short name, a value, an EncryKey
 * string and an int EncryIndex.
 */
namespace ElleRio.Sys
{
    public class SysSoftWareAuth
    {
        public string Name { get; set; }
        public string ShortName { get; set; }
        public string Value { get; set; }
        public string EncryKey { get; set; }
        public int EncryIndex { get; set; }
    }
}
