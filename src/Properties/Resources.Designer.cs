namespace ESign.Properties
{
    internal class Resources
    {
        internal static System.Drawing.Bitmap sign
        {
            get { return (System.Drawing.Bitmap)new System.Resources.ResourceManager("ESign.Properties.Resources", typeof(Resources).Assembly).GetObject("sign"); }
        }
    }
}
