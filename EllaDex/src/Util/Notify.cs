using System;

namespace EllaDex.Util
{
    /// <summary>
    /// 消息提醒: the upgrade program's window is not in the tree, so messages go to its console.
    /// </summary>
    public class Notify : IMessageNotify
    {
        private static readonly Notify _instance = new Notify();

        public static Notify Instance
        {
            get { return _instance; }
        }

        public void NotifyUi(string message)
        {
            Console.WriteLine(message);
        }
    }
}
