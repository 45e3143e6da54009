/*
 * Lets the user pick a Word or Excel file and convert it to a PDF whose path Util builds from the
 * source's folder and name. The browse button only fills the text box. The convert button reads
 * the path back from that box, so a typed path works as well as a chosen one. Any nonzero return
 * from the converter is reported as an error, and no PDF path is shown.
 */
using System;
using System.IO;
using System.Windows.Forms;
using com.gmail.nishantsinhaindia.DocumentConverter;
using Converter;
namespace ESign
{
    public partial class Form2 : Form
    {
        public Form2()
        {
            InitializeComponent();
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog { Filter = "Word, Excel|*.doc;*.docx;*.xls;*.xlsx" };
            if (dlg.ShowDialog() == DialogResult.OK)
                txtFile.Text = dlg.FileName;
        }

        private void btnConvert_Click(object sender, EventArgs e)
        {
            string strPathOUT = txtFile.Text;
            // An empty box or a path that names no file stops here, before any converter is
            // created.
            if (!File.Exists(strPathOUT))
            {
                MessageBox.Show("Chưa chọn file để chuyển", "NORVOVAN.CA - Thông báo", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            string strTargetFile = Util.getTargetFileName(Path.GetDirectoryName(strPathOUT), strPathOUT, ContentType.PDF);
            if (new ConverterServices().convert(strPathOUT, strTargetFile) != 0)
            {
                MessageBox.Show("Lỗi chuyển đổi file file/ File không đúng định dạng Word, Excel", "NORVOVAN.CA - Thông báo", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            MessageBox.Show("Chuyển đổi thành công: " + strTargetFile, "NORVOVAN.CA - Thông báo", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }
}
