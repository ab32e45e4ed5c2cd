/*
 * Builds its input fields from a slash-separated spec, where each item is a caption and a length
 * joined by an underscore, and passes both arrays to Km_UnionInputForm. RemoveEmptyEntries keeps a
 * trailing slash from adding an empty field. Check needs only the first field. Save copies the
 * first field into OrgSerialNo and, when there is one, the second into OrgAuthId.
 */
namespace km_unionpay_com.Km_UnionPayAll
{
    /// <summary>
    /// 原交易信息窗口。fields 形如 "原交易参考号_12/原交易日期_4/"：每项为 名称_长度，以 / 分隔；
    /// 第一项输入到 OrgSerialNo，第二项到 OrgAuthId。标题为参数的 RetType。
    /// </summary>
    public class Km_UnionRetMemoBankForm_new : Km_UnionInputForm
    {
        public string OrgSerialNo = "";
        public string OrgAuthId = "";

        public Km_UnionRetMemoBankForm_new(Km_UnionPayParm auo_param, string fields)
            : base(string.IsNullOrEmpty(auo_param.RetType) ? "原交易信息" : auo_param.RetType, Captions(fields), Lengths(fields))
        {
        }

        private static string[] Items(string fields)
        {
            return fields.Split(new[] { '/' }, System.StringSplitOptions.RemoveEmptyEntries);
        }

        private static string[] Captions(string fields)
        {
            string[] items = Items(fields);
            for (int i = 0; i < items.Length; i++) items[i] = items[i].Split('_')[0];
            return items;
        }

        private static int[] Lengths(string fields)
        {
            string[] items = Items(fields);
            int[] lengths = new int[items.Length];
            for (int i = 0; i < items.Length; i++)
            {
                string[] p = items[i].Split('_');
                // An item with no underscore, or with a non-numeric length, gets 0; "原交易日期_4"
                // gives caption 原交易日期 and length 4.
                int.TryParse(p.Length > 1 ? p[1] : "", out lengths[i]);
            }
            return lengths;
        }

        protected override string Check()
        {
            return Inputs[0].Text.Trim() == "" ? "请输入原交易信息" : "";
        }

        protected override void Save()
        {
            OrgSerialNo = Inputs[0].Text.Trim();
            // The guard covers a spec with a single item; OrgAuthId then keeps its empty value.
            if (Inputs.Length > 1) OrgAuthId = Inputs[1].Text.Trim();
        }
    }
}
