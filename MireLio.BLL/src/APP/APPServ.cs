/*
 * Wraps single database calls for an app-facing service: sending a request XML to a stored
 * procedure and reading back an XML result, checking and inserting photograph records by face and
 * branch, triggering a message procedure for a face id, running caller-supplied SQL into a table,
 * and replacing an item's picture. Every method uses the shared Db helper the same way: it binds
 * named parameters first and then runs the statement or procedure that uses them, so parameters
 * must be added before the exec call. Exceptions are rethrown to the caller, and SaveItemPic first
 * rolls back a transaction it opened.
 */
using System;
using System.Data;
using System.Linq;
using Quanerel.Core;
using ElleRio;
namespace MireLio.BLL.APP
{
    public class APPServ : BaseServ
    {
        public static string GetAPPXML(string RequestXML, String custId = "")
        {
            string resultXML = "";
            // A null custId is turned into an empty string; the procedure call below receives only
            // RequestXML.
            if (custId == null)
            {
                custId = "";
            }
            try
            {
                // Both the input and the declared output parameter must be bound before the
                // procedure runs; the output is read back by the same name once it has finished.
                Db.AddXMLP("RequestXML", RequestXML);
                Db.AddXMLPOut("ResultXML");

                Db.ExecByOracle("WCF_Pr_Main");
                resultXML = Db.GetOutPValue("ResultXML").ToString();
            }

            catch (Exception err)
            {
                throw err;
            }
            return resultXML;
        }

        public static bool IsExistsTodayPassengerInfo(PhotoGraphEntity model)
        {
            try
            {
                // Only the calendar day is compared, formatted as yyyy-MM-dd, so a photograph
                // taken at any time of the same day matches a stored OperDate for that day.
                string strCheckDate = model.PhotographDate.ToString("yyyy-MM-dd");
                string strSql = @"select 1 from PhotoGraphEntity where OperDate=@OperDate and FaceId=@FaceId and BranchId=@BranchId";
                Db.AddStrP("OperDate", strCheckDate);
                Db.AddStrP("FaceId", model.FaceId);
                Db.AddStrP("BranchId", BaseUtil.VarToStr(model.BranchId));
                // No matching row leaves the scalar empty, and with 0 passed as the fallback to
                // VarToInt this yields false; any positive value yields true.
                return BaseUtil.VarToInt(Db.GetScalar(strSql), 0) > 0 ? true : false;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Runs the SQL text exactly as given and returns the first table of the result, or null
        /// when the result has no tables.
        /// </summary>
        public static DataTable GetRetailInfoBySQL(string sql)
        {
            DataTable tab = null;
            try
            {
                DataSet ds = Db.GetDateSetByText(sql);
                if (ds != null && ds.Tables.Count > 0)
                {
                    tab = ds.Tables[0];
                }
                return tab;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        
        public static bool InsertPassengerInfo(PhotoGraphEntity model)
        {
            try
            {
                // FaceId, BranchId, OperDate and the id are bound as parameters, while Age, Gender
                // and PhotographDate are written into the statement text by string.Format; the
                // date appears in DateTime's default ToString form inside quotes.
                string strSql = string.Format(@"insert into PhotoGraphEntity(PhotoGraphId,FaceId,BranchId,OperDate,Age,Gender,PhotographDate)
                                          values (@PhotoGraphId,@FaceId,@BranchId,@OperDate,{0},{1},'{2}')",
                    model.Age, model.Gender, model.PhotographDate);
                Db.AddStrP("PhotoGraphId", BaseUtil.VarToStr(model.PhotoGraphId));
                Db.AddStrP("FaceId", model.FaceId);
                Db.AddStrP("BranchId", BaseUtil.VarToStr(model.BranchId));
                Db.AddStrP("OperDate", BaseUtil.VarToStr(model.OperDate));

                Db.Exec(strSql);
                // True is returned whenever Exec does not throw; a failure reaches the caller only
                // as the rethrown exception.
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static bool SendVipPassengerMessage(PhotoGraphEntity model)
        {
            try
            {
                Db.AddStrP("FaceId", model.FaceId);
                // The face id bound just above is the only parameter this procedure receives.
                Db.ExecByOracle("Pm_SendMsg_By_FaceId");
            }
            catch (Exception err)
            {
                throw err;
            }
            return true;
        }

        #region 保存菜品图片
        /// <summary>
        /// Replaces an item's picture in one transaction and returns 0 on success. The no-op update
        /// on Item takes a lock on the item row before the existing ItemPic rows for that item are
        /// deleted and one new row is inserted with the image bytes, the HTML text and a fixed
        /// memo, so the item is left with exactly that one picture row.
        /// </summary>
        public static int SaveItemPic(string ItemId, string HTMLPric, byte[] bytes)
        {
            // inTrans is true only between BeginTrans and CommitTrans, so the catch rolls back
            // only a transaction that was started and not yet committed.
            bool inTrans = false;
            try
            {
                string strSql = string.Format(@"
update Item set Id=Id where Id=@ItemPic_ItemId
delete from ItemPic where ItemId =@ItemPic_ItemId
INSERT INTO ItemPic
        ([ItemId],[ItemPicture],[Memo],[HTMLPric],[PicId])
    VALUES
        (@ItemPic_ItemId
        ,@ItemPic_ItemPicture
        ,'店务通导入图片'
        ,@ItemPic_HTMLPric
        ,NULL)
");
                // These parameter names carry the @ prefix exactly as written in the SQL text, and
                // they are bound before the transaction begins.
                Db.AddStrP("@ItemPic_ItemId", ItemId);
                Db.AddPBlob("@ItemPic_ItemPicture", bytes);
                Db.AddStrP("@ItemPic_HTMLPric", HTMLPric);
                Db.BeginTrans();
                inTrans = true;
                Db.Exec(strSql.ToString());
                Db.CommitTrans();
                inTrans = false;
                return 0;
            }
            catch (Exception err)
            {
                if (inTrans)
                {
                    Db.RollBackTrans();
                }
                throw err;
            }
        }
        #endregion
    }
}
