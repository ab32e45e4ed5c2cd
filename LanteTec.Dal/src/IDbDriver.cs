using System.Data;

namespace LanteTec.Dal
{
    //这个接口放在这里是为了方便分层设计
    ///SQLServer， OraclePLSQL， MySql的请实现此接口
    public interface IDbDriver
    {
        /// <summary>
        /// Query the database about stored procedure parameters
        /// and populate the parameter collection of the command
        /// </summary>
        /// <param name="cmd">The command object</param>
        void DeriveParameters(IDbCommand cmd);

        /// <summary>
        /// Support Pager
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="startIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        DataSet GetDataSet(IDbCommand cmd, int startIndex, int pageSize);

        /// <summary>
        /// 创建连接
        /// </summary>
        /// <param name="connectionString"></param>
        /// <returns></returns>
        IDbConnection CreateConnection(string connectionString);

        /// <summary>
        /// Declared without documentation; its meaning is left to each driver.
        /// </summary>
        bool UseParamName();
    }
}
