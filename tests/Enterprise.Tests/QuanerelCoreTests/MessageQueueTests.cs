/*
 * Checks how BaseMessageQueue delivers through MessageNotifyEvent, whose handler gets the message
 * and an error text. Each test waits on a ManualResetEventSlim for up to five seconds and then
 * closes the queue. The asserts run on the test thread, after the wait.
 */
using System.Threading;
using Quanerel.Core.Message;
using Xunit;

namespace Enterprise.Tests.QuanerelCoreTests
{
    public class MessageQueueTests
    {
        public class Note
        {
            public string Text { get; set; }
        }

        /// <summary>
        /// Value is typed object, so a Note placed in it gives the queue a message it cannot copy.
        /// </summary>
        public class Item
        {
            public object Value { get; set; }
        }

        [Fact]
        public void QueueHandsEachMessageOnAsACopy()
        {
            BaseMessageQueue<Note> queue = new BaseMessageQueue<Note>();
            Note sent = new Note { Text = "hello" };
            Note received = null;
            string error = null;
            ManualResetEventSlim done = new ManualResetEventSlim();
            // The handler only records and signals, because it is not the test thread and an
            // assert failing there would not fail the test.
            queue.MessageNotifyEvent += (m, e) => { received = m; error = e; done.Set(); };
            queue.Enqueue(sent);

            // The wait returns false after 5000 ms, so a lost message fails the test instead of
            // hanging it.
            Assert.True(done.Wait(5000));
            queue.Close();
            Assert.Equal("", error);
            Assert.Equal("hello", received.Text);
            // The received message must be a separate object carrying the same text.
            Assert.NotSame(sent, received);
        }

        [Fact]
        public void MessageEnqueuedBeforeSubscribingIsDelivered()
        {
            BaseMessageQueue<Note> queue = new BaseMessageQueue<Note>();
            queue.Enqueue(new Note { Text = "early" });
            // The pause gives the queue time to reach the message before any handler is attached.
            // The message must still be delivered once a handler is.
            Thread.Sleep(300);
            Note received = null;
            ManualResetEventSlim done = new ManualResetEventSlim();
            queue.MessageNotifyEvent += (m, e) => { received = m; done.Set(); };

            Assert.True(done.Wait(5000));
            queue.Close();
            Assert.Equal("early", received.Text);
        }

        [Fact]
        public void MessageThatCannotBeCopiedDoesNotHoldUpTheNext()
        {
            BaseMessageQueue<Item> queue = new BaseMessageQueue<Item>();
            ManualResetEventSlim done = new ManualResetEventSlim();
            // Only the second message sets the signal, so the test passes only if it arrives after
            // the first message failed to copy.
            queue.MessageNotifyEvent += (m, e) => { if (m != null && "next".Equals(m.Value)) done.Set(); };
            queue.Enqueue(new Item { Value = new Note { Text = "first" } });
            queue.Enqueue(new Item { Value = "next" });

            Assert.True(done.Wait(5000));
            queue.Close();
        }
    }
}
