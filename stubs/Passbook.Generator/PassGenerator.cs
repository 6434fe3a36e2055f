// Stand-in for the Apple Wallet pass library: packs a request into a signed .pkpass zip.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;

namespace Passbook.Generator
{
    public class PassGenerator
    {
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions(JsonSerializerDefaults.Web);

        /// <summary>
        /// Returns the .pkpass: pass.json, the images, manifest.json with the SHA-1 of each file,
        /// and signature, a detached PKCS#7 signature of manifest.json.
        /// </summary>
        public byte[] Generate(PassGeneratorRequest request)
        {
            var files = new Dictionary<string, byte[]> { ["pass.json"] = JsonSerializer.SerializeToUtf8Bytes(GetPass(request), JsonOptions) };
            foreach (var image in request.Images)
            {
                files[image.Key.ToString().Replace("2X", "@2x").Replace("3X", "@3x").ToLowerInvariant() + ".png"] = image.Value;
            }

            var manifest = JsonSerializer.SerializeToUtf8Bytes(
                files.ToDictionary(file => file.Key, file => Convert.ToHexStringLower(SHA1.HashData(file.Value))));
            files["manifest.json"] = manifest;
            files["signature"] = Sign(manifest, request);

            using (var output = new MemoryStream())
            {
                using (var zip = new ZipArchive(output, ZipArchiveMode.Create))
                {
                    foreach (var file in files)
                    {
                        using (var entry = zip.CreateEntry(file.Key).Open())
                        {
                            entry.Write(file.Value);
                        }
                    }
                }

                return output.ToArray();
            }
        }

        private static Dictionary<string, object> GetPass(PassGeneratorRequest request)
        {
            // This stub writes only these pass.json keys, while the real library can also write
            // others, such as relevance dates and locations.
            return new Dictionary<string, object>
            {
                ["formatVersion"] = 1,
                ["passTypeIdentifier"] = request.PassTypeIdentifier,
                ["teamIdentifier"] = request.TeamIdentifier,
                ["serialNumber"] = request.SerialNumber,
                ["description"] = request.Description,
                ["organizationName"] = request.OrganizationName,
                ["backgroundColor"] = request.BackgroundColor,
                ["foregroundColor"] = request.ForegroundColor,
                ["labelColor"] = request.LabelColor,
                ["logoText"] = request.LogoText,
                [JsonNamingPolicy.CamelCase.ConvertName(request.Style.ToString())] =
                    new { primaryFields = request.PrimaryFields, auxiliaryFields = request.AuxiliaryFields },
                ["barcode"] = request.Barcode,
            };
        }

        private static byte[] Sign(byte[] manifest, PassGeneratorRequest request)
        {
            var signer = new CmsSigner(request.PassbookCertificate) { IncludeOption = X509IncludeOption.EndCertOnly };
            signer.Certificates.Add(request.AppleWWDRCACertificate);
            signer.SignedAttributes.Add(new Pkcs9SigningTime());
            var signedCms = new SignedCms(new ContentInfo(manifest), true);
            signedCms.ComputeSignature(signer);
            return signedCms.Encode();
        }
    }
}
