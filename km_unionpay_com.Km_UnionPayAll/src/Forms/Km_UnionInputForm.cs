/*
 * Base for the input dialogs. The constructor lays out one labelled text box per caption, and
 * Confirm runs the subclass's Check, then Save, so a subclass overrides only those two. A failed
 * check shows its message and keeps the dialog open.
 */
using System.Drawing;
using System.Windows.Forms;

namespace km_unionpay_com.Km_UnionPayAll
{
    /// <summary>
    /// 银联输入窗口的公共部分：一列“名称 + 输入框”，确定(Enter)/取消(Esc)。
    /// 确定时 Returns 为 "1"，取消或关闭时为空串。
    /// </summary>
    public class Km_UnionInputForm : Form
    {
        public string Returns = "";
        /// <summary>
        /// Same order as the captions, and subclasses read and fill them by index.
        /// </summary>
        protected TextBox[] Inputs;

        public Km_UnionInputForm(string title, string[] captions, int[] maxLengths)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;
            KeyPreview = true;
            Inputs = new TextBox[captions.Length];
            for (int i = 0; i < captions.Length; i++)
            {
                Controls.Add(new Label { Text = captions[i], Location = new Point(12, 18 + i * 32), AutoSize = true });
                Inputs[i] = new TextBox { Location = new Point(130, 14 + i * 32), Width = 200 };
                // When maxLengths is given it must be at least as long as captions, and a value of
                // 0 or less keeps the default limit.
                if (maxLengths != null && maxLengths[i] > 0) Inputs[i].MaxLength = maxLengths[i];
                Controls.Add(Inputs[i]);
            }
            // The buttons sit below the last row: with one caption, y = 20 + 32 = 52.
            int y = 20 + captions.Length * 32;
            Button ok = new Button { Text = "确定(Enter)", Location = new Point(130, y), Width = 95 };
            Button cancel = new Button { Text = "取消(Esc)", Location = new Point(235, y), Width = 95 };
            ok.Click += (s, e) => Confirm();
            cancel.Click += (s, e) => Close();
            Controls.Add(ok);
            Controls.Add(cancel);
            // AcceptButton and CancelButton tie Enter and Esc to these buttons.
            AcceptButton = ok;
            CancelButton = cancel;
            ClientSize = new Size(350, y + 40);
        }

        /// <summary>输入检查，不通过时返回提示</summary>
        protected virtual string Check()
        {
            return "";
        }

        /// <summary>确定后把输入保存到各窗口自己的字段（可改写 Returns）</summary>
        protected virtual void Save()
        {
        }

        private void Confirm()
        {
            string err = Check();
            // Any non-empty message blocks the confirmation.
            if (err != "")
            {
                MessageBox.Show(err, Text);
                return;
            }
            // Set before Save, so a subclass may change Returns inside Save.
            Returns = "1";
            Save();
            // Closing any other way, by cancel or the title bar, leaves Returns empty.
            Close();
        }
    }
}
