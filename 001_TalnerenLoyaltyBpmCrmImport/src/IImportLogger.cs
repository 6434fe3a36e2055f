/*
 * Contract for import log output; DbLogger stores its entries in the database.
 */
namespace Talneren.Loyalty.BpmCrm.Import
{
    public interface IImportLogger
    {
        void Write(string text, string stackTrace = null);
    }
}
