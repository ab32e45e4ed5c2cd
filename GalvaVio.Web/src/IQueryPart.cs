namespace GalvaVio.Web
{
	/// <summary>
	/// 查询部件
	/// </summary>
	public interface IQueryPart
	{
		void ExecSearch();
		void SetSearchValue(string value);
	}
}
