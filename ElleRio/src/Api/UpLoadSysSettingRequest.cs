/*
 * Carries a list of system setting entities for upload.
 */
using System.Collections.Generic;
using ElleRio.BaseInfo;

namespace ElleRio.Api
{
    public class UpLoadSysSettingRequest
    {
        public List<SysSettingEntity> ListUpload { get; set; }
    }
}
