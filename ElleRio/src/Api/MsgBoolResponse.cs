using System;

namespace ElleRio.Api
{
   /// <summary>
   /// 返回值包含Bool和Msg的响应
   /// </summary>
   public class MsgBoolResponse
    {
       /// <summary>
       /// 布尔值
       /// </summary>
       public Boolean Result { get; set; }
       /// <summary>
       /// 错误信息
       /// </summary>
       public string Msg { get; set; }
    }
}
