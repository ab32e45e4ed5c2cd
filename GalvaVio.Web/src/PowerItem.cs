/*
 * A value-type set of permission flags, one bool per operation such as browse, insert, update,
 * delete, export or approve. Being a struct, each copy is independent and every flag defaults to
 * false.
 */
namespace GalvaVio.Web
{
	/// <summary>
	/// 权限项
	/// </summary>
	public struct PowerItem
	{
		public bool CanBrowse;
		public bool CanInsert;
		public bool CanUpdate;
		public bool CanDelete;
		public bool CanExport;
		public bool CanPrint;
		public bool CanConfirm;
		public bool CanApprove;
		public bool CanRevApprove;
		public bool CanCopy;
		public bool CanStop;
		public bool CanRelease;
		public bool CanUpdSheet;
		public bool CanCancel;
		public bool CanMakeCard;
		public bool CanDeposit;
		public bool CanSendMsg;
		public bool CanLoadAll;
		public bool CanSendBegin;
		public bool CanSendCancel;
		public bool CanSendComplete;
		public bool Canlost;
		public bool Canresume;
		public bool Canreturn;
		public bool Candestroy;
		public bool Canbanchdo;
		public bool CanbDepositF;
		public bool CanSettingCol;
	}
}
