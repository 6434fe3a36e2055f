// Stand-in for the Apple Wallet pass library: what goes into one pass.
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using Passbook.Generator.Fields;

namespace Passbook.Generator
{
    /// <summary>
    /// Only the store card style exists in this stub; Apple also defines boarding pass, coupon,
    /// event ticket and generic styles.
    /// </summary>
    public enum PassStyle
    {
        StoreCard
    }

    /// <summary>
    /// Only QR exists here; Apple also supports PDF417, Aztec and Code 128.
    /// </summary>
    public enum BarcodeType
    {
        PKBarcodeFormatQR
    }

    public enum PassbookImage
    {
        Icon, Icon2X, Icon3X, Logo, Logo2X, Logo3X, Strip, Strip2X, Strip3X
    }

    public class Barcode
    {
        public string Message { get; set; }

        public string Format { get; set; }

        public string MessageEncoding { get; set; }

        public string AltText { get; set; }
    }

    public class PassGeneratorRequest
    {
        public PassStyle Style { get; set; }
        public string TeamIdentifier { get; set; }
        public string PassTypeIdentifier { get; set; }
        public string Description { get; set; }
        public string OrganizationName { get; set; }
        public string BackgroundColor { get; set; }
        public string ForegroundColor { get; set; }
        public string LabelColor { get; set; }
        public string LogoText { get; set; }
        public string SerialNumber { get; set; }
        public X509Certificate2 AppleWWDRCACertificate { get; set; }
        public X509Certificate2 PassbookCertificate { get; set; }
        public Barcode Barcode { get; private set; }
        public List<StandardField> PrimaryFields { get; } = new List<StandardField>();
        public List<StandardField> AuxiliaryFields { get; } = new List<StandardField>();
        public Dictionary<PassbookImage, byte[]> Images { get; } = new Dictionary<PassbookImage, byte[]>();

        public void AddBarcode(BarcodeType type, string message, string encoding, string alternateText)
        {
            Barcode = new Barcode { Format = type.ToString(), Message = message, MessageEncoding = encoding, AltText = alternateText };
        }

        public void AddPrimaryField(StandardField field)
        {
            PrimaryFields.Add(field);
        }

        public void AddAuxiliaryField(StandardField field)
        {
            AuxiliaryFields.Add(field);
        }
    }
}
