/*
 * Wraps a single MessageCenter behind a lazily created static instance, so all callers share the
 * same named subscriptions; each method forwards directly to it.
 */
namespace Quanerel.Core.Message
{
    public class MessageCenterInstance
    {
        private static MessageCenterInstance fInstance;
        private MessageCenter center = null;
        
        /// <summary>
        /// The constructor is private, so Instance is the only way to get an object.
        /// </summary>
        private MessageCenterInstance()
        {
            center = new MessageCenter();
        }

        public void AddMessage(string name, MessageCenter.EventDelegate en)
        {
            center.AddMessage(name,en);
        }

        public void DeleteMessage(string name, MessageCenter.EventDelegate en)
        {
            center.DeleteMessage(name, en);
        }

        public void PushMessage(string name, object data)
        {
            center.PushMessage(name, data);
        }

        public static MessageCenterInstance Instance()
        {
            // The object is created on the first call, and every later call returns that same
            // object.
            if (fInstance == null)
                fInstance = new MessageCenterInstance();
            return fInstance;
        }
    }
}
