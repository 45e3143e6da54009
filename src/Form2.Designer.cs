using System.Drawing;
using System.Windows.Forms;

namespace ESign
{
    partial class Form2
    {
        private TextBox txtFile;
        private Button btnBrowse;
        private Button btnConvert;

        private void InitializeComponent()
        {
            txtFile = new TextBox();
            btnBrowse = new Button();
            btnConvert = new Button();
            txtFile.Location = new Point(12, 14);
            txtFile.Name = "txtFile";
            txtFile.Size = new Size(360, 20);
            btnBrowse.Location = new Point(378, 12);
            btnBrowse.Size = new Size(90, 23);
            btnBrowse.Text = "Chọn file...";
            btnBrowse.Click += btnBrowse_Click;
            btnConvert.Location = new Point(378, 45);
            btnConvert.Name = "btnConvert";
            btnConvert.Size = new Size(90, 23);
            btnConvert.Text = "Chuyển PDF";
            btnConvert.Click += btnConvert_Click;
            ClientSize = new Size(480, 80);
            Controls.Add(txtFile);
            Controls.Add(btnBrowse);
            Controls.Add(btnConvert);
            Name = "Form2";
            Text = "NORVOVAN.CA - Chuyển đổi file";
        }
    }
}
