/*
 * A small fixed-size dialog that asks for one text entry. Its OK button closes the dialog with
 * DialogResult.OK, and so does Enter, since that button is the AcceptButton. The caller then reads
 * the trimmed entry from ChucVu.
 */
using System.Windows.Forms;

namespace LorveRo.Host.Forms
{
    /// <summary>
    /// Asks for the signer's position (chức vụ) shown on the signature template.
    /// </summary>
    public class frm_AddPosition : Form
    {
        private readonly TextBox txtChucVu = new TextBox { Left = 12, Top = 32, Width = 260 };

        public frm_AddPosition()
        {
            // Because the button's DialogResult is set, a click closes a dialog opened with
            // ShowDialog and returns OK. There is no Cancel button, so closing the window is the
            // only way to get Cancel.
            Button btnOK = new Button { Text = "Đồng ý", Left = 197, Top = 62, DialogResult = DialogResult.OK };
            Controls.Add(new Label { Text = "Chức vụ:", Left = 12, Top = 10, AutoSize = true });
            Controls.Add(txtChucVu);
            Controls.Add(btnOK);
            AcceptButton = btnOK;
            Text = "Thêm chức vụ";
            ClientSize = new System.Drawing.Size(284, 97);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
        }

        public string ChucVu
        {
            // The text is trimmed on every read, so an entry of only spaces gives an empty string.
            get { return txtChucVu.Text.Trim(); }
        }
    }
}
