/*
 * Serializable currency row holding a name, an exchange rate and a money cap; the class only
 * stores these values and performs no conversion.
 */
using System.Runtime.Serialization;

namespace ElleRio.BaseInfo
{
    [DataContract]
    public class CurrencyEntity
    {
        #region param

        /// <summary>
        /// 货币ID
        /// </summary>
        private string _CurrencyId;
        [DataMember]
        public string CurrencyId
        {
            get { return _CurrencyId; }
            set { _CurrencyId = value; }
        }
        /// <summary>
        /// 名称
        /// </summary>
        private string _Name;
        [DataMember]
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        /// <summary>
        /// 汇率
        /// </summary>
        private double _ExchangeRate;
        /// <summary>
        /// Stays 0 when unset or absent from input, so any caller multiplying by it must treat 0 as
        /// missing rather than as a real rate.
        /// </summary>
        [DataMember]
        public double ExchangeRate
        {
            get { return _ExchangeRate; }
            set { _ExchangeRate = value; }
        }
        /// <summary>
        /// 金额上限
        /// </summary>
        private int _MaxMoney;
        /// <summary>
        /// An int, so a limit with a fractional part cannot be held, and 0 is also the unset value.
        /// </summary>
        [DataMember]
        public int MaxMoney
        {
            get { return _MaxMoney; }
            set { _MaxMoney = value; }
        }
        /// <summary>
        /// 功能
        /// </summary>
        private string _Func;
        [DataMember]
        public string Func
        {
            get { return _Func; }
            set { _Func = value; }
        }
        #endregion

    }
}
