/*
 * Choice dialogs built in code, with one button per option stacked vertically. An option whose
 * text holds a key name in brackets, such as "(F1)", can be picked with that key. The two
 * subclasses supply fixed option lists.
 */
using System.Drawing;
using System.Windows.Forms;

namespace km_unionpay_com.Km_UnionPayAll
{
    /// <summary>
    /// 选择窗口：每个选项一个按钮（按钮文字中的 (F1)(F2) 为快捷键），Returns 为所选按钮文字，关闭为空串。
    /// </summary>
    public class Km_UnionChoiceForm : Form
    {
        public string Returns = "";

        public Km_UnionChoiceForm(string title, string[] choices)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;
            KeyPreview = true;
            for (int i = 0; i < choices.Length; i++)
            {
                // Declared inside the loop, so each click handler captures its own option.
                string choice = choices[i];
                Button b = new Button { Text = choice, Location = new Point(20, 15 + i * 45), Size = new Size(200, 36) };
                b.Click += (s, e) => { Returns = choice; Close(); };
                Controls.Add(b);
            }
            // KeyPreview lets the form see keys before the focused button does. KeyCode as text is
            // the Keys name, so F2 matches an option containing "(F2)".
            KeyDown += (s, e) =>
            {
                foreach (string choice in choices)
                    if (choice.Contains("(" + e.KeyCode + ")")) { Returns = choice; Close(); }
                // Escape closes with Returns still empty.
                if (e.KeyCode == Keys.Escape) Close();
            };
            // Height grows with the option count: two options give 25 + 2 × 45 = 115.
            ClientSize = new Size(240, 25 + choices.Length * 45);
        }
    }

    /// <summary>退货方式：撤消交易（当日）或退货（隔日）</summary>
    public class Km_UnionRetTypeSelect : Km_UnionChoiceForm
    {
        /// <summary>
        /// These options hold no key name in brackets, so only a click or Escape closes the dialog.
        /// </summary>
        public Km_UnionRetTypeSelect() : base("退货方式", new[] { "撤消交易", "退货" }) { }
    }

    /// <summary>支付方式：银行卡或微信支付宝</summary>
    public class Km_UnionPayway : Km_UnionChoiceForm
    {
        public Km_UnionPayway(Km_UnionPayParm auo_param) : base("支付方式", new[] { "银行卡(F1)", "微信支付宝(F2)" }) { }
    }
}
