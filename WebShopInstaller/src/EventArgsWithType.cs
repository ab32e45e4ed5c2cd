/*
 * Carries one value of any type T as EventArgs, readable and replaceable through Value.
 */
using System;

namespace WebShopInstaller
{
    public class EventArgsWithType<T> : EventArgs
    {
        #region 声明变量
        private T bo;
        #endregion

        #region 构造函数

        public EventArgsWithType(T value)
        {
            // Stores the value in bo through the Value setter.
            this.Value = value;
        }
        #endregion

        #region 属性

        public T Value
        {
            get { return this.bo; }
            set { this.bo = value; }
        }
        #endregion
    }
}
