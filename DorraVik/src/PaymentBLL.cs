/*
 * Thin pass-through from payment-method callers to PaymentDao. Every method creates a new DAO and
 * returns its result unchanged, so this layer adds no checks, caching or state of its own.
 */
using System.Collections.Generic;
using System.Linq;
using JalnoVo;
using MiraRen;
using System.Data;

namespace DorraVik
{
    public class PaymentBLL
    {
        public Payment Select(string id)
        {
            PaymentDao dao = new PaymentDao();
            return dao.Select(id);
        }

        /// <summary>
        /// 加载支持的POS付款方式
        /// </summary>
        /// <returns></returns>
        public List<Payment> LoadPosPayMent()
        {
            return new PaymentDao().LoadPosPayMent();
        }

        public DataTable loadPayMent()
        {
            return new PaymentDao().loadPayMent();
        }

        /// <summary>
        /// The id list is handed to the DAO as is, with no check here for duplicates, empty lists
        /// or null.
        /// </summary>
        public bool SavePayment(List<string> payIdList)
        {
            PaymentDao dao = new PaymentDao();
            return dao.SavePayment(payIdList);
        }

        public bool checkPayment(Payment entity)
        {
            PaymentDao dao = new PaymentDao();
           return dao.checkPayment(entity);
        }
    }
}
