namespace PelmeRa.Web.Controllers.Sys
{
    /// <summary>
    /// The page data SysBranchController.OnLoadPage hands the branch page (return new SysBranchPageData()): the
    /// page takes nothing beyond the entity, so it holds nothing. Written for that caller.
    /// </summary>
    public class SysBranchPageData
    {
    }
}
