/*
 * Keeps one window in the foreground. Star starts a thread that checks the foreground window about
 * every millisecond and calls SetForegroundWindow on the stored handle whenever another window is
 * in front. The loop never exits by itself, and the thread is a foreground thread, so Close must
 * be called for the process to end.
 */
using System;
using System.Threading;
using System.Runtime.InteropServices;

namespace Km_CalculateWeightScale
{
    /// <summary>
    /// 窗体强制置顶
    /// </summary>
    public class Km_ScaleSetTop
    {
        Thread Th;
        IntPtr MainInt;
        public Km_ScaleSetTop(IntPtr MainIntPrt)
        {
            MainInt = MainIntPrt;
        }
        public void Star()
        {
            Th = new Thread(SetForm);
            Th.Start();
        }
        private void SetForm()
        {
            while (true)
            {
                if (MainInt != GetForegroundWindow())
                {
                    SetForegroundWindow(MainInt);
                }
                Thread.Sleep(1);
            }
        }
        public void Close()
        {
            // Throws NullReferenceException if Star was never called, because Th is still null.
            Th.Abort();
        }
        [DllImport("user32.dll", EntryPoint = "GetForegroundWindow", ExactSpelling = true, CharSet = CharSet.Auto)]
        private static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll", EntryPoint = "SetForegroundWindow", ExactSpelling = true, CharSet = CharSet.Auto)]
        private static extern bool SetForegroundWindow(IntPtr hWnd);
    }
}
