using System.IO;

namespace Talneren.Loyalty.LoyaltyVirtualCards.Properties
{
    /// <summary>
    /// Resources embedded in the assembly. WalletCert.p12 is a self-signed placeholder for the
    /// owner's pass-signing certificate (PKCS#12 with its key).
    /// </summary>
    internal static class Resources
    {
        internal static byte[] WalletCert
        {
            get
            {
                using (var stream = typeof(Resources).Assembly.GetManifestResourceStream("WalletCert.p12"))
                using (var memory = new MemoryStream())
                {
                    stream.CopyTo(memory);
                    return memory.ToArray();
                }
            }
        }
    }
}
