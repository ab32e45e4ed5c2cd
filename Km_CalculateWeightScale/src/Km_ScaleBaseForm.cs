/*
 * Base form for the scale's windows. On construction, if km_scalefun.ScaleParm.HandleMain is not
 * "0", it stores that value as a window handle and, unless IsKeepTaskBar is "1", hides the taskbar
 * and the first top-level Button window. With KeyPreview on, Escape calls FunCan and Enter calls
 * FunOk. Both close the form by default, and derived forms can override them. SetMouseClick moves
 * the cursor to a screen point and synthesizes a left click there.
 */
using static Km_CalculateWeightScale.Km_ScaleCommon;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Km_CalculateWeightScale
{
    public class Km_ScaleBaseForm : Form
    {
        /// <summary>
        /// Bit flags for mouse_event, which can be combined; SetMouseClick passes LEFTDOWN and then
        /// LEFTUP as separate calls.
        /// </summary>
        protected const int MOUSEEVENTF_MOVE = 0x0001;      // 移动鼠标                        
        protected const int MOUSEEVENTF_LEFTDOWN = 0x0002;   // 模拟鼠标左键按下               
        protected const int MOUSEEVENTF_LEFTUP = 0x0004;   // 模拟鼠标左键抬起               
        protected const int MOUSEEVENTF_RIGHTDOWN = 0x0008;    // 鼠标右键按下                   
        protected const int MOUSEEVENTF_RIGHTUP = 0x0010;   // 鼠标右键抬起                   
        protected const int MOUSEEVENTF_MIDDLEDOWN = 0x0020;   // 模拟鼠标中键按下               
        protected const int MOUSEEVENTF_MIDDLEUP = 0x0040;   // 模拟鼠标中键抬起               
        protected const int MOUSEEVENTF_ABSOLUTE = 0x8000;  // 标示是否采用绝对坐标 
        [DllImport("user32.dll", EntryPoint = "FindWindowA")]
        public static extern IntPtr FindWindowA(String lp1, String lp2);//初始化类，获得窗体变量
        [DllImport("User32.dll", EntryPoint = "ShowWindow")]
        public static extern IntPtr ShowWindow(IntPtr hWnd, int _value);
        [DllImport("user32.dll", EntryPoint = "FindWindowEx")]
        public static extern IntPtr FindWindowEx(IntPtr hWnd1, IntPtr hWnd2, string lpsz1, string lpsz2);
        [DllImport("user32.dll", EntryPoint = "mouse_event")]
        private static extern void mouse_event(Int32 flags, Int32 dx, Int32 dy, UInt32 data, UIntPtr extraInfo);
        [DllImport("User32.dll", EntryPoint = "SetCursorPos")]
        protected static extern bool SetCursorPos(Int32 x, Int32 y);
        [DllImport("user32.dll", EntryPoint = "GetForegroundWindow", ExactSpelling = true, CharSet = CharSet.Auto)]
        public static extern IntPtr GetForegroundWindow();
        [DllImport("user32.dll")]
        public static extern int PostMessage(IntPtr hwnd, int Msg, int wParam, int lParam);

        [DllImport("user32.dll", EntryPoint = "SetWindowPos", CharSet = CharSet.Auto)]
        public static extern int SetWindowPos(IntPtr hWnd, int hWndInsertAfter, int x, int y, int Width, int Height, int flags);
        [DllImport("user32.dll")]
        public static extern int SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);
        /// <summary>
        /// Handle of the tray window found in the constructor; it stays IntPtr.Zero when HandleMain
        /// is "0" or IsKeepTaskBar is "1".
        /// </summary>
        public IntPtr hTray;
        /// <summary>
        /// Parsed from HandleMain in the constructor; it stays IntPtr.Zero when that value is "0"
        /// or fails to parse.
        /// </summary>
        public IntPtr hwnd;
        private IContainer components = null;
        /// <summary>
        /// 构造函数
        /// </summary>
        public Km_ScaleBaseForm()
        {
            InitializeComponent();
            // Any exception is swallowed so the form still constructs, for example a
            // FormatException from a non-numeric HandleMain.
            try
            {
                if (km_scalefun.ScaleParm.HandleMain != "0")
                {
                    // For example, "1312" becomes handle 1312; in a 32-bit process a value beyond
                    // Int32 throws OverflowException, which the catch absorbs.
                    hwnd = new IntPtr(Convert.ToInt64(km_scalefun.ScaleParm.HandleMain));
                    // Any value other than exactly "1", including an empty string, hides the
                    // taskbar.
                    if (km_scalefun.ScaleParm.IsKeepTaskBar != "1")
                    {
                        hTray = FindWindowA("Shell_TrayWnd", String.Empty);
                        // With no parent and no preceding child, this returns the first top-level
                        // window whose class is "Button".
                        IntPtr hOut = FindWindowEx(IntPtr.Zero, IntPtr.Zero, "Button", null);
                        ShowWindow(hTray, 0);                             //0x0000//隐藏窗口
                        ShowWindow(hOut, 0);                             //0x0000
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 装载事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Km_ScaleBaseForm_Load(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// 关闭事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Km_ScaleBaseFormClosing(object sender, FormClosingEventArgs e)
        {
        }
        /// <summary>
        /// 窗体默认回车事件
        /// </summary>
        public virtual void FunOk()
        {
            // Default Enter action; derived forms override it to confirm their input before or
            // instead of closing.
            Close();
        }
        /// <summary>
        /// 窗体默认退出事件
        /// </summary>
        public virtual void FunCan()
        {
            Close();
        }


        /// <summary>
        /// 系统按键绑定
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Km_ScaleBaseForm_KeyDown(object sender, KeyEventArgs e)
        {
            // The two checks are independent, so each key maps to exactly one action.
            if (e.KeyCode == Keys.Escape)
                this.FunCan();
            if (e.KeyCode == Keys.Enter)
                this.FunOk();
        }

        #region 常用公用功能
        /// <summary>
        /// 模拟鼠标点击
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public void SetMouseClick(int x, int y)
        {
            // The cursor is placed first so that the down and up events land at (x, y) in screen
            // coordinates.
            SetCursorPos(x, y);
            mouse_event(MOUSEEVENTF_LEFTDOWN, 1, 0, 0, UIntPtr.Zero);
            mouse_event(MOUSEEVENTF_LEFTUP, 1, 0, 0, UIntPtr.Zero);
        }
        #endregion 

        protected override void Dispose(bool disposing)
        {
            // Owned components are released only on an explicit Dispose, not from the finalizer
            // path.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// KeyPreview must stay true; otherwise a focused child control would consume Escape and
        /// Enter before Km_ScaleBaseForm_KeyDown sees them.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(434, 272);
            this.KeyPreview = true;
            this.Name = "Km_ScaleBaseForm";
            this.ShowInTaskbar = false;
            this.Text = "Km_ScaleBaseForm";
            this.KeyDown += new KeyEventHandler(this.Km_ScaleBaseForm_KeyDown);
            this.ResumeLayout(false);
        }
    }
}
