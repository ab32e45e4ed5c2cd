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

        [Fact]
        public void QueueHandsEachMessageOnAsACopy()
        {
            BaseMessageQueue<Note> queue = new BaseMessageQueue<Note>();
            Note sent = new Note { Text = "hello" };
            Note received = null;
            string error = null;
            ManualResetEventSlim done = new ManualResetEventSlim();
            queue.MessageNotifyEvent += (m, e) => { received = m; error = e; done.Set(); };
            queue.Enqueue(sent);

            Assert.True(done.Wait(5000));
            queue.Close();
            Assert.Equal("", error);
            Assert.Equal("hello", received.Text);
            Assert.NotSame(sent, received);
        }
    }
}
