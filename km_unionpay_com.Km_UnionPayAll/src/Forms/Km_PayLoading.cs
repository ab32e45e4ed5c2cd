/*
 * Shows a single non-modal, top-most wait window. A static field holds it, so EndLoading can close
 * it from any caller.
 */
using System.Drawing;
using System.Windows.Forms;

namespace km_unionpay_com.Km_UnionPayAll
{
    /// <summary>
    /// 等待交易结果时显示的提示窗口。
    /// </summary>
    public static class Km_PayLoading
    {
        private static Form loading;

        public static void StartLoading(string text)
        {
            // Closes any window still open, so at most one exists.
            EndLoading();
            loading = new Form { Text = "请稍候", FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterScreen, ClientSize = new Size(300, 60), ControlBox = false, TopMost = true };
            loading.Controls.Add(new Label { Text = text, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
            loading.Show();
            // DoEvents lets the new window paint before the caller blocks in Thread.Sleep.
            Application.DoEvents();
        }

        public static void EndLoading()
        {
            if (loading != null)
            {
                loading.Close();
                // Cleared so that a second EndLoading does nothing.
                loading = null;
            }
        }
    }
}
