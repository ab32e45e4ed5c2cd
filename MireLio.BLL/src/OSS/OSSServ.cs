/*
 * Back-office upkeep of registered customers and their mobile users: it reads product serial
 * registrations, adds or updates Customer and Software rows, creates or updates users with
 * function grants, and lists, deletes, suspends, unbinds and resets users. Each statement is built
 * as text with values quoted through SqlUtil.GetSQLValue and run one at a time on the shared Db
 * helper. New and reset passwords come from CreatePassword as five-digit strings. They are stored
 * encrypted through StreamUtil and also queued in plain text into Msg_to_temp as a text message,
 * addressed to the user Id, which serves as the phone number.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using Quanerel.Core;
using System.Collections.Generic;
using System.Security.Cryptography;
using ElleRio.BaseInfo;

namespace MireLio.BLL.OSS
{
    public class OSSServ : BaseServ
    {
        #region 查取注册信息
        /// <summary>
        /// Wraps the matching serial rows in a new DataSet holding one table, which may have no
        /// rows.
        /// </summary>
        public static DataSet GetSerialInfo(string serialNo)
        {
            DataSet ds = new DataSet();
            string sql = " select "
                        + " serial_no"
                        + ",product_no"
                        + ",version_no"
                        + ",dealer_no"
                        + ",dog_id"
                        + " from bi_t_product_serial"
                        + " where serial_no=" + SqlUtil.GetSQLValue(serialNo);
            ds.Tables.Add(Db.GetTable(sql));
            return ds;
        }
        #endregion

        #region 客户上传信息
        /// <summary>
        /// Upsert keyed on Id plus ProductId. An existing customer only has ServerSideVersion
        /// refreshed and the method returns early, so the Software check below runs only for a new
        /// customer.
        /// </summary>
        public static void InsertCustomer(CustomerEntity entity)
        {
            string sql = " select count(1) from Customer where Id=" + SqlUtil.GetSQLValue(entity.Id)
                       + " and ProductId=" + SqlUtil.GetSQLValue(entity.ProductId);
            if (BaseUtil.VarToInt(Db.GetScalar(sql)) > 0)
            {
                sql = " update Customer set ServerSideVersion=" + SqlUtil.GetSQLValue(entity.ServerSideVersion)
                    + " where Id=" + SqlUtil.GetSQLValue(entity.Id)
                    + " and ProductId=" + SqlUtil.GetSQLValue(entity.ProductId);
                Db.Exec(sql);
                return;
            }
            // CreateDate is formatted with DateUtil.Format before quoting, and VersionNo is
            // converted to a string first.
            sql = " insert into Customer(Id,Name,OrganId,SoftwareId,DogId,VersionNo,ValidFlag,CreateOper,CreateDate,memo,ProductId,ServerSideVersion,SoftwareType)"
                         + " values(" + SqlUtil.GetSQLValue(entity.Id)
                         + "," + SqlUtil.GetSQLValue(entity.Name)
                         + "," + SqlUtil.GetSQLValue(entity.OrganId)
                         + "," + SqlUtil.GetSQLValue(entity.SoftwareId)
                         + "," + SqlUtil.GetSQLValue(entity.DogId)
                         + "," + SqlUtil.GetSQLValue(BaseUtil.VarToStr(entity.VersionNo))
                         + "," + SqlUtil.GetSQLValue(entity.ValidFlag)
                         + "," + SqlUtil.GetSQLValue(entity.CreateOper)
                         + "," + SqlUtil.GetSQLValue(DateUtil.Format(entity.CreateDate))
                         + "," + SqlUtil.GetSQLValue(entity.Memo)
                         + "," + SqlUtil.GetSQLValue(entity.ProductId)
                         + "," + SqlUtil.GetSQLValue(entity.ServerSideVersion)
                         + "," + SqlUtil.GetSQLValue(entity.SoftwareType)
                         + ")";
            Db.Exec(sql);
            // A new customer also gets a Software row for its SoftwareId, named after ProductName
            // with a fixed memo, unless that Software id already exists.
            sql = " select count(1) from Software where Id=" + SqlUtil.GetSQLValue(entity.SoftwareId);
            if (BaseUtil.VarToInt(Db.GetScalar(sql)) > 0)
            {
                return;
            }
            sql = " insert into Software(Id,Name,VersionNo,Memo)"
                + " values(" + SqlUtil.GetSQLValue(entity.SoftwareId)
                + "," + SqlUtil.GetSQLValue(entity.ProductName)
                + "," + BaseUtil.VarToStr(SqlUtil.GetSQLValue(entity.VersionNo))
                + ",'自动生成')";
            Db.Exec(sql);
        }
        #endregion 

        #region  插入或修改用户
        /// <summary>
        /// Handles each user in turn. First the User row keyed on Id, CustomerId and productId is
        /// updated or inserted. A new user gets a password, and a text message with that password
        /// is queued. Next, default grants are added if the user has none for this customer and
        /// product. Finally, the explicit UserFuncs flags are applied on top.
        /// </summary>
        public static void InsertUser(List<UserEntity> list, string productId)
        {
            string sql = "";
            foreach (UserEntity entity in list)
            {
                // A password is generated for every entity but used only on the insert path below.
                string pwd = CreatePassword();
                sql = " select count(1) from [User] where Id=" + SqlUtil.GetSQLValue(entity.Id)
                           + " and CustomerId=" + SqlUtil.GetSQLValue(entity.CustomerId)
                           + " and ProductId=" + SqlUtil.GetSQLValue(productId);
                if (BaseUtil.VarToInt(Db.GetScalar(sql)) > 0)
                {
                    // The update path leaves Password, SerialId and ValidDate untouched.
                    sql = " update [User] "
                        + "set CustomerId=" + SqlUtil.GetSQLValue(entity.CustomerId)
                        + ",Name=" + SqlUtil.GetSQLValue(entity.Name)
                        + ",Title=" + SqlUtil.GetSQLValue(entity.Title)
                        + ",Tel=" + SqlUtil.GetSQLValue(entity.Tel)
                        + ",OSType=" + SqlUtil.GetSQLValue(entity.OSType)
                        + ",ValidFlag=" + SqlUtil.GetSQLValue(entity.ValidFlag)
                        + " where Id=" + SqlUtil.GetSQLValue(entity.Id)
                        + " and CustomerId=" + SqlUtil.GetSQLValue(entity.CustomerId)
                        + " and ProductId=" + SqlUtil.GetSQLValue(productId);
                    Db.Exec(sql);
                }
                else
                {
                    // The Id is looked up without customer or product, so a phone number already
                    // registered elsewhere keeps its existing password: the stored value is
                    // decrypted here and encrypted again for the new row.
                    sql = " select top 1 Password from [User]"
                         + " where Id = " + SqlUtil.GetSQLValue(entity.Id);
                    string oldPwd = BaseUtil.VarToStr(Db.GetScalar(sql));
                    if(oldPwd != "")
                    {
                       pwd = StreamUtil.Decrypt(oldPwd, "YOUR_KEY");
                    }
                    // The Tel column is filled from entity.Id, and ValidDate is set three months
                    // after today's date.
                    sql = "insert into [User](Id,Password,CustomerId,Name,Title,Tel,ValidFlag,Memo,ValidDate,ProductId,OSType)"
                                 + " values(" + SqlUtil.GetSQLValue(entity.Id)
                                 + "," + SqlUtil.GetSQLValue(StreamUtil.Encrypt(pwd,"YOUR_KEY"))
                                 + "," + SqlUtil.GetSQLValue(entity.CustomerId)
                                 + "," + SqlUtil.GetSQLValue(entity.Name)
                                 + "," + SqlUtil.GetSQLValue(entity.Title)
                                 + "," + SqlUtil.GetSQLValue(entity.Id)    // 联系电话
                                 + "," + SqlUtil.GetSQLValue(entity.ValidFlag)
                                 + "," + SqlUtil.GetSQLValue(entity.Memo)
                                 + "," + SqlUtil.GetSQLValue(System.DateTime.Today.AddMonths(3).ToString("yyyy-MM-dd"))
                                 + "," + SqlUtil.GetSQLValue(productId)
                                 + "," + SqlUtil.GetSQLValue(entity.OSType)
                                 + ")";
                    Db.Exec(sql);

                    // Queueing the text message is allowed to fail silently, so a user row that
                    // was already inserted is not lost because of it.
                    try
                    {
                        // 插入注册短信到临时发送表
                        if (entity.OSType == "0")  // 安卓手机操作系统发送的短信
                        {
                            sql = @"insert into Msg_to_temp(msg_to,msg_title,Msg_time)
                        values("
                                         + SqlUtil.GetSQLValue(entity.Id)
                                         + "," + SqlUtil.GetSQLValue("尊敬的" + BaseUtil.VarToStr(entity.Name) + "，您使用科脉老板通的账号是" + entity.Id.Trim() + "，密码是" + pwd + "，科脉老板通下载地址：http://download.example/MobileAssist/Mobile.apk 如需修改密码，请登录老板通客户端修改，谢谢。")
                                         + "," + SqlUtil.GetSQLValue(System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")) + ")";
                        }
                        else   // 其他操作系统发送的短信
                        {
                            sql = @"insert into Msg_to_temp(msg_to,msg_title,Msg_time)
                        values("
                                 + SqlUtil.GetSQLValue(entity.Id)
                                 + "," + SqlUtil.GetSQLValue("尊敬的" + BaseUtil.VarToStr(entity.Name) + "，您使用科脉老板通的账号是" + entity.Id.Trim() + "，密码是" + pwd + "，请在APP Store中搜索“科脉老板通”下载安装。如需修改密码，请登录老板通客户端修改，谢谢。")
                                 + "," + SqlUtil.GetSQLValue(System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")) + ")";
                        }
                        Db.Exec(sql);
                    }
                    catch
                    { }

                    
                }

                //insert new user authority
                sql = " select count(1) from [UserFunc]"
                    + " where UserId=" + SqlUtil.GetSQLValue(entity.Id)
                    + " and ProductId=" + SqlUtil.GetSQLValue(productId)
                    + " and CustomerId=" + SqlUtil.GetSQLValue(entity.CustomerId);
                // Default grants are added only when the user has no UserFunc rows for this
                // customer and product, so running the method again keeps grants already changed.
                if (BaseUtil.VarToInt(Db.GetScalar(sql)) <= 0)
                {
                    //如果是fakeserial使用的serial，开始无菜品管理、充值管理的权限.
                    if (BaseUtil.VarToStr(entity.CustomerId).Substring(0, 1).ToUpper() == "F")
                    {
                        sql = @"insert into [UserFunc](UserId,FuncId,UseFlag,ProductId,CustomerId)
                                select " + SqlUtil.GetSQLValue(entity.Id) + @",FuncId,'1',"
                                    + SqlUtil.GetSQLValue(productId) + "," + SqlUtil.GetSQLValue(entity.CustomerId)
                                    + " from [ProductFunc] where FuncId not in ('7','8') ";
                    }
                    else
                    {
                        sql = @"insert into [UserFunc](UserId,FuncId,UseFlag,ProductId,CustomerId)
                                select " + SqlUtil.GetSQLValue(entity.Id) + @",FuncId,'1',"
                                    + SqlUtil.GetSQLValue(productId) + "," + SqlUtil.GetSQLValue(entity.CustomerId)
                                    + " from [ProductFunc] ";
                    }
                    Db.Exec(sql);
                }
                //insert user authority
                foreach (UserFuncEntity entityFunc in entity.UserFuncs)
                {
                    sql = " select count(1) from [UserFunc]"
                        + " where UserId=" + SqlUtil.GetSQLValue(entityFunc.UserId)
                        + " and FuncId=" + SqlUtil.GetSQLValue(entityFunc.FuncId)
                        + " and CustomerId=" + SqlUtil.GetSQLValue(entity.CustomerId);
                    if (BaseUtil.VarToInt(Db.GetScalar(sql)) > 0)
                    {
                        sql = " update [UserFunc] "
                            + "set UseFlag=" + SqlUtil.GetSQLValue(entityFunc.UseFlag)
                            + " where UserId=" + SqlUtil.GetSQLValue(entityFunc.UserId)
                            + " and FuncId=" + SqlUtil.GetSQLValue(entityFunc.FuncId)
                            + " and CustomerId=" + SqlUtil.GetSQLValue(entity.CustomerId);
                    }
                    else
                    {
                        sql = "insert into [UserFunc](UserId,FuncId,UseFlag,ProductId,CustomerId)"
                                 + " values(" + SqlUtil.GetSQLValue(entityFunc.UserId)
                                 + "," + SqlUtil.GetSQLValue(entityFunc.FuncId)
                                 + "," + SqlUtil.GetSQLValue(entityFunc.UseFlag)
                                 + "," + SqlUtil.GetSQLValue(entityFunc.ProductId)
                                 + "," + SqlUtil.GetSQLValue(entity.CustomerId)
                                 + ")";
                    }
                    Db.Exec(sql);
                }
            }
        }
        #endregion

        #region  得到用户集合
        /// <summary>
        /// Returns two tables. The first holds the users of the serial and product, joined to Job,
        /// so a user whose Title matches no Job row is left out. The second holds those users'
        /// function grants with their names, ordered by function id.
        /// </summary>
        public static DataSet GetUsers(string ProductId, string serialNo)
        {
            DataSet ds = new DataSet();
            string sql = @" select 
		                    [User].Id,
		                    Password,
		                    CustomerId,
                            ProductId,
		                    [User].Name,
		                    SerialId,
		                    Title,
                            Job.Name as TitleName,
		                    Tel,
		                    FirstDate,
		                    LastDate,
		                    ValidFlag,
                            ValidDate,
                            OSType,
		                    Memo 
                    from [User],[Job]
                    where [User].Title=[Job].Id and CustomerId=" + SqlUtil.GetSQLValue(serialNo)
                    + " and ProductId=" + SqlUtil.GetSQLValue(ProductId);
            DataTable dtUser = Db.GetTable(sql);
            ds.Tables.Add(dtUser);
            sql = @"    select 
		                UserFunc.UserId,
		                UserFunc.FuncId,
                        ProductFunc.FuncName as FuncName,
                        UserFunc.CustomerId,
		                UseFlag
                    from [UserFunc],[ProductFunc]
                    where UserFunc.FuncId=ProductFunc.FuncId 
                    and UserFunc.ProductId=ProductFunc.ProductId 
                    and UserId in(select Id from [User] where CustomerId=" + SqlUtil.GetSQLValue(serialNo)
                    + " and ProductId=" + SqlUtil.GetSQLValue(ProductId)
                    + ") and UserFunc.ProductId=" + SqlUtil.GetSQLValue(ProductId);

            // 去掉菜品和充值功能
            if (BaseUtil.VarToStr(Db.GetScalar("select SoftWareId from Customer where Id=" + SqlUtil.GetSQLValue(serialNo))) == "1" ||
                BaseUtil.VarToStr(serialNo).Substring(0, 1).ToUpper() == "F")   // 零售pad or fake serial的情况
            {
                // The filter is appended before the ORDER BY below, so it stays part of the WHERE
                // clause.
                sql += " and UserFunc.FuncId not in('7','8') ";
            }

            sql += " order by UserFunc.FuncId asc ";
            DataTable dtUserFun = Db.GetTable(sql);
            ds.Tables.Add(dtUserFun);
            return ds;
        }
        #endregion

        #region 删除一个用户
        /// <summary>
        /// Deletion is refused with an exception when FirstDate is set and later than the fixed
        /// cutoff date, while a user with no FirstDate can be deleted. Grants are removed by user
        /// and product across all customers before the User row for the exact id, product and
        /// customer is deleted.
        /// </summary>
        public static void DeleteUser(UserEntity entity)
        {
            string sql = " select FirstDate from [User] where Id=" + SqlUtil.GetSQLValue(entity.Id);
            string date = BaseUtil.VarToStr(Db.GetScalar(sql));
            if (date != "" && BaseUtil.VarToDate(date) > DateTime.Parse("2012-01-01"))
            {
                throw new Exception("该手机号已经使用老板通，不能删除！");
            }
            sql = "delete from UserFunc where UserId=" + SqlUtil.GetSQLValue(entity.Id)
                + " and ProductId=" + SqlUtil.GetSQLValue(entity.ProductId);
            Db.Exec(sql);
            sql = "delete from [User] where Id=" + SqlUtil.GetSQLValue(entity.Id)
            + " and ProductId=" + SqlUtil.GetSQLValue(entity.ProductId)
            + " and CustomerId=" + SqlUtil.GetSQLValue(entity.CustomerId);
            Db.Exec(sql);
        }
        #endregion

        #region 停用用户
        /// <summary>
        /// Suspends a user by moving ValidDate to yesterday on the server clock; ValidFlag, the
        /// grants and the row itself are left as they are.
        /// </summary>
        public static void StopUser(UserEntity entity)
        {
            string sql = @" update [User] set ValidDate=dateadd(d,-1,getdate())
                        where Id = " + SqlUtil.GetSQLValue(entity.Id)
                    + " and ProductId=" + SqlUtil.GetSQLValue(entity.ProductId)
                    + " and CustomerId=" + SqlUtil.GetSQLValue(entity.CustomerId);
            Db.Exec(sql);
        }
        #endregion

        #region 更新客户端版本号
        /// <summary>
        /// Runs the same update as the existing-customer branch of InsertCustomer, without the
        /// insert fallback.
        /// </summary>
        public static void InsertCustomerVersion(string ProductId, string SerialNo, string ServerSideVersion)
        {
            string sql = " update Customer set ServerSideVersion=" + SqlUtil.GetSQLValue(ServerSideVersion)
                    + " where Id=" + SqlUtil.GetSQLValue(SerialNo)
                    + " and ProductId=" + SqlUtil.GetSQLValue(ProductId);
            Db.Exec(sql);
        }
        #endregion

        #region 写入企业信息
        public static void InsertEntInfoEntity(string ProductId, string SerialNo, string HostName, string EntName, string EntAddr, string EntLinkMan, string Mobile)
        {
            // HostName is stored as ServiceUrl, which is the address ListByUserId returns to the
            // mobile client.
            string sql = " update Customer set ServiceUrl=" + SqlUtil.GetSQLValue(HostName)
                          + ",EntName=" + SqlUtil.GetSQLValue(EntName)
                          + ",EntAddr=" + SqlUtil.GetSQLValue(EntAddr)
                          + ",EntLinkMan=" + SqlUtil.GetSQLValue(EntLinkMan)
                          + ",Mobile=" + SqlUtil.GetSQLValue(Mobile)
                    + " where Id=" + SqlUtil.GetSQLValue(SerialNo)
                    + " and ProductId=" + SqlUtil.GetSQLValue(ProductId);
            Db.Exec(sql);
        }
        #endregion

        #region 更换手机
        /// <summary>
        /// Clearing SerialId lets ListByUserId bind whatever device serial next logs in with this
        /// user.
        /// </summary>
        public static void ChangeMobile(UserEntity entity)
        {
            string sql = @" update [User] set SerialId=NULL
                        where Id = " + SqlUtil.GetSQLValue(entity.Id)
                    + " and ProductId=" + SqlUtil.GetSQLValue(entity.ProductId)
                    + " and CustomerId=" + SqlUtil.GetSQLValue(entity.CustomerId);
            Db.Exec(sql);
        }
        #endregion

        #region 查取管理平台用的职务
        public static DataTable GetJobs()
        {
            string sql = "select Id,Name from Job";
            return Db.GetTable(sql);
        }
        #endregion

        #region 重置密码
        /// <summary>
        /// The new password is written to every row with this Id, whatever its customer or product,
        /// so one phone number keeps a single password, as in InsertUser. The new plain password is
        /// then queued in a text message.
        /// </summary>
        public static void ResetPassword(UserEntity entity)
        {
            string pwd = CreatePassword();
            string sql = @" update [User] set Password = " + SqlUtil.GetSQLValue(StreamUtil.Encrypt(pwd, "YOUR_KEY"))
                    + " where Id="
                        + SqlUtil.GetSQLValue(entity.Id);
            Db.Exec(sql);
            // 重置密码插入短信表
            sql = @"insert into Msg_to_temp(msg_to,msg_title,Msg_time)
                        values("
                         + SqlUtil.GetSQLValue(entity.Id)
                         + "," + SqlUtil.GetSQLValue("尊敬的" + BaseUtil.VarToStr(entity.Name) + "，您使用科脉老板通的密码已重置为" + pwd + "，如需修改密码，请登录老板通客户端修改，谢谢。")
                         + "," + SqlUtil.GetSQLValue(System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")) + ")";
            Db.Exec(sql);
        }
        #endregion

        /// <summary>
        /// Takes 4 random bytes from the cryptographic generator, reads them as an unsigned 32-bit
        /// value, keeps the remainder modulo 100000 and pads it to five digits: 1234567 gives
        /// "34567" and 42 gives "00042".
        /// </summary>
        private static string CreatePassword()
        {
            byte[] bytes = new byte[4];
            RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();
            rng.GetBytes(bytes);
            return (BitConverter.ToUInt32(bytes, 0) % 100000).ToString("00000");
        }
    }
}
