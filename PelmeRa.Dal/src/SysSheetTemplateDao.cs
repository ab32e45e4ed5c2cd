/*
 * Queries SysSheetTemplate, joined where needed with SysFunc, SysModule and SysSetting, to list
 * sheet types for template lists, printing, paging checks and audit trees. Most methods return an
 * open IDataReader; IsSheetPage and ListTypeId reduce a scalar to a bool or a string. Several
 * queries widen their type lists depending on System_MultiVersion_Type, which is read from
 * SysSetting when the query runs. GetRedState checks on the server that the named table has a
 * RedState column before selecting it.
 */
using System.Data;
using System.Data.SqlClient;
using LanteTec.Dal;
using ZalvoRa.Core;

namespace PelmeRa.Dal
{
    public class SysSheetTemplateDao : BaseDao
    {
        /// <summary>
        /// 获取系统单据模板
        /// </summary>
        /// <param name="searchType">0基础,1自定义</param>
        /// <param name="sqlWhere"></param>
        /// <returns></returns>
        public IDataReader GetSysSheetTemplate(int searchType, string sqlWhere = "")
        {
            // 'where 1=1' lets each later filter start with AND.
            string sql = @" select 
                            SheetType,
                            SheetName
                            from SysSheetTemplate where 1=1 ";
            // searchType 0 excludes a fixed list. Any other value includes a fixed list, plus CQ
            // when System_MultiVersion_Type is 'E'.
            if (searchType == 0)
            {
                sql += " AND SheetType not in('RT','HT','DA','PH','PT','RA','RM','ZP','DH','VR') ";
            }
            else {
                sql += @" AND (SheetType  in('PI','GI','RO','RT','SI','RI','DS','DI','DR','DP','TB','TR','IO','PQ','PH','PW','OO','SC','DF','VD','CA','JC','JG','PE','SZ') 
                or (SheetType='CQ' and Exists(select *  from SysSetting where  Id='System_MultiVersion_Type' and Value='E')))";
            }
            if (!string.IsNullOrEmpty(sqlWhere))
            {
                // sqlWhere is appended as written, so it has to start with AND or another clause
                // keyword.
                sql += sqlWhere;
            }
            return Context.GetRecordReader(sql);
        }

        /// <summary>
        /// 获取定义格式的单据类型
        /// </summary>
        /// <returns></returns>
        public IDataReader GetSysSheetTemplatePrint()
        {
            string sql = @"  select 
                      SheetType,
                      SheetName
                    from SysSheetTemplate where SheetType  in('PI','GI','DI','TR','PA','PS') ";
            return Context.GetRecordReader(sql);
        }

        /// <summary>
        /// 是否分页单据
        /// </summary>
        /// <param name="sheetType"></param>
        /// <returns></returns>
        public bool IsSheetPage(string sheetType)
        {
            // Counts the template row for sheetType unless the type is in the excluded list. The
            // result is true only when the type exists and is not excluded.
            string sql = @"  select count(1)
                    from SysSheetTemplate where SheetType=@sheetType and SheetType not in ('RT','VR',
                                                                                    'GZ','XJ','LC','SB',
                                                                                    'VC','SC','CY','VP',
                                                                                    'DH','ST','BJ','PA',
                                                                                    'CA','AY','CS','LI',
                                                                                    'SF','PQ','CP','LS',
                                                                                    'PD','OO','RM','JG',
                                                                                    'SY','AS','CF','LG',
                                                                                    'AF','SP','SS','VD',
                                                                                    'PS','PU','GI','IO')";
            SqlParameter[] parameters = new SqlParameter[] {
                    new SqlParameter("@sheetType",SqlDbType.NVarChar)
            };
            // A null sheetType is sent as an empty string, which gives false unless such a row
            // exists.
            parameters[0].Value = sheetType ?? string.Empty;
            if (BaseUtil.VarToInt(Context.GetScalar(sql, parameters)) > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获得单据审核父节点
        /// </summary>
        /// <returns></returns>
        public IDataReader ListForTree(string where = "")
        {
            // Default query: modules become roots with ParentId ''. Their count is the number of
            // audit functions, meaning SysFunc rows named after a template, with FuncCaption
            // containing the literal, outside the excluded types. Modules with no match get a null
            // count from the left join, and modules named in the last list are dropped.
            string sql = @"select  Id,Name ,'' as ParentId,b.conut as count
                              from SysModule a 
                              left join
                            (select ModuleId, count(ModuleId) as conut from SysFunc,SysSheetTemplate where  SysFunc.Name=SysSheetTemplate.SheetName and FuncCaption like '%审核%' 
                               and (SysSheetTemplate.SheetType  not in( 'VR','PT','RA','RT','DA','RM','ZP','HT','PH','PC','YP','SD','YA')) group by ModuleId) b on a.Id=b.ModuleId
                             where a.Name not in('短 信','生 鲜','决 策','信 息','系 统','微商城','其它')";
            if (where != "")
            {
                // A non-empty where switches to child rows: each matching function with its
                // SheetType as Id and ModuleId as ParentId. where is appended as written. This
                // excluded list has no 'YA', so YA children can show up under roots whose count
                // leaves them out.
                sql = @" select SysSheetTemplate.SheetType as Id ,SysFunc.Name,SysFunc.ModuleId as ParentId ,null as count from SysFunc,SysSheetTemplate where
                         SysFunc.Name=SysSheetTemplate.SheetName and FuncCaption like '%审核%' 
                         and SysSheetTemplate.SheetType  not in( 'VR','PT','RA','RT','DA','RM','ZP','HT','PH','PC','YP','SD') " + where;

            }
            return Context.GetRecordReader(sql);
        }

        /// <summary>
        /// 列出模块
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public IDataReader ListModule(string Id)
        {
            // YA is excluded unless System_MultiVersion_Type is 'B'. Rows are limited to the given
            // module Id, which is passed through SqlUtil.GetSQLValue.
            string sql = @" select SysFunc.Id,SysFunc.Name,SysFunc.ModuleId as ParentId ,SysSheetTemplate.SheetType 
                              from SysFunc,SysSheetTemplate 
                             where  SysFunc.Name=SysSheetTemplate.SheetName 
                               and FuncCaption like '%审核%'
                               and (SysSheetTemplate.SheetType  
                               not in( 'VR','PT','RA','RT','DA','RM','ZP','HT','PH','PC','YP','YA') 
                                or (exists (select 1  from SysSetting where Id='System_MultiVersion_Type' and Value='B') and SysSheetTemplate.SheetType = 'YA'))
                                and SysFunc.ModuleId =" + SqlUtil.GetSQLValue(Id);
            return Context.GetRecordReader(sql);
        }

        /// <summary>
        /// 列出功能(根据ID)
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public string ListTypeId(string Id)
        {
            // Same filter as ListModule, applied to one function Id; GetScalar takes the SheetType
            // of the first row.
            string sqlSel = string.Format(@"  select SysSheetTemplate.SheetType 
                                             from SysFunc,SysSheetTemplate 
                                            where  SysFunc.Name=SysSheetTemplate.SheetName 
                                              and FuncCaption like '%审核%'
                                              and (SysSheetTemplate.SheetType  
                                              not in( 'VR','PT','RA','RT','DA','RM','ZP','HT','PH','PC','YP','YA')
                                              or (exists (select 1  from SysSetting where Id='System_MultiVersion_Type' and Value='B') and SysSheetTemplate.SheetType = 'YA'))
                                            and SysFunc.id={0} 
                                       ", SqlUtil.GetSQLValue(Id));
            string type = BaseUtil.VarToStr(Context.GetScalar(sqlSel));
            // A missing or empty result comes back as an empty string.
            if (!string.IsNullOrEmpty(type))
            {
                return type;
            }
            return "";

        }
        /// <summary>
        /// 用于查询作废状态
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="sheetId"></param>
        public IDataReader GetRedState(string tableName, string sheetId)
        {
            // tableName fills both the object_id check and the from clause. When the column is
            // missing, the select does not run and the reader holds no result set.
            string sql = string.Format(@" if exists(select 1 from syscolumns where id=object_id('{0}') and name='RedState') 
                                            select RedState from {1} where Id = @sheetId ", tableName, tableName);
            SqlParameter[] parameters = new SqlParameter[] {
                    new SqlParameter("@sheetId",SqlDbType.NVarChar)
            };
            // A null sheetId is sent as an empty string.
            parameters[0].Value = sheetId ?? string.Empty;
            return Context.GetRecordReader(sql, parameters);
        }

        /// <summary>
        /// 一对一模式类型列表
        /// </summary>
        /// <returns></returns>
        public IDataReader GetSysPertinentSheetList()
        {
            // The union collects every sheet type on either side of PertinentSheet without
            // duplicates, then pairs each with the SysFunc rows whose bizType matches.
            string sql = @"select a.SheetType,b.Id from (select SheetType from PertinentSheet union 
                            select NextSheetType from PertinentSheet) as a 
                            inner join  sysfunc as b on a.sheetType= b .bizType";
            return Context.GetRecordReader(sql);
        }
    }
}
