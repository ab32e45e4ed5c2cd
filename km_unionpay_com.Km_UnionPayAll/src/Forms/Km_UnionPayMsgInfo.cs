/*
 * Parameter dialog whose boxes load from and save to the [UNIONPAY] section of an ini file, one
 * key per box.
 */
namespace km_unionpay_com.Km_UnionPayAll
{
    /// <summary>
    /// 银联参数设置窗口：names 为显示名称，keys 为 ini 文件 [UNIONPAY] 节的键名；
    /// 打开时读入，确定时写回。ReTurn 为空表示已保存，否则为提示信息。
    /// </summary>
    public class Km_UnionPayMsgInfo : Km_UnionInputForm
    {
        public string ReTurn = "取消参数设置!";
        private readonly Km_IniFile ini;
        private readonly string[] keys;

        /// <summary>
        /// keys must not be longer than names, since each key fills the box at the same index.
        /// </summary>
        public Km_UnionPayMsgInfo(Km_UnionPayParm auo_param, string iniFile, string[] names, string[] keys, string title)
            : base(string.IsNullOrEmpty(title) ? "银联参数设置" : title, names, null)
        {
            ini = new Km_IniFile(iniFile);
            this.keys = keys;
            for (int i = 0; i < keys.Length; i++)
                Inputs[i].Text = ini.ReadString("UNIONPAY", keys[i], "");
        }

        protected override string Check()
        {
            foreach (var input in Inputs)
                if (input.Text.Trim() == "") return "参数不能为空!";
            return "";
        }

        protected override void Save()
        {
            // Each key is a separate WriteString, so the file is read and rewritten once per key.
            for (int i = 0; i < keys.Length; i++)
                ini.WriteString("UNIONPAY", keys[i], Inputs[i].Text.Trim());
            // Cleared only after all writes have succeeded.
            ReTurn = "";
        }
    }
}
