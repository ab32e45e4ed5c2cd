/*
 * Holds a multi-stage approval snapshot for one branch: a stage id, the current stage id, the
 * highest stage id and the list of past approval flow entries. Each property only reads or writes
 * its private field with no checks, so nothing keeps the stage ids in order.
 */
using System.Collections.Generic;
using PelmeRa.Model;

namespace PelmeRa.Web.Models
{
    /// <summary>
    ///  多级审核信息
    /// </summary>
    public class MultiApprove
    {
        private int stageId;

        private int currStageId;

        private int maxStageId;

        private string branchId;

        private List<MultiStageApproveFlow> historyDetails;

        #region Properities

        public int StageId
        {
            get { return stageId; }
            set { stageId = value; }
        }

        public int CurrStageId
        {
            get { return currStageId; }
            set { currStageId = value; }
        }

        public int MaxStageId
        {
            get { return maxStageId; }
            set { maxStageId = value; }
        }

        public string BranchId
        {
            get { return branchId; }
            set { branchId = value; }
        }

        public List<MultiStageApproveFlow> HistoryDetails
        {
            get { return historyDetails; }
            set { historyDetails = value; }
        }
        #endregion
    }
}
