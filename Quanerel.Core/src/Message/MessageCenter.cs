/*
 * Maps names to multicast delegates so callers can subscribe, unsubscribe and broadcast by name.
 * Adding and removing handlers lock the dictionary. Pushing calls every handler under the name
 * synchronously on the caller's thread, with data as the only argument.
 */
using System.Collections.Generic;

namespace Quanerel.Core.Message
{
    public class MessageCenter
    {
        public delegate void EventDelegate(object sender);
        
        private Dictionary<string, EventDelegate> dic = new Dictionary<string, EventDelegate>();

        public void AddMessage(string name, EventDelegate en)
        {
            lock (dic)
            {
                if (dic.ContainsKey(name))
                {
                    dic[name] += en;
                }
                else
                {
                    dic.Add(name, en);
                }
            }
        }

        public void DeleteMessage(string name, EventDelegate en)
        {
            lock (dic)
            {
                if (dic.ContainsKey(name))
                {
                    // Removing the last handler leaves the name mapped to null, which PushMessage
                    // skips through its null check.
                    dic[name] -= en;
                }
            }
        }

        public void PushMessage(string name, object data)
        {
            if (dic.ContainsKey(name) && dic[name] != null)
            {
                dic[name](data);
            }
        }

    }
}
