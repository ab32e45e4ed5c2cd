using System;

namespace VellaVio.Web
{
    /// <summary>
    /// Implemented by the host application and registered once through WebArchGlobal.Init; every
    /// service here goes through that single instance.
    /// </summary>
    public interface IArchGlobalAdapter
    {
        /// <summary>
        /// 用户ID
        /// </summary>
        string GetUserID();

        /// <summary>
        /// 用户名
        /// </summary>
        string GetUserName();

        /// <summary>
        /// 获取实体适配器
        /// </summary>
        IEntityAdapter GetEntityAdapter(Type entityType);

        /// <summary>
        /// 根据字符串获取实体类型
        /// </summary>
        Type GetEntityType(string entityType);

        /// <summary>
        /// 获取业务对象
        /// </summary>
        IBizAdapter GetBizAdapter(Type entityType);

        /// <summary>
        /// 准备请求输出的内容
        /// </summary>
        /// <param name="file">模板文件相对路径</param>
        /// <param name="content">模板文件的内容</param>
        string OnPrepareTemplate(string file, string content);

        /// <summary>
        /// 执行日志，记录执行的痕迹
        /// </summary>
        /// <param name="cap">行为（可以用行为URL)</param>
        /// <param name="desc">描述</param>
        void ExecLog(string cap, string desc);

        /// <summary>
        /// 记录日志
        /// </summary>
        /// <param name="cap">行为</param>
        /// <param name="desc">描述</param>
        void Log(string cap, string desc);

        /// <summary>
        /// 解密
        /// </summary>
        string Decrypt(string value);

        /// <summary>
        /// 加密
        /// </summary>
        string Encrypt(string value);

    }

}
