/*
 * Creates, updates and reads POS print templates and their pictures. New templates are inserted
 * with "select SCOPE_IDENTITY()" in the same batch so the new Id comes back as a string. Picture
 * inserts first delete any picture at the same template and position, which leaves at most one
 * picture per position. Some statements embed values through SqlUtil.GetSQLValue, while others
 * pass them as parameters.
 */
using System.Data;
using System.Data.SqlClient;
using LanteTec.Dal;
using ZalvoRa.Core;

namespace PelmeRa.Dal.Print
{
    public class PosTemplateDao : BaseDao
    {


        /// <summary>
        /// Name and width are embedded as SQL values; only the XML goes as a parameter, and a null
        /// XML is stored as "".
        /// </summary>
        public void InserPosTemplateName(string TemplateName, string XMLGE, string TemplateWidth)
        {
            string sqlString = "insert into PosTemplate(Name, XML,TemplateWidth) values(" + ZalvoRa.Core.SqlUtil.GetSQLValue(TemplateName) + ",@XML," + SqlUtil.GetSQLValue(TemplateWidth) + ")";
            SqlParameter[] prams = { new SqlParameter("@XML", XMLGE ?? "") };
            Context.Execute(sqlString, prams); ;
        }

        /// <summary>
        /// Only the take flag gets a default ("0" when null, empty or whitespace). The other values
        /// go to SqlParameter as given, so callers must pass non-null strings.
        /// </summary>
        public string InsertPosTemplate(string name, string templateWidth, string freshNotPrint, string PrintAutoLine, string PrintSalePriceDecimal, string xml, string evtatixTakeFlag, string printCartFlag)
        {
            string strSql = @" INSERT INTO dbo.POSTemplate
                                    ( Name ,
                                      TemplateWidth ,
                                      XML ,
                                      FreshNotPrintPriceAndNum,
                                      PrintAutoLine,
                                      PrintSalePriceDecimal,
                                      EvtatixTakeFlag,
                                      PrintCartFlag
                                    )
                            VALUES  ( @Name ,
                                      @TemplateWidth ,
                                      @XML ,
                                      @FreshNotPrintPriceAndNum,
                                      @PrintAutoLine,
                                      @PrintSalePriceDecimal,
                                      @EvtatixTakeFlag,
                                      @PrintCartFlag
                                    )";
            SqlParameter[] prams = {
                                    new SqlParameter("@Name",name),
                                    new SqlParameter("@TemplateWidth",templateWidth),
                                    new SqlParameter("@FreshNotPrintPriceAndNum",freshNotPrint),
                                    new SqlParameter("@PrintAutoLine",PrintAutoLine),
                                    new SqlParameter("@PrintSalePriceDecimal",PrintSalePriceDecimal),
                                    new SqlParameter("@XML",xml),
                                    new SqlParameter("@EvtatixTakeFlag",  string.IsNullOrWhiteSpace(evtatixTakeFlag)? "0" : evtatixTakeFlag),
                                    new SqlParameter("@PrintCartFlag",printCartFlag),
                                   };
            // SCOPE_IDENTITY returns the identity created by the insert in this same batch;
            // BaseUtil.VarToStr turns it into the returned string.
            return BaseUtil.VarToStr(Context.GetScalar(strSql + "; select SCOPE_IDENTITY()", prams));
        }


        /// <summary>
        /// Updates every listed template field by Id except EvtatixTakeFlag, which keeps its stored
        /// value.
        /// </summary>
        public void UpdatePosTemplateName(string id, string name, string templateWidth, string freshNotPrint, string PrintAutoLine, string PrintSalePriceDecimal, string xml, string PrintCartFlag)
        {
            string strSql = @" UPDATE  dbo.POSTemplate
                            SET     Name = @Name ,
                                    TemplateWidth = @TemplateWidth ,
                                    FreshNotPrintPriceAndNum = @FreshNotPrintPriceAndNum ,
                                     PrintAutoLine =@PrintAutoLine,
                                     PrintSalePriceDecimal=@PrintSalePriceDecimal,
                                     PrintCartFlag = @PrintCartFlag,
                                    XML = @XML
                            WHERE   Id = @Id";
            SqlParameter[] prams = {
                                    new SqlParameter("@Id",id),
                                    new SqlParameter("@Name",name),
                                    new SqlParameter("@TemplateWidth",templateWidth),
                                    new SqlParameter("@FreshNotPrintPriceAndNum",freshNotPrint),
                                    new SqlParameter("@PrintAutoLine",PrintAutoLine),
                                    new SqlParameter("@PrintSalePriceDecimal",PrintSalePriceDecimal),
                                    new SqlParameter("@PrintCartFlag",PrintCartFlag),
                                    new SqlParameter("@XML",xml)
                                   };
            Context.Execute(strSql, prams);
        }

        /// <summary>
        /// 根据模板ID，查找模板名称和XML
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public IDataReader SelectPosTemplateName(string id)
        {
            // Returns at most the Name and XML columns for the given id, embedded as a SQL value.
            string sqlString = "select Name,XML from PosTemplate where Id=" + SqlUtil.GetSQLValue(id);
            return Context.GetRecordReader(sqlString);
        }

        public string InsertPosTemplatePic(string templateId, string operId, string position, string PicWidth, string PicHeight)
        {
            // Deleting first keeps at most one picture per template position, so a repeated insert
            // replaces the earlier row.
            DeletePosTemplatePic(templateId, position);
            string sqlString = "insert into POSTemplatePic(TemplateId, OperId, Position,PicWidth,PicHeight) values(@TemplateId, @OperId, @Position,@PicWidth,@PicHeight)";
            SqlParameter[] prams = {
                                    new SqlParameter("@TemplateId", templateId ?? ""),
                                    new SqlParameter("@OperId", operId ?? ""),
                                    new SqlParameter("@Position", position ?? ""),
                                    new SqlParameter("@PicWidth", PicWidth ?? ""),
                                    new SqlParameter("@PicHeight", PicHeight ?? "")
                                   };
            // The insert and SCOPE_IDENTITY run in one batch; the new id is returned as text, or
            // "" when the scalar is null.
            object maxId = Context.GetScalar(sqlString + "; select SCOPE_IDENTITY()", prams);
            return (maxId == null ? "" : maxId.ToString());
        }

        public int DeletePosTemplatePic(string templateId, string position)
        {
            string sqlString = "delete POSTemplatePic where TemplateId=@TemplateId and Position=@Position";
            SqlParameter[] prams = {
                                    new SqlParameter("@TemplateId", templateId ?? ""),
                                    new SqlParameter("@Position", position ?? "")
                                   };
            // Returns the number of deleted rows, which is 0 when no picture was at that position.
            return Context.Execute(sqlString, prams);
        }



    }
}
