/*
 * Adds optional equality filters for phone and email to a contact query.
 */
namespace Talneren.Loyalty.BpmCrm.Import.Extension
{
    using BPMSoft.Core.DB;

    public static class SelectExtension
    {

        /// <summary>
        /// The filter is joined with And, so the select must already have a Where clause. Only null
        /// skips the filter, while an empty string still adds one. The select is changed in place
        /// and returned.
        /// </summary>
        private static Select AddFilter(this Select select, string field, object value)
        {
            if (value != null)
            {
                select.And(field).IsEqual(Column.Parameter(value));
            }

            return select;
        }
        public static Select AddMobilePhoneFilter(this Select select, string mobilePhone)
        {
            AddFilter(select, "MobilePhone", mobilePhone);
            return select;
        }

        public static Select AddEmailFilter(this Select select, string email)
        {
            AddFilter(select, "Email", email);
            return select;
        }
    }
}
