using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Facilities.classes
{
    public static class CryptografyProvider
    {
        public static string asMD5(string texto)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(texto)).Select(b => b.ToString("x2")));
        }
    }
}
