// Stand-in for a serial scale: the far end of a pseudo-terminal. The driver opens PortName
// (/dev/pts/N) with System.IO.Ports as it would open COM1; the scale reads what the driver sends
// and writes the frames it is given. Mono's SerialPort sets the DTR/RTS lines on open, which a pty
// lacks (ioctl fails), so the stand-in maps that one native call (MonoPosixHelper set_signal) to a
// harmless one before any port opens.
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace ScaleSim
{
    public class VirtualSerialScale : IDisposable
    {
        [DllImport("libc", SetLastError = true)] static extern int posix_openpt(int flags);
        [DllImport("libc")] static extern int grantpt(int fd);
        [DllImport("libc")] static extern int unlockpt(int fd);
        [DllImport("libc")] static extern IntPtr ptsname(int fd);
        [DllImport("libc")] static extern int close(int fd);
        [DllImport("libc")] static extern int write(int fd, byte[] buf, int count);
        [DllImport("libc")] static extern int read(int fd, byte[] buf, int count);
        [DllImport("libc")] static extern int poll([In, Out] PollFd[] fds, int nfds, int timeout);
        [DllImport("__Internal")] static extern void mono_dllmap_insert(IntPtr image, string dll, string func, string tdll, string tfunc);

        [StructLayout(LayoutKind.Sequential)]
        struct PollFd { public int fd; public short events; public short revents; }

        const int O_RDWR = 2, O_NOCTTY = 0x100;
        static readonly object mapped = new object();
        static bool isMapped;
        readonly int master;
        Thread answering;
        volatile bool closed;

        public string PortName { get; private set; }

        public VirtualSerialScale()
        {
            lock (mapped)
            {
                if (!isMapped) mono_dllmap_insert(IntPtr.Zero, "MonoPosixHelper", "set_signal", "libMonoPosixHelper.so", "getpid");
                isMapped = true;
            }
            master = posix_openpt(O_RDWR | O_NOCTTY);
            if (master < 0 || grantpt(master) != 0 || unlockpt(master) != 0) throw new InvalidOperationException("no pseudo-terminal");
            PortName = Marshal.PtrToStringAnsi(ptsname(master));
        }

        public void Send(byte[] frame) { write(master, frame, frame.Length); }

        public void Send(string frame) { Send(Encoding.ASCII.GetBytes(frame)); }

        /// <summary>What the driver wrote, waiting up to timeoutMs for the first byte; empty if nothing.</summary>
        public byte[] Receive(int timeoutMs = 1000)
        {
            byte[] all = new byte[0], buf = new byte[4096];
            PollFd[] p = { new PollFd { fd = master, events = 1 } };
            while (poll(p, 1, all.Length == 0 ? timeoutMs : 50) > 0 && (p[0].revents & 1) != 0)
            {
                int n = read(master, buf, buf.Length);
                if (n <= 0) break;
                Array.Resize(ref all, all.Length + n);
                Array.Copy(buf, 0, all, all.Length - n, n);
            }
            return all;
        }

        /// <summary>
        /// Answers each command the driver sends (a line, or what came before a pause) with
        /// reply(command) (null: no answer), on a background thread.
        /// </summary>
        public void AnswerLines(Func<string, string> reply)
        {
            answering = new Thread(() =>
            {
                StringBuilder line = new StringBuilder();
                while (!closed)
                {
                    byte[] got = Receive(50);
                    foreach (char c in Encoding.ASCII.GetString(got))
                    {
                        if (c == '\n' || c == '\r')
                        {
                            if (line.Length == 0) continue;
                            string answer = reply(line.ToString());
                            line.Clear();
                            if (answer != null) Send(answer);
                        }
                        else line.Append(c);
                    }
                    if (got.Length == 0 && line.Length == 0) Thread.Sleep(50);
                    if (got.Length == 0 && line.Length > 0)
                    {
                        string answer = reply(line.ToString());
                        line.Clear();
                        if (answer != null) Send(answer);
                    }
                }
            }) { IsBackground = true };
            answering.Start();
        }

        public void Dispose()
        {
            closed = true;
            if (answering != null) answering.Join();
            close(master);
        }
    }
}
