// Uses the loyalty card library as a caller does. Arguments: card template file, loyalty class file,
// file of the class's changed fields, issuer id, origin, and where to write the pass.
using System;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using GoogleWallet;
using Newtonsoft.Json;
using Passbook.Generator;
using Talneren.Loyalty.LoyaltyVirtualCards.Dto;
using Talneren.Loyalty.LoyaltyVirtualCards.Service.AppleWallet;
using Talneren.Loyalty.LoyaltyVirtualCards.Service.GenerateCard;
using Talneren.Loyalty.LoyaltyVirtualCards.Service.GooglePay;
using Talneren.Tools.Service.JsonRequest;

var template = JsonConvert.DeserializeObject<AppleWalletCardTemplate>(File.ReadAllText(args[0]));
var loyaltyClass = JsonConvert.DeserializeObject<GooglePayLoyaltyClass>(File.ReadAllText(args[1]));
var classChanges = JsonConvert.DeserializeObject<GooglePayLoyaltyClass>(File.ReadAllText(args[2]));
// Kept unprefixed: the service sends class ids as the issuer id, a dot and this id (gold becomes
// 3388.gold in its tests), and ClassId below also takes the bare id.
var classId = loyaltyClass.Id;

// A 13-digit number starting with 23 whose digits, weighted 1 and 3 in turn, sum to a multiple of
// ten.
var cardNumber = new GenerateCardService().Generate();
Console.WriteLine($"Card number: {cardNumber}");

// A self-signed certificate stands in for Apple's WWDR certificate.
using var wwdrKey = RSA.Create(2048);
using var wwdr = new CertificateRequest("CN=WWDR stand-in", wwdrKey, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)
    .CreateSelfSigned(DateTimeOffset.Now, DateTimeOffset.Now.AddYears(1));
var appleWalletService = new AppleWalletService(new PassGenerator());
// Only the WWDR certificate is passed in; the pass is signed with the certificate embedded as
// WalletCert, as the tests check.
appleWalletService.SetCredentials(wwdr.Export(X509ContentType.Cert));
File.WriteAllBytes(args[5], appleWalletService.GetCard(template, cardNumber));
Console.WriteLine($"Pass written to {args[5]}");

using var tokenEndpoint = new TokenEndpoint();
using var serviceAccountKey = RSA.Create(2048);
var googlePayService = new GooglePayService(new JsonRequest(new HttpClient(new WalletObjectsHandler())));
// The save link's JWT is signed with serviceAccountKey, and args[3] is the issuer id put in front
// of every class and object id.
googlePayService.SetCredentials(args[3], tokenEndpoint.ServiceAccountKey(serviceAccountKey));
Console.WriteLine($"Created class: {await googlePayService.CreateLoyaltyClass(loyaltyClass)}");
// Must follow the create: updating a class that does not exist throws HttpRequestException.
Console.WriteLine($"Updated class: {await googlePayService.UpdateLoyaltyClass(classChanges)}");

var loyaltyObject = new GooglePayLoyaltyObject
{
    Id = cardNumber,
    ClassId = classId,
    AccountId = cardNumber,
    State = "active",
    Barcode = new GooglePayBarcode { Type = "qrCode", Value = cardNumber, AlternateText = cardNumber },
};
Console.WriteLine($"Save link: {googlePayService.GetLoyaltyObjectUrl(loyaltyObject, args[4])}");
