/*
 * Fixed record ids and names shared by the import code.
 */
namespace Talneren.Loyalty.BpmCrm.Import
{
    using System;
    public static class Constants
    {
        public static class BonusMovementOperation
        {
            /// <summary>
            /// InsertBonus compares the row's resolved operation id with these two to decide which
            /// date columns to save.
            /// </summary>
            public static Guid Expense = new Guid("62463564-5F9D-4B6C-800A-3D9DED9EC60D");
            public static Guid Accrual = new Guid("3FD051EE-101B-4B01-834C-517999BAB26D");
        }
        public static class DefaultBrand
        {
            public const string Code = "default";
            /// <summary>
            /// Returned by GetBrandId when a row has no brand code.
            /// </summary>
            public static readonly Guid Id = new Guid("fa2e8409-c20e-464b-a034-16024a39a3d7");
        }
        public static class RemindingType
        {

            /// <summary>
            /// Passed as the reminding's entity schema id for bonus imports.
            /// </summary>
            public static Guid Bonus = Guid.Parse("BFCA22B2-2142-4D95-87DF-72C994071956");
        }
        public static class NotificationType
        {
            public static Guid Notification = Guid.Parse("685E7149-C015-4A4D-B4A6-2E5625A6314C");
        }
        public static class Logger
        {
            public const string LoyaltyLoggerName = "Loyalty";
        }
    }
}
