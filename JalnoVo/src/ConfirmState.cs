/*
 * Wraps a response made of a data entry (GuidStr and OpenId), an extra info string, a code,
 * message texts and an IsOk flag. IsOk is stored on its own and is not derived from code.
 */
namespace JalnoVo
{
    public class ConfirmState
    {
        public ConfirmStateEntry data { get; set; }
        public string extInfo { get; set; }

        public string code { get; set; }

        public string msg { get; set; }
        public string devmsg { get; set; }
        public bool IsOk { get; set; }
    }

    public class ConfirmStateEntry
    {
    	public string GuidStr { get; set; }
        public string OpenId { get; set; }
    }
}
