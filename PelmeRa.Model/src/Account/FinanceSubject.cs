/*
 * Maps a finance subject code and its description to the FinanceSubject table, keyed by SubjectId.
 * It has no joins or derived columns, so each instance holds only these two values.
 */
using LanteTec.Model;
using PelmeRa.Model;
using System.Data.SqlClient;

namespace PelmeRa.Model.Account
{
    /// <summary>
    /// 财务科目表实体类
    /// </summary>
    [Desc("财务科目表")]
    [Table("FinanceSubject")]
    public class FinanceSubject : Entity
    {
        /// <summary>
        /// 科目编码PK
        /// </summary>		
        private string _subjectid;
        [PK]
        [Desc("科目编码")]
        public string SubjectId
        {
            get { return _subjectid; }
            set { _subjectid = value; }
        }
        /// <summary>
        /// 科目名称描述
        /// </summary>		
        private string _subjectname;
        [Desc("科目名称描述")]
        public string SubjectName
        {
            get { return _subjectname; }
            set { _subjectname = value; }
        }
    }
}
