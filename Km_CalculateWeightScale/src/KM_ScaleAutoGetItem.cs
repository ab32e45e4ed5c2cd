/*
 * Connects a camera and a local product file to an HTTP recognition service. Init checks for and
 * opens the shared static camera, and InitYoYo reads ini settings and creates the photo folders.
 * GetItemInfoByYoYo saves a photo under a timestamped name, waits up to three seconds, and passes
 * the image path to matching; the image MD5 that comes back is kept in ObnoRioSetting until Select
 * reports the chosen item and clears it. Getitems parses the product file into the static ERPItems
 * and builds sync records for ItemToObnoRioAi. DownItemImage pulls the service's product list and
 * downloads missing images on background threads.
 */
using Km_CalculateWeightScale.ObnoRio;
using Km_CalculateWeightScale.YoYo;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace Km_CalculateWeightScale
{
    /// <summary>
    /// 识别计价秤配置类
    /// </summary>
    public class KM_ScaleAutoGetItem
    {
        /// <summary>
        /// Built once from the working directory when the type initializes, so a later change of
        /// current directory does not move the ini file.
        /// </summary>
        static string IniFileStr = Environment.CurrentDirectory + "\\kmjxc.ini";
        /// <summary>
        /// 配置文件
        /// </summary>
        public Km_ScaleIniFile Ini = new Km_ScaleIniFile(IniFileStr);

        

        #region 初始化 释放
        /// <summary>
        /// 初始化
        /// </summary>
        public bool Init(out string ErrMsg)
        {
            ErrMsg = "";
            // Default image path only; GetItemInfoByYoYo overwrites it with a unique name for each
            // photo.
            AForgeCameraPhoto.AIImageFileName = Environment.CurrentDirectory + "\\ScaleLog\\AI.jpeg";

            // The device check runs before InitCamera, so on failure ErrMsg is set and the camera
            // is never initialized.
            if (AForgeCameraPhoto.IsVideoDevices(camera) == false)
            {
                ErrMsg = "检测到摄像头不存在，无法使用拍照以进行商品识别！";
                return false;
            }


            // Passed by ref so InitCamera can assign the static field that PhotoGraph and
            // CloseConnect later use.
            AForgeCameraPhoto.InitCamera(ref camera);
            return true;
        }


        public void InitYoYo()
        {
            // Only the exact value "1" enables it; a missing key falls back to "0", which means
            // off.
            ObnoRioSetting.isOpenAI = Ini.ReadString("YoYo", "Open", "0") == "1" ? true : false;
            ObnoRioSetting.VersionNumber=Ini.ReadString("YoYo", "VersionNumber", "1.2.0");
            if (!Directory.Exists(Environment.CurrentDirectory + "\\ScaleLog"))
            {
                Directory.CreateDirectory(Environment.CurrentDirectory + "\\ScaleLog");
            }
            // Photos are written into AI_IMG, so this folder must exist before GetItemInfoByYoYo
            // runs.
            if (!Directory.Exists(Environment.CurrentDirectory + "\\ScaleLog\\AI_IMG"))
            {
                Directory.CreateDirectory(Environment.CurrentDirectory + "\\ScaleLog\\AI_IMG");
            }
        }

        /// <summary>
        /// 使用YoYo获取数据
        /// </summary>
        /// <returns></returns>
        public List<ObnoRioMatchingResponseItem> GetItemInfoByYoYo(out string ErrMsg)
        {
            ErrMsg = "";
            List<ObnoRioMatchingResponseItem> Items = new List<ObnoRioMatchingResponseItem>();
            try
            {
                // The start time serves both the file name and the three-second timeout below.
                dtold = DateTime.Now;
                // The name is the 14-digit yyyyMMddHHmmss stamp plus a three-digit random suffix,
                // so two shots in the same second usually get different files.
                AForgeCameraPhoto.AIImageFileName = Environment.CurrentDirectory + "\\ScaleLog\\AI_IMG\\" + dtold.ToString("yyyyMMddHHmmss")+getrandom()+".jpeg";
                // Removing any old file means the File.Exists check below can only pass if this
                // shot wrote the file.
                if(File.Exists(AForgeCameraPhoto.AIImageFileName))
                {
                    File.Delete(AForgeCameraPhoto.AIImageFileName);
                }
                Km_ScaleLog.WriteLog("拍照"+AForgeCameraPhoto.AIImageFileName, "", null);
                AForgeCameraPhoto.PhotoGraph(camera);
                // Polls IsReady with no sleep and leaves on readiness or after 3 seconds,
                // whichever comes first; a timeout falls through to the file check.
                while(true)
                {
                    if(AForgeCameraPhoto.IsReady==true)
                    {
                        break;
                    }
                    TimeSpan ts = DateTime.Now - dtold;
                    if (ts.TotalSeconds >= 3)
                    {
                        /*超时操作*/
                        break;
                    }
                }
                // Success is judged by whether the file exists, not by IsReady, so a timed-out but
                // completed shot still counts.
                if (!File.Exists(AForgeCameraPhoto.AIImageFileName))
                {
                    ErrMsg = "拍照失败！";
                    return Items;
                }
                Km_ScaleLog.WriteLog("文件存在", "", null);
                // matching reads AIImageFileName, so it must run after the path is set above.
                Items = matching(out ErrMsg);
                return Items;
            }
            catch (Exception ex)
            {
                // Any exception ends in an empty list plus a message, never a throw to the caller.
                ErrMsg = "识别失败:" + ex.Message;
                Km_ScaleLog.WriteLog(ErrMsg, "GetItemInfoByYoYo", ex);
                return Items;
            }
        }

        /// <summary>
        /// Random.Next excludes its upper bound, so this yields 100 to 998, always three digits.
        /// </summary>
        private string getrandom()
        {
            return new Random().Next(100, 999).ToString();
        }

        /// <summary>
        /// 释放
        /// </summary>
        public void Uninit()
        {
            // Closes the shared static camera, which affects every instance of this class.
            AForgeCameraPhoto.CloseConnect(ref camera);
        }
        #endregion

        #region YoYoAI服务相关功能 连接服务器，激活，设置商铺信息，同步本地商品给YoYoAI
        /// <summary>
        /// 服务器是否可连
        /// </summary>
        /// <param name="ip"></param>
        /// <returns></returns>
        public bool ConnentAddr(string ip)
        {
            string url = "http://" + ip.Replace("http://", "") + ObnoRioSetting.otherPort;
            bool isok = true;
            try
            {
                // Reachability means only that the GET did not throw; the response body is
                // ignored.
                HttpClientUtil.Get(url,10);
            }
            catch (Exception)
            {
                isok = false;
            }

            return isok;
        }


        /// <summary>
        /// 激活
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool Activate(string key)
        {
            bool OK = false;
            // Activation and shop info use activePort, while the sync, matching, select and pull
            // calls use otherPort.
            string url = ObnoRioSetting.IP + ObnoRioSetting.activePort + "/device/activate";

            ActivateResq parm = new ActivateResq();
            parm.cd_key = key;
            var res = HttpClientUtil.Post<ObnoRioAIResponse<ActiveRespData>>(url, parm,false,10);
            // These two calls treat status 200 as success, whereas matching and pull treat status
            // 0 as success.
            if (res.status == 200)
            {
                OK = true;
            }
            return OK;
        }

        /// <summary>
        /// 设置商家信息
        /// </summary>
        /// <param name="name"></param>
        /// <param name="contract"></param>
        /// <returns></returns>
        public bool SetShopInfo(string name, string contract)
        {
            bool OK = false;
            string url = ObnoRioSetting.IP + ObnoRioSetting.activePort + "/device/setshopinfo";

            ShopInfo parm = new ShopInfo();
            parm.name = name;
            parm.contact = contract;
            parm.contact_phone = "12356789";
            var res = HttpClientUtil.Post<ObnoRioAIResponse<string>>(url, parm,false,10);

            if (res.status == 200)
            {
                OK = true;
            }
            return OK;
        }

        /// <summary>
        /// 同步本地商品给YouYou
        /// </summary>
        public void ItemToObnoRioAi()
        {
            string ErrorMsg;
            // Getitems also refills the static ERPItems as a side effect.
            List<ObnoRioAIRecognitionItem> items = Getitems(out ErrorMsg);
            if (items == null)
            {
                // A missing or malformed file is recorded under YoYo/ErrMsg in the ini file
                // instead of being thrown.
                Ini.WriteString("YoYo", "ErrMsg", ErrorMsg);
                return;
            }
            try
            {
                string url = ObnoRioSetting.IP +ObnoRioSetting.otherPort + "/v1/erp/sync";
                // The response is not examined; only exceptions are logged.
                var res = HttpClientUtil.Post<ObnoRioAIResponse<string>>(url,items,true,10);
            }
            catch (Exception ex)
            {
                Km_ScaleLog.WriteLog("KM_ScaleAutoGetItem", "ItemToObnoRioAi", ex);
            }
        }

        /// <summary>
        /// 获取本地商品信息
        /// </summary>
        /// <param name="ErrMsg"></param>
        /// <returns></returns>
        public List<ObnoRioAIRecognitionItem> Getitems(out string ErrMsg)
        {
            ErrMsg = "";
            // The path comes from the ini file and defaults to yoyoiteminfo.txt in the working
            // directory.
            string ItemInfoPath = Ini.ReadString("YoYo", "ItemInfoPath", Environment.CurrentDirectory + "\\yoyoiteminfo.txt");

            if (File.Exists(ItemInfoPath) == false)
            {
                ErrMsg = "商品信息文件" + ItemInfoPath + "不存在！";
                return null;
            }
            string str = string.Empty;
            // Cleared first so the list reflects only this file; if a bad line aborts the read, it
            // keeps the lines parsed before it.
            ERPItems.Clear();
            List<ObnoRioAIRecognitionItem> aps = new List<ObnoRioAIRecognitionItem>();

            using (StreamReader sr = new StreamReader(ItemInfoPath, Encoding.Default))
            {
                // Reading stops at end of file or at the first empty line, so any lines after a
                // blank line are ignored.
                while (!string.IsNullOrEmpty(str = sr.ReadLine()))
                {
                    try
                    {
                        //00032,9526,修饰甘油,绝对岩藻三醇修饰甘油,168.00,1,100,瓶
                        string[] infos = str.Split(',');
                        // Fields are item no, sub no, name, sub name, price, type, stock and an
                        // optional unit; fewer than seven fields or a non-numeric price, type or
                        // stock throws and is caught below.
                        LocalItemInfo item = new LocalItemInfo();
                        item.ItemNo = infos[0];
                        item.ItemSubno = infos[1];
                        item.ItemName = infos[2];
                        item.ItemSubName = infos[3];
                        item.SalePrice = Convert.ToDouble(infos[4]);
                        item.ItemType = Convert.ToInt32(infos[5]);
                        item.Stock = Convert.ToDouble(infos[6]);
                        if (infos.Length > 7)
                        {
                            item.UnitName = infos[7];
                        }
                        ERPItems.Add(item);
                    }
                    catch (Exception ex2)
                    {
                        // A single bad line fails the whole load with null.
                        ErrMsg = "商品信息文件格式有误！";
                        Km_ScaleLog.WriteLog(ErrMsg, "Getitems", ex2);
                        return null;
                    }

                }
            }
            foreach (LocalItemInfo item in ERPItems)
            {
                ObnoRioAIRecognitionItem aps_Recognitionitem = new ObnoRioAIRecognitionItem();
                // A "1" is prepended, so 00032 becomes "100032"; Select adds the same prefix and
                // the image code strips the first character to get back 00032.
                aps_Recognitionitem.plu_code = "1" + item.ItemNo;
                aps_Recognitionitem.name = item.ItemName;
                // Price is sent in hundredths: 168.00 becomes 16800. The product is rounded to
                // the nearest whole number.
                aps_Recognitionitem.price = (int)Math.Round(item.SalePrice * 100);
                aps_Recognitionitem.price_type = item.ItemType;
                // Every item is sent with stock 0 and marked on, whatever stock the file gives.
                aps_Recognitionitem.stock = 0;
                aps_Recognitionitem.is_on = 1;

                aps.Add(aps_Recognitionitem);
            }
            return aps;
        }



        /// <summary>
        /// 比对商品
        /// </summary>
        /// <param name="ErrorMsg"></param>
        public List<ObnoRioMatchingResponseItem> matching( out string ErrorMsg)
        {
            ErrorMsg = "";
            List<ObnoRioMatchingResponseItem> items = new List<ObnoRioMatchingResponseItem>();
            try
            {
                string matchingurl = ObnoRioSetting.IP + ObnoRioSetting.otherPort + "/v1/matching";
                string imgpath = AForgeCameraPhoto.AIImageFileName;
                ObnoRioAIResponse<ObnoRioMatchingResponseData> res = null;
                // Uses the Post overload that takes the image path instead of an object body.
                res = HttpClientUtil.Post<ObnoRioAIResponse<ObnoRioMatchingResponseData>>(matchingurl, imgpath, 10);
                if (res.status == 0)
                {
                    items = res.data.items;
                    // The MD5 is appended to a list that grows across shots until ClearImageMd5
                    // runs, and it is also kept as the latest value.
                    ObnoRioSetting.imgmd5s.Add(res.data.image_md5);
                    ObnoRioSetting.Imgmd5Str = res.data.image_md5;
                }
                else
                {
                    ErrorMsg = "识别错误：状态:" + res.status + "; 错误消息：" + res.message;
                }
            }
            catch (Exception ex)
            {
                ErrorMsg = string.Format("商品识别错误:" + ex.Message + "");
                Km_ScaleLog.WriteLog("KM_ScaleAutoGetItem", "matching", ex);
                // Message text that signals a timeout is replaced with a hint to check the server
                // configuration and network.
                if (ex.Message.Contains("操作超时"))
                {
                    ErrorMsg = "服务器连接失败，请检查慧眼AI中配置项是否正常及服务器网络指示灯是否正常闪烁。";
                }
            }
            return items;
        }

        public void Select(string itemId,int choose_result_type = 2)
        {
            try
            {
                string selectselecturl = ObnoRioSetting.IP + ObnoRioSetting.otherPort + "/v1/log/select";
                ObnoRioSelectResq select_parme = new ObnoRioSelectResq();
                // The same "1" prefix as the sync, so item "00032" is sent as 100032.
                select_parme.sku_code = Convert.ToInt64("1" + itemId);
                select_parme.image_md5 = ObnoRioSetting.Imgmd5Str;
                select_parme.image_md5s = ObnoRioSetting.imgmd5s;
                select_parme.choose_result_type = choose_result_type;
                select_parme.operatorName = "9001";
                // Weight is scaled by 1000 and parsed from its string form, so 0.25 gives 250; a
                // result with a fractional part makes int.Parse throw, which lands in the catch.
                select_parme.weight = int.Parse((ObnoRioSetting.Weight * 1000).ToString());
               var  res = HttpClientUtil.Post<ObnoRioAIResponse<ActiveRespData>>(selectselecturl,select_parme,true,10);
                // The cache is cleared only after the post returns; if anything above throws, the
                // MD5s remain for the next call.
                ClearImageMd5();

            }
            catch (Exception ex)
            {
                Km_ScaleLog.WriteLog("标记商品失败:","Select",ex);
            }

        }

        /// <summary>
        /// 下载商品库
        /// </summary>
        public void DownItemImage()
        {
            string ErrorMsg;
            List<PullResponseData> downImgList = GetItemImageUrl(out ErrorMsg);
            // When the pull returns a non-zero status, ErrMsg stays empty and the list is empty,
            // so the method goes on with nothing to download.
            if (ErrorMsg != "")
            {
                return;
            }
             
            string picpath = Km_CalculateWeightScale.ObnoRio.ObnoRioSetting.AIItemImageFileName;

            // A copy is used so items can be removed while downImgList itself is walked by
            // ForEach.
            List<PullResponseData> needDownImgList = new List<PullResponseData>();
            needDownImgList.AddRange(downImgList);
            string path = Path.Combine(picpath.TrimEnd('\\'));
            if (!Directory.Exists(Km_CalculateWeightScale.ObnoRio.ObnoRioSetting.AIItemImageFileName))
            {
                Directory.CreateDirectory(Km_CalculateWeightScale.ObnoRio.ObnoRioSetting.AIItemImageFileName);
            }
            DirectoryInfo folder = new DirectoryInfo(path);
            foreach (FileInfo file in folder.GetFiles())
            {
                downImgList.ForEach(x =>
                {
                    // A file counts as already downloaded when its name without ".png" equals the
                    // sku code minus its first character; for example sku 100032 matches
                    // 00032.png.
                    if (x.sku_code.ToString().Remove(0, 1) == file.Name.Replace(".png", ""))
                    {
                        needDownImgList.Remove(x);
                    }
                });
            }

            if (needDownImgList.Count > 0)
            {
                int count = needDownImgList.Count;
                List<List<PullResponseData>> taskItemList = new List<List<PullResponseData>>();
                // Splits the work into batches of eight, so 20 missing images give batches of 8, 8
                // and 4 on three threads.
                for (int i = 0; i < count; i += 8)
                {
                    List<PullResponseData> list = needDownImgList.Skip(i).Take(8).ToList();
                    taskItemList.Add(list);
                }
                foreach (List<PullResponseData> list in taskItemList)
                {
                    // The threads are background threads and are not joined, so this method
                    // returns before the downloads finish and the downloads do not keep the
                    // process alive.
                    Thread downloadthread = new Thread(new ParameterizedThreadStart(DownLoadImage));
                    downloadthread.IsBackground = true;
                    downloadthread.Start(list);
                }

            }
        }

        public static List<PullResponseData> GetItemImageUrl(out string ErrorMsg)
        {
            ErrorMsg = "";
            List<PullResponseData> items = new List<PullResponseData>();
            try
            {
                string pullurl = ObnoRioSetting.IP + ObnoRioSetting.otherPort + "/v1/sku/pull";
                var res = HttpClientUtil.Get<ObnoRioAIResponse<List<PullResponseData>>>(pullurl,true,10);
                if (res.status == 0)
                {
                    items = res.data;
                }
            }
            catch (Exception ex)
            {
                Km_ScaleLog.WriteLog("获取商品库url失败:","GetItemImageUrl",ex);
                ErrorMsg = "获取商品库url失败:" + ex.Message;

            }
            return items;
        }
        public static void DownLoadImage(object pulldata) {
            List<PullResponseData> DownList = (List<PullResponseData>)pulldata;

            foreach (PullResponseData item in DownList)
            {

                string url = item.full_url;
                try
                {
                    // The file name drops the sku's first character, matching the lookup in
                    // DownItemImage.
                    string path = Path.Combine(Km_CalculateWeightScale.ObnoRio.ObnoRioSetting.AIItemImageFileName, item.sku_code.ToString().Remove(0,1) + ".png");


                    if (File.Exists(path))
                    {
                        File.Delete(path);
                    }

                    HttpWebRequest wbr = (HttpWebRequest)WebRequest.Create(url);
                    // HttpWebRequest.Timeout is in milliseconds, so each image request gets 10
                    // seconds.
                    wbr.Timeout = 10000;

                    using (WebResponse wbrult = wbr.GetResponse())
                    {
                        Stream stream = wbrult.GetResponseStream();
                        // Decoding and saving as PNG re-encodes the image whatever format the
                        // server sends.
                        Image img = Image.FromStream(stream);
                        img.Save(path, ImageFormat.Png);
                        img.Dispose();
                        stream.Close();
                    }

                }
                catch (Exception ex)
                {
                    // A failure is logged per item and the loop continues with the next image.
                    Km_ScaleLog.WriteLog(string.Format("商品{0}下载图片失败:{1}", item.sku_code.ToString().Remove(0,1), ex.Message), "", null);
                }
            }
        }
        #endregion
        /// <summary>
        /// 清除标记前缓存
        /// </summary>
        public void ClearImageMd5()
        {
            // Clears the static cache that matching fills and Select sends.
            ObnoRioSetting.imgmd5s.Clear();
            ObnoRioSetting.Imgmd5Str = "";
        }

        internal void ClearImage()
        {
            // The deletion runs on a background thread so the caller is not blocked.
            Thread clearthread = new Thread(new ThreadStart(_ClearImage));
            clearthread.IsBackground = true;
            clearthread.Start();
        }

        private void _ClearImage()
        {
            try
            {
                if (!Directory.Exists(Environment.CurrentDirectory + "\\ScaleLog\\AI_IMG" ))
                {
                    return;
                }
                string[] strFileNames = Directory.GetFileSystemEntries(Environment.CurrentDirectory + "\\ScaleLog\\AI_IMG");
                foreach (string strFiles in strFileNames)
                {
                    // GetFileSystemEntries also returns subfolders; File.Exists is false for them,
                    // so only files are deleted and subfolders stay.
                    if (File.Exists(strFiles))
                    {
                        
                        File.Delete(strFiles);
                    }
                }

            }
            catch (Exception ex)
            {
                Km_ScaleLog.WriteLog(ex.Message, "_ClearImage", ex);
            }
        }
        /// <summary>
        /// Per-instance start time set by GetItemInfoByYoYo for naming and for its timeout.
        /// </summary>
        DateTime dtold = DateTime.Now;
        /// <summary>
        /// Static, so one camera is shared by all instances; it stays null until InitCamera assigns
        /// it.
        /// </summary>
        public static OpenCvCamera camera = null;
        /// <summary>
        /// Static product list refilled by each Getitems call.
        /// </summary>
        public static List<LocalItemInfo> ERPItems=new List<LocalItemInfo>(); }
}
