/*
 * Outcome of an import step: a success flag and an optional message, which stays null unless
 * given.
 */
namespace Talneren.Loyalty.BpmCrm.Import
{
    public class ImportResult
    {
        public ImportResult(bool success, string message = null)
        {
            Success = success;
            Message = message;
        }

        public ImportResult()
        {
        }

        public bool Success { get; set; }

        public string Message { get; set; }
    }
}
