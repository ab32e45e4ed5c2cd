using JalnoVo;
using MiraRen;

namespace DorraVik
{
    /// <summary>
    /// Pass-through to BranchDao, as the other BLLs of this part.
    /// </summary>
    public class BranchBLL
    {
        public Branch Load(string Id)
        {
            return new BranchDao().Load(Id);
        }
    }
}
