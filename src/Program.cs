/*
 * Signs a document with a certificate whose private key sits on a hardware device, or opens a
 * conversion window when started with no arguments. With a file path as the first argument, a
 * non-PDF input is first converted to a PDF beside it. The user then picks a currently valid
 * certificate from the personal store, and the PDF is signed with a visible stamp on page 1 into a
 * new "-Signed" file. The intermediate converted PDF is then deleted. Without arguments, Form2
 * runs under a single-instance wrapper, so a second launch brings the open window forward.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Org.BouncyCastle.X509;
using System.Security.Cryptography.Xml;
using iTextSharp.text.pdf.security;
using System.IO;
using com.gmail.nishantsinhaindia.DocumentConverter;
using Converter;
namespace ESign
{
    static class Program
    {
        /// <summary>
        /// Held in a static field so NewInstanceHandler can reach the running form when a later
        /// launch occurs.
        /// </summary>
        private static Form2 frm;

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            string strPathOUT = String.Empty;
            if (args != null && args.Length > 0)
            {
                strPathOUT = args[0];
                string strPathSaveFileOut = "";
                string strTargetFile = "";
                X509Certificate2 cert = null;
                //Chuyển file word, excel sang pdf
                try
                {
                    if (!File.Exists(strPathOUT))
                    {
                        MessageBox.Show("Chưa chọn file để chuyển", "NORVOVAN.CA - Thông báo", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                    
                    String strFolderOut = System.IO.Path.GetDirectoryName(strPathOUT);
                    // The converted PDF is placed in the input file's own folder.
                    strTargetFile = Util.getTargetFileName(strFolderOut, strPathOUT, ContentType.PDF);
                    ConverterServices converter = new ConverterServices();
                    int nResultConvert = 0;
                    // Only the last three characters are compared, case-insensitively, so "a.pdf"
                    // and "A.PDF" both skip conversion and are signed in place.
                    if (strPathOUT.Substring(strPathOUT.Length - 3, 3).ToUpper() != "PDF")
                        nResultConvert = converter.convert(strPathOUT, strTargetFile);
                    else
                        strTargetFile = strPathOUT;
                    // Any nonzero result from convert is treated as a failed conversion, and
                    // nothing is signed.
                    if (nResultConvert != 0)
                    {
                        MessageBox.Show("Lỗi chuyển đổi file file/ File không đúng định dạng Word, Excel", "NORVOVAN.CA - Thông báo", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                    
                    X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
                    store.Open(OpenFlags.OpenExistingOnly);
                    X509Certificate2Collection certCollection = store.Certificates;
                    // Filters only by the validity period at the current time; the false argument
                    // means chain trust is not checked.
                    X509Certificate2Collection currentCerts = certCollection.Find(X509FindType.FindByTimeValid, DateTime.Now, false);
                    // Several certificates may be chosen; the loop below keeps the first one that
                    // qualifies.
                    X509Certificate2Collection signingCert = X509Certificate2UI.SelectFromCollection(currentCerts, "Test Certificate Select", "Select a particular certificate from the following list to get information on that certificate", X509SelectionFlag.MultiSelection);
                    foreach (X509Certificate2 cert2 in signingCert)
                    {
                        // A certificate qualifies only if its key is exposed as an RSA CSP key and
                        // that container reports a hardware device. Software keys and non-CSP keys
                        // are skipped with continue.
                        if (cert2.HasPrivateKey)
                        {
                            RSACryptoServiceProvider rsa = cert2.PrivateKey as RSACryptoServiceProvider;
                            if (rsa == null)
                                continue;
                            else
                                if (!rsa.CspKeyContainerInfo.HardwareDevice)
                                    continue;
                            cert = cert2;
                            break;
                        }
                    }
                    if (cert == null)
                    {
                        MessageBox.Show("Không tìm thấy chứng thư số");
                        return;
                    }            
                }
                catch (Exception ex)
                { }
                // The last four characters (the ".pdf" extension) are cut off and replaced with a
                // timestamp and suffix. For example, "C:\docs\report.pdf" becomes
                // "C:\docs\report(yyyyMMdd HHmmss)-Signed.PDF", with the current time filled in.
                strPathSaveFileOut = strTargetFile.Substring(0, strTargetFile.Length - 4) + "(" + string.Format("{0:yyyyMMdd HHmmss}", DateTime.Now) + ")" + "-Signed" + ".PDF";
                bool bRes = false;
                PdfReader reader = null;
                FileStream fout = null;
                try
                {
                    X509CertificateParser cp = new X509CertificateParser();
                    // The chain holds only the signer's own certificate, converted to the
                    // BouncyCastle type that iTextSharp needs.
                    Org.BouncyCastle.X509.X509Certificate[] chain = new Org.BouncyCastle.X509.X509Certificate[] { cp.ReadCertificate(cert.RawData) };
                    IExternalSignature pks = new X509Certificate2Signature(cert, "SHA-256");
                    reader = new PdfReader(strTargetFile);
                    fout = new FileStream(strPathSaveFileOut, FileMode.Create);
                    // Passing '\0' keeps the source PDF's header version.
                    PdfStamper stp = PdfStamper.CreateSignature(reader, fout, '\0');
                    PdfSignatureAppearance sap = stp.SignatureAppearance;
                    sap.SignatureGraphic = Image.GetInstance(ESign.Properties.Resources.sign, System.Drawing.Imaging.ImageFormat.Png);
                    sap.SignatureGraphic.Alignment = Element.ALIGN_CENTER;
                    sap.Reason = null;
                    sap.Location = null;
                    //label hiển thị                
                    Rectangle rect = new Rectangle(50, 50, 400, 150);
                    rect.BackgroundColor = new BaseColor(255, 0, 0);
                    rect.BorderColor = BaseColor.BLUE;
                    rect.GrayFill = 1.0f;
                    rect.BorderWidth = 1;
                    // Coordinates are PDF points from the page's lower-left corner. The null field
                    // name lets iTextSharp name the signature field itself.
                    sap.SetVisibleSignature(rect, 1, null);
                    String FONT_LOCATION = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "TIMES.TTF");
                    // IDENTITY_H encoding allows Unicode text such as accented characters in the
                    // stamp description. The font file must exist in the system Fonts folder, or
                    // signing fails.
                    BaseFont bf = BaseFont.CreateFont(FONT_LOCATION, BaseFont.IDENTITY_H, false);
                    Font font = new Font(bf, 12, iTextSharp.text.Font.NORMAL);
                    sap.Layer2Font = font;
                    sap.SignatureRenderingMode = PdfSignatureAppearance.RenderingMode.GRAPHIC_AND_DESCRIPTION;
                    // The three nulls mean no CRL, OCSP or timestamp data is embedded. An
                    // estimated size of 0 leaves the signature size to iTextSharp.
                    MakeSignature.SignDetached(sap, pks, chain, null, null, null, 0, CryptoStandard.CMS);
                    bRes = true;
                    MessageBox.Show("Ký số thành công", "NORVOVAN.CA - Thông báo", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                catch (Exception ex)
                {
                    bRes = false;
                    // Closing both streams after a failure releases the partly written output file
                    // and the source PDF.
                    fout?.Close();
                    reader?.Close();
                    MessageBox.Show("Ký số không thành công", "NORVOVAN.CA - Thông báo", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                // Only a PDF produced by conversion is removed, so a PDF given as input is never
                // deleted.
                if (strPathOUT.Substring(strPathOUT.Length - 3, 3).ToUpper() != "PDF")
                {
                    System.IO.File.Delete(strTargetFile);
                }
            }
            else //Trường hợp không truyền file đầu vào thì mở giao diện chuyển đổi file
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                frm = new Form2();
                // NewInstanceHandler runs when another launch without arguments reaches this point
                // while the window is open.
                SingleInstanceApplication.Run(frm, NewInstanceHandler);
            }
        }

        public static void NewInstanceHandler(object sender, Microsoft.VisualBasic.ApplicationServices.StartupNextInstanceEventArgs e)
        {
            frm.Activate();
        }

        public class SingleInstanceApplication : Microsoft.VisualBasic.ApplicationServices.WindowsFormsApplicationBase
        {
            private SingleInstanceApplication()
            {
                // Makes the framework forward later launches to the running instance as
                // StartupNextInstance events instead of opening a new window.
                this.IsSingleInstance = true;
            }

            public static void Run(Form f, Microsoft.VisualBasic.ApplicationServices.StartupNextInstanceEventHandler startupHandler)
            {
                SingleInstanceApplication app = new SingleInstanceApplication();
                app.MainForm = f;
                app.StartupNextInstance += startupHandler;
                // Blocks until the main form closes.
                app.Run(Environment.GetCommandLineArgs());
            }

        }
    }
}
