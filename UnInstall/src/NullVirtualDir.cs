/*
 * Null-object VirtualDir with an empty name whose IsNull is true, so callers test IsNull.
 */
namespace UnInstall
{
    public class NullVirtualDir : VirtualDir
    {
        public NullVirtualDir()
            : base("")
        {
        }

        public override bool IsNull
        {
            get
            {
                return true;
            }
        }
    }
}
