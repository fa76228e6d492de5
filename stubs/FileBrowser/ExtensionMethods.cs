// Stand-in for the file browser asset's text helpers, in the namespaces the project imports:
// Crosstales.Common.Util (the conversions), Crosstales (string.CTToByteArray) and Crosstales.FB
// (byte[].CTToString, which PanelsController reaches through its only import, Crosstales.FB).
// Text is UTF-8; a null input gives an empty result.
using System.Text;

namespace Crosstales.Common.Util
{
    public static class BaseHelper
    {
        public static string BytesToText(byte[] bytes)
        {
            return bytes == null ? string.Empty : Encoding.UTF8.GetString(bytes);
        }

        public static byte[] TextToBytes(string text)
        {
            return text == null ? new byte[0] : Encoding.UTF8.GetBytes(text);
        }
    }
}

namespace Crosstales
{
    public static class ExtensionMethods
    {
        public static byte[] CTToByteArray(this string str)
        {
            return Common.Util.BaseHelper.TextToBytes(str);
        }
    }
}

namespace Crosstales.FB
{
    public static class FileBrowserExtensions
    {
        public static string CTToString(this byte[] bytes)
        {
            return Common.Util.BaseHelper.BytesToText(bytes);
        }
    }
}
