// Replacement for the iTextSharp 5 members that Program's signing calls, over PDFsharp and BouncyCastle.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Cms;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Security;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Annotations;
using PdfSharp.Pdf.Signatures;
using iTextSharp.text;
using iTextSharp.text.pdf;
using iTextSharp.text.pdf.security;
using BcCertificate = Org.BouncyCastle.X509.X509Certificate;

namespace iTextSharp.text
{
    public static class Element
    {
        public const int ALIGN_CENTER = 1;
    }

    public class BaseColor
    {
        public static readonly BaseColor BLUE = new BaseColor(0, 0, 255);
        public XColor Color;

        public BaseColor(int red, int green, int blue)
        {
            Color = XColor.FromArgb(red, green, blue);
        }
    }

    public class Rectangle
    {
        public XRect Box;
        public BaseColor BackgroundColor;
        public BaseColor BorderColor;
        public float BorderWidth;

        public Rectangle(float llx, float lly, float urx, float ury)
        {
            Box = new XRect(llx, lly, urx - llx, ury - lly);
        }

        public float GrayFill
        {
            set { BackgroundColor = new BaseColor((int)(value * 255), (int)(value * 255), (int)(value * 255)); }
        }
    }

    public class Image
    {
        public byte[] Data;
        public int Alignment;

        public static Image GetInstance(System.Drawing.Image image, System.Drawing.Imaging.ImageFormat format)
        {
            MemoryStream ms = new MemoryStream();
            image.Save(ms, format);
            return new Image { Data = ms.ToArray() };
        }
    }

    public class Font
    {
        public const int NORMAL = 0;
        public XFont XFont;

        public Font(BaseFont bf, float size, int style)
        {
            XFont = new XFont(bf.Path, size, (XFontStyleEx)style, new XPdfFontOptions(PdfFontEncoding.Unicode));
        }
    }
}

namespace iTextSharp.text.pdf
{
    public class BaseFont : IFontResolver
    {
        public const string IDENTITY_H = "Identity-H";
        public string Path;

        /// <summary>
        /// The encoding and embedded arguments are ignored: every font in this stub uses Unicode
        /// encoding and is loaded from the file path, while iTextSharp honours both arguments.
        /// </summary>
        public static BaseFont CreateFont(string path, string encoding, bool embedded)
        {
            GlobalFontSettings.FontResolver = GlobalFontSettings.FontResolver ?? new BaseFont();
            return new BaseFont { Path = path };
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
        {
            return new FontResolverInfo(familyName);
        }

        public byte[] GetFont(string faceName)
        {
            return File.ReadAllBytes(faceName);
        }
    }

    public class PdfReader
    {
        public PdfDocument Document;

        public PdfReader(string path)
        {
            Document = PdfSharp.Pdf.IO.PdfReader.Open(path, PdfSharp.Pdf.IO.PdfDocumentOpenMode.Modify);
        }

        public void Close()
        {
            Document.Dispose();
        }
    }

    public class PdfStamper
    {
        public PdfSignatureAppearance SignatureAppearance;

        /// <summary>
        /// pdfVersion is ignored in this stub; iTextSharp uses it to set the output PDF version and
        /// keeps the source version when it is the null character.
        /// </summary>
        public static PdfStamper CreateSignature(PdfReader reader, Stream os, char pdfVersion)
        {
            return new PdfStamper { SignatureAppearance = new PdfSignatureAppearance { Document = reader.Document, Output = os } };
        }
    }

    public class PdfSignatureAppearance : IAnnotationAppearanceHandler, IDigitalSigner
    {
        public enum RenderingMode
        {
            GRAPHIC_AND_DESCRIPTION
        }

        public PdfDocument Document;
        public Stream Output;
        public Image SignatureGraphic;
        public string Reason;
        public string Location;
        public Font Layer2Font;
        public RenderingMode SignatureRenderingMode;
        public Rectangle Rect;
        public int Page;
        public IExternalSignature Signature;
        public ICollection<BcCertificate> Chain;
        public int Size;

        /// <summary>
        /// fieldName is ignored in this stub, so the signature field gets whatever name PDFsharp
        /// assigns, unlike iTextSharp, which gives the field that name.
        /// </summary>
        public void SetVisibleSignature(Rectangle pageRect, int page, string fieldName)
        {
            Rect = pageRect;
            Page = page;
        }

        public string CertificateName
        {
            get { return Chain.First().SubjectDN.GetValueList(X509Name.CN)[0].ToString(); }
        }

        public void DrawAppearance(XGraphics gfx, XRect rect)
        {
            rect = new XRect(rect.Size);
            gfx.DrawRectangle(new XSolidBrush(Rect.BackgroundColor.Color), rect);
            rect.Inflate(-Rect.BorderWidth / 2, -Rect.BorderWidth / 2);
            gfx.DrawRectangle(new XPen(Rect.BorderColor.Color, Rect.BorderWidth), rect);
            XRect half = new XRect(rect.X + 2, rect.Y + 2, rect.Width / 2 - 4, rect.Height - 4);
            XImage image = XImage.FromStream(new MemoryStream(SignatureGraphic.Data));
            double scale = System.Math.Min(half.Width / image.PointWidth, half.Height / image.PointHeight), w = image.PointWidth * scale, h = image.PointHeight * scale;
            gfx.DrawImage(image, half.X + (half.Width - w) / 2, half.Y + (half.Height - h) / 2, w, h);
            half.X += rect.Width / 2;
            // The description names only the signer and time and ignores Reason, Location and
            // SignatureRenderingMode, whereas iTextSharp's default description also lists the
            // reason and location when they are set.
            string text = "Ký bởi: " + CertificateName + "\nNgày ký: " + System.DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss zzz");
            new XTextFormatter(gfx).DrawString(text, Layer2Font.XFont, XBrushes.Black, half);
        }

        public Task<int> GetSignatureSizeAsync()
        {
            return Task.FromResult(Size);
        }

        public Task<byte[]> GetSignatureAsync(Stream stream)
        {
            string hash = Signature.GetHashAlgorithm();
            stream.Position = 0;
            byte[] data = new BinaryReader(stream).ReadBytes((int)stream.Length);
            AlgorithmIdentifier digestAlgorithm = new AlgorithmIdentifier(DigestUtilities.GetObjectIdentifier(hash), DerNull.Instance);
            DerSet attributes = new DerSet(new Attribute(CmsAttributes.ContentType, new DerSet(CmsObjectIdentifiers.Data)),
                new Attribute(CmsAttributes.MessageDigest, new DerSet(new DerOctetString(DigestUtilities.CalculateDigest(hash, data)))));
            SignerInfo signerInfo = new SignerInfo(new SignerIdentifier(new IssuerAndSerialNumber(Chain.First().IssuerDN, Chain.First().SerialNumber)), digestAlgorithm, attributes,
                new AlgorithmIdentifier(Org.BouncyCastle.Asn1.Pkcs.PkcsObjectIdentifiers.RsaEncryption, DerNull.Instance), new DerOctetString(Signature.Sign(attributes.GetDerEncoded())), null);
            DerSet certificates = new DerSet(Chain.Select(c => c.CertificateStructure).ToArray());
            SignedData signedData = new SignedData(new DerSet(digestAlgorithm), new ContentInfo(CmsObjectIdentifiers.Data, null), certificates, null, new DerSet(signerInfo));
            return Task.FromResult(new ContentInfo(CmsObjectIdentifiers.SignedData, signedData).GetDerEncoded());
        }
    }
}

namespace iTextSharp.text.pdf.security
{
    public enum CryptoStandard
    {
        CMS
    }

    public interface IExternalSignature
    {
        string GetHashAlgorithm();
        byte[] Sign(byte[] message);
    }

    public class X509Certificate2Signature : IExternalSignature
    {
        private X509Certificate2 certificate;
        private string hashAlgorithm;

        public X509Certificate2Signature(X509Certificate2 certificate, string hashAlgorithm)
        {
            this.certificate = certificate;
            this.hashAlgorithm = hashAlgorithm;
        }

        public string GetHashAlgorithm()
        {
            return hashAlgorithm;
        }

        public byte[] Sign(byte[] message)
        {
            return certificate.GetRSAPrivateKey().SignData(message, new HashAlgorithmName(hashAlgorithm.Replace("-", "")), RSASignaturePadding.Pkcs1);
        }
    }

    public static class MakeSignature
    {
        /// <summary>
        /// crlList, ocspClient, tsaClient and sigtype are ignored, so no revocation data or
        /// timestamp is embedded, unlike iTextSharp, which adds them when they are given.
        /// </summary>
        public static void SignDetached(PdfSignatureAppearance sap, IExternalSignature externalSignature, ICollection<BcCertificate> chain, object crlList, object ocspClient, object tsaClient, int estimatedSize, CryptoStandard sigtype)
        {
            sap.Signature = externalSignature;
            sap.Chain = chain;
            sap.Size = estimatedSize == 0 ? 8192 : estimatedSize;
            DigitalSignatureOptions options = new DigitalSignatureOptions { Rectangle = sap.Rect.Box, PageIndex = sap.Page - 1, AppearanceHandler = sap };
            DigitalSignatureHandler.ForDocument(sap.Document, sap, options);
            sap.Document.Save(sap.Output);
            sap.Output.Close();
        }
    }
}
