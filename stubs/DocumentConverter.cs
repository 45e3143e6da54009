// Stand-in for the DocumentConverter library (Microsoft Office): Word and Excel to PDF through LibreOffice.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Converter
{
    public enum ContentType
    {
        PDF
    }

    public static class Util
    {
        public static string getTargetFileName(string folder, string file, ContentType type)
        {
            return Path.Combine(folder, Path.GetFileNameWithoutExtension(file) + "." + type.ToString().ToLower());
        }
    }
}

namespace com.gmail.nishantsinhaindia.DocumentConverter
{
    public class ConverterServices
    {
        public int convert(string source, string target)
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string pdf = Path.Combine(dir, Path.GetFileNameWithoutExtension(source) + ".pdf");
            if (!new[] { ".doc", ".docx", ".xls", ".xlsx" }.Contains(Path.GetExtension(source).ToLower()))
                return 1;
            try
            {
                Process.Start("soffice", "--headless --convert-to pdf --outdir \"" + dir + "\" \"" + source + "\"").WaitForExit();
                File.Delete(target);
                File.Move(pdf, target);
                return 0;
            }
            catch (Exception)
            {
                return 2;
            }
            finally
            {
                if (Directory.Exists(dir))
                    Directory.Delete(dir, true);
            }
        }
    }
}
