using System.Collections.Generic;

namespace PelmeRa.Web.Classes.Auth.Evtatix.Model
{
    /// <summary>
    /// 营业执照识别结果: what the auth platform's /ocr/businessLicenseOcr answers in data. The
    /// register page (AuthController.UploadPic) hands it back to the browser as it came, reading
    /// no field of it, so it keeps every field the platform sends. Written for that caller.
    /// </summary>
    public class BusinessLicense : Dictionary<string, object>
    {
    }
}
