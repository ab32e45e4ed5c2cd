/*
 * Buffers messages of type T in a list and passes them one at a time to subscribers on a
 * background task. The constructor starts a polling loop that takes the oldest item under a lock
 * on the list. The loop runs it through an XML round trip and raises MessageNotifyEvent with the
 * result and an empty error string. Enqueue adds under the same lock, so producers and the loop
 * never touch the list at once. Close or Dispose cancels the token, and the loop returns on its
 * next pass.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Threading;
using System.Threading.Tasks;

namespace Quanerel.Core.Message
{
    public class BaseMessageQueue<T> : IDisposable
    {
        #region Queue Event

        public delegate void MessageQueueEventNotifyHandler(T message, string errormsg);

        private MessageQueueEventNotifyHandler messageNotifyEvent;

        protected CancellationTokenSource fTokenSource = new CancellationTokenSource();

        protected List<T> list = new List<T>();

        #endregion Queue Event

        /// <summary>
        /// 创建监听器
        /// </summary>
        public BaseMessageQueue()
        {
            this.fTokenSource = new CancellationTokenSource();
            TaskFactory factory = new TaskFactory(this.fTokenSource.Token);
            factory.StartNew(() =>
            {
                this.Notify(this.fTokenSource.Token);
            });
        }
        /// <summary>
        /// 获取当前的消息数
        /// </summary>
        /// <returns></returns>
        public int TaskCount()
        {
            // Counts only messages not yet delivered, because each one is removed from the list
            // when it is taken.
            return list.Count;
        }

        protected virtual void Notify(CancellationToken token)
        {
            while (true)
            {
                if (token.IsCancellationRequested)
                    return;
                // While no handler is subscribed, items stay in the list and pile up until one is.
                if (list.Count > 0 && this.messageNotifyEvent != null)
                {
                    try
                    {
                        lock (list)
                        {
                            T message = default(T);
                            message = list.First();
                            // The item is removed before mapping, so a failure there is reported
                            // once and the next item is taken on the following pass.
                            list.RemoveAt(0);
                            // What subscribers receive is the value returned by the XmlTypeUtil
                            // serialize and deserialize round trip, so T must survive that round
                            // trip.
                            T newmessage = DataMapper(message);
                            // The handler runs while the lock is held, so Enqueue calls on other
                            // threads wait until it returns.
                            this.messageNotifyEvent?.Invoke(newmessage, "");
                        }
                    }
                    catch (Exception objErr)
                    {
                        // After a failure in mapping or in a handler, subscribers are called with
                        // default(T) and an error text built from the message and stack trace; a
                        // non-empty errormsg marks this case.
                        this.messageNotifyEvent?.Invoke(default(T), objErr.Message + "\r\n" + objErr.StackTrace);
                    }
                }
                // Each pass delivers at most one item and then sleeps 100 ms, so throughput is
                // capped near ten messages per second; for example, 50 queued items take about
                // five seconds to drain.
                Thread.Sleep(100);
            }
        }
        /// <summary>
        /// 消息进入队列
        /// </summary>
        /// <param name="message"></param>
        public void Enqueue(T message)
        {
            lock (list)
            {
                list.Add(message);
            }
        }
        /// <summary>
        /// 消息反序列化
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        protected T DataMapper(T message)
        {
            string strxml = XmlTypeUtil.Serializer(typeof(T),message);
            return (T)XmlTypeUtil.Deserialize(typeof(T),strxml);
        }

        public event MessageQueueEventNotifyHandler MessageNotifyEvent
        {
            add
            {
                this.messageNotifyEvent += value;
            }
            remove
            {
                if (null != this.messageNotifyEvent)
                {
                    this.messageNotifyEvent -= value;
                }
            }
        }

        public void Close()
        {
            if (this.fTokenSource != null)
            {
                if (!this.fTokenSource.IsCancellationRequested)
                {
                    this.fTokenSource.Cancel();
                }
                // Once the field is null, a later Dispose finds nothing to cancel or dispose.
                this.fTokenSource = null;
            }

        }

        public void Dispose()
        {
            if (this.fTokenSource != null)
            {
                if (!this.fTokenSource.IsCancellationRequested)
                {
                    this.fTokenSource.Cancel();
                }
                this.fTokenSource.Dispose();
            }
        }
    }
}
