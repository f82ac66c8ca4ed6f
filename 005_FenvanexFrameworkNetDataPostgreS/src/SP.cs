/*
 * Declares property-only types for holding result values: a set of company, user group and user
 * ids, and two identically shaped records carrying a counter value, its initialisation mode, a
 * number format and a fiscal year start date.
 */
using static Fenvanex.Framework.Net.Core.Model.Enums;
using System;

namespace Fenvanex.Framework.Net.Data.PostgreSQL
{
    internal class CompanyMembershipComplexResult
    {
        public int CompanyId { get; set; }
        public int UserGroupId { get; set; }
        public int UserId { get; set; }
    }

    internal class Numbering_GetNumDocumentComplexResult
    {
        /// <summary>
        /// The value-type fields are nullable, so each can hold null where a plain int, enum or
        /// DateTime could not.
        /// </summary>
        public Nullable<int> o_counter_value { get; set; }
        public Nullable<CounterInitialisationMode> o_counter_initialisation_mode { get; set; }
        public string o_number_format { get; set; }
        public Nullable<DateTime> o_fiscal_year_start_date { get; set; }
    }

    /// <summary>
    /// Has the same members as the previous class but is a separate type, so values must be copied
    /// field by field to move between them.
    /// </summary>
    internal class Numbering_SetCounterComplexResult
    {
        public Nullable<int> o_counter_value { get; set; }
        public Nullable<CounterInitialisationMode> o_counter_initialisation_mode { get; set; }
        public string o_number_format { get; set; }
        public Nullable<DateTime> o_fiscal_year_start_date { get; set; }
    }
}
