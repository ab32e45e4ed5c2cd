/*
 * Backs the card-writing page. It queries cards by member class and card id range, deletes
 * members, generates an unused card serial number, and writes a serial number to a card. Serial
 * numbers are compared and stored in encrypted form. GetRandomSn checks uniqueness on the
 * encrypted value but returns the plain one, and UpdateCardSn encrypts it again before writing.
 */
using System.Collections.Generic;
using System.Data;
using System.Web.Http;
using ZalvoRa.Core;
using PelmeRa.Model;
using PelmeRa.Bll;
using PelmeRa.Web.Controllers.Page;

namespace PelmeRa.Web.Controllers.Vip
{
    public class WriteCardController : BasePageController
    {
        protected override string GetFuncId()
        {
            return "0616";
        }

        [HttpPost]
        public List<QueryCardsResponseModel> QueryCards(QueryCardsRequestModel model)
        {
            // The class id is passed through StrUtil.DelBracket before querying.
            string vipClsId = StrUtil.DelBracket(model.VipClsId);
            DataTable cardTable = VipMBiz.Proxy.WriteCardQuery(vipClsId, model.BeginCardId, model.EndCardId);
            List<QueryCardsResponseModel> cards = new List<QueryCardsResponseModel>();
            // Each row is mapped by column name, and a missing column makes the DataRow indexer
            // throw. Values become text through their own ToString.
            foreach (DataRow row in cardTable.Rows)
            {
                cards.Add(new QueryCardsResponseModel
                {
                    Id = row["Id"].ToString(),
                    VipClsName = row["VipClsName"].ToString(),
                    VipStatusName = row["VipStatusName"].ToString(),
                    BeginDate = row["BeginDate"].ToString(),
                    EndDate = row["EndDate"].ToString(),
                    MakeDate = row["MakeDate"].ToString()
                });
            }
            return cards;
        }

        [HttpPost]
        public DeleteVipResponseModel DeteleVip(DeteleVipRequestModel model)
        {
            return new DeleteVipResponseModel
            {
                IsSuccess = VipMBiz.Proxy.deleteVipbyId(model.VipIds)
            };
        }

        [HttpGet]
        public SetRandomSnResponseModel GetRandomSn()
        {
            string cardSn = string.Empty;
            string encryptedSn;
            // Keeps drawing random serials until the encrypted form is not found. There is no
            // attempt limit.
            do
            {
                cardSn = VipMBiz.Proxy.Create_Random();
                encryptedSn = VipMBiz.Proxy.Sn_Encrypt(cardSn);
            } while (VipMBiz.Proxy.QuerySn(encryptedSn));
            return new SetRandomSnResponseModel { CardSn = cardSn };
        }

        [HttpPost]
        public void UpdateCardSn(UpdateCardSnRequestModel model)
        {
            // IsMag "0" writes through UpdateSn, and any other value writes through UpdateSnByMag.
            // The log label below is chosen by the same test.
            if (model.IsMag == "0")
            {
                VipMBiz.Proxy.UpdateSn(model.CardId, VipMBiz.Proxy.Sn_Encrypt(model.CardSn));
            }
            else
            {
                VipMBiz.Proxy.UpdateSnByMag(model.CardId, VipMBiz.Proxy.Sn_Encrypt(model.CardSn));
            }
            string action = model.IsMag == "0" ? "磁卡制卡" : "磁卡加磁";
            // Logged only after the update call returns, so a throwing update leaves no log entry.
            Share.LogAction(action, action + "，卡号:" + model.CardId, "", "");
        }
    }

    public class UpdateCardSnRequestModel
    {
        public string CardId { get; set; }
        public string CardSn { get; set; }
        /// <summary>
        /// Compared as the string "0". Every other value, including null, takes the second branch.
        /// </summary>
        public string IsMag { get; set; }
    }

    public class SetRandomSnResponseModel
    {
        public string CardSn { get; set; }
    }

    public class DeteleVipRequestModel
    {
        public string VipIds { get; set; }
    }

    public class DeleteVipResponseModel
    {
        public bool IsSuccess { get; set; }
    }

    public class QueryCardsRequestModel
    {
        public string VipClsId { get; set; }
        public string BeginCardId { get; set; }
        public string EndCardId { get; set; }
    }

    public class QueryCardsResponseModel
    {
        public string Id { get; set; }
        public string VipClsName { get; set; }
        public string VipStatusName { get; set; }
        public string BeginDate { get; set; }
        public string EndDate { get; set; }
        public string MakeDate { get; set; }
    }
}
