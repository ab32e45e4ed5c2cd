/*
 * Three entities for multi-level approval: which branches use a template, the ordered stages of a
 * template, and the operators or roles attached to each stage. They refer to each other by ids.
 * MultipleApproveBranch.TemplateId and MultipleApproveFlow.TemplateId point at a template, and
 * MultipleApproveFlowOper.FlowId points at a flow row's ID. The ClearOutStocktaking join reads
 * these tables to find a sheet's current stage name. Every persisted property is a plain get/set
 * over a private field.
 */
using LanteTec.Model;

namespace PelmeRa.Model
{
    #region 多级审核 - 适用机构表
    /// <summary>
    /// 多级审核 - 适用机构表
    /// </summary>
    [Table("MultipleApproveBranch")]
    [Desc("多级审核适用机构表")]
    public class MultipleApproveBranch : Entity
    {
        #region Model

        private int _id;

        /// <summary>
        /// ID
        /// </summary>
        [PK]
        [Desc("ID")]
        public int ID
        {
            set { _id = value; }
            get { return _id; }
        }

        /// <summary>
        /// _templateid is set to 0 explicitly, which is also the int default. A new branch row
        /// therefore has TemplateId 0 until a caller sets it.
        /// </summary>
        private int _templateid=0;
        /// <summary>
        /// 模板ID
        /// </summary>
        [Desc("模板ID")]
        public int TemplateId
        {
            set { _templateid = value; }
            get { return _templateid; }
        }

        private string _branchid;

        /// <summary>
        /// 机构ID
        /// </summary>
        [Desc("机构ID")]
        public string BranchId
        {
            set { _branchid = value; }
            get { return _branchid; }
        }

        #endregion
    }
    #endregion
    #region 多级审核 - 审核流程
    /// <summary>
    /// 多级审核 - 审核流程
    /// </summary>
    [Table("MultipleApproveFlow")]
    [Desc("审核流程")]
    public class MultipleApproveFlow : Entity
    {
        #region Model

        private int _id;

        /// <summary>
        /// ID
        /// </summary>
        [PK]
        [Desc("ID")]
        public int ID
        {
            set { _id = value; }
            get { return _id; }
        }

        private int _templateid;
        /// <summary>
        /// 模板ID
        /// </summary>
        [Desc("模板ID")]
        public int TemplateId
        {
            set { _templateid = value; }
            get { return _templateid; }
        }

        /// <summary>
        /// IsEditableInProgress carries CharBool, as ApproveFlag does on the sheet entities, so
        /// this flag is mapped the same way as those.
        /// </summary>
        private bool _iseditableinprogress;

        /// <summary>
        /// 中途是否允许修改
        /// </summary>
        [Desc("中途是否允许修改"),CharBool]
        public bool IsEditableInProgress
        {
            set { _iseditableinprogress = value; }
            get { return _iseditableinprogress; }
        }

        /// <summary>
        /// SeqNum orders the stages of a template. The stocktaking join matches it against a
        /// sheet's StageId to pick the stage name, so SeqNum values within one template act as
        /// stage identifiers.
        /// </summary>
        private int _seqnum=0;

        /// <summary>
        /// 顺序号
        /// </summary>
        [Desc("顺序号")]
        public int SeqNum
        {
            set { _seqnum = value; }
            get { return _seqnum; }
        }

        /// <summary>
        /// SeqName is the text that the stocktaking join exposes as StageName while a sheet is not
        /// yet approved.
        /// </summary>
        private string _seqname;

        /// <summary>
        /// 阶段名称
        /// </summary>
        [Desc("阶段名称")]
        public string SeqName
        {
            set { _seqname = value; }
            get { return _seqname; }
        }

        private string _remark;

        /// <summary>
        /// 备注
        /// </summary>
        [Desc("备注")]
        public string Remark
        {
            set { _remark = value; }
            get { return _remark; }
        }

        /// <summary>
        /// The amount is held in an int, so only whole amounts fit. The public name is spelled
        /// ThreasholdAmt, while the field is _thresholdamt.
        /// </summary>
        private int _thresholdamt;
        /// <summary>
        /// 最小审核金额
        /// </summary>
        [Desc("最小审核金额")]
        public int ThreasholdAmt
        {
            set { _thresholdamt = value; }
            get { return _thresholdamt; }
        }
        /// <summary>
        /// These four properties carry CalcAttribute and use auto-properties instead of the
        /// private-field pattern above. Nothing in this class fills them.
        /// </summary>
        [CalcAttribute]
        [Desc("角色")]
        public string RoleIds { get; set; }
        [CalcAttribute]
        [Desc("角色")]
        public string RoleName { get; set; }
        [CalcAttribute]
        [Desc("用户")]
        public string OperIds { get; set; }
        [CalcAttribute]
        [Desc("用户")]
        public string OperName { get; set; }

        #endregion
    }
    #endregion
    #region 多级审核 - 审核流程操作员
    /// <summary>
    /// 多级审核 - 审核流程操作员
    /// </summary>
    [Table("MultipleApproveFlowOper")]
    [Desc("审核流程操作员")]
    public class MultipleApproveFlowOper : Entity
    {
        #region Model

        private int _id;

        /// <summary>
        /// ID
        /// </summary>
        [PK]
        [Desc("ID")]
        public int ID
        {
            set { _id = value; }
            get { return _id; }
        }

        private string _operid;
        /// <summary>
        /// 人员ID
        /// </summary>
        [Desc("人员ID")]
        public string OperId
        {
            set { _operid = value; }
            get { return _operid; }
        }

        /// <summary>
        /// Flag decides what OperId holds: per its description, 0 means OperId names a person and 1
        /// means it names a role.
        /// </summary>
        private int _flag;
        /// <summary>
        /// 0人员1角色
        /// </summary>
        [Desc("0人员1角色")]
        public int Flag
        {
            set { _flag = value; }
            get { return _flag; }
        }

        /// <summary>
        /// FlowId ties this entry to the ID of a MultipleApproveFlow stage.
        /// </summary>
        private int _flowid;

        /// <summary>
        /// 流程ID
        /// </summary>
        [Desc("流程ID")]
        public int FlowId
        {
            set { _flowid = value; }
            get { return _flowid; }
        }

        #endregion
    }
    #endregion
}
