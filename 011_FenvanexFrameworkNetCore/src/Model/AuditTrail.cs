/*
 * Builds one audit record for a user action, stamping it with the local time, the event type and
 * the before and after objects, and deriving a readable summary from them. The constructor stores
 * the objects first and only then calls SetEventSummary, which reads OldObject and NewObject, so
 * that order must hold. An explicit summary always wins; otherwise the category picks an add text,
 * an edit diff or a deactivation text, and any motif is appended on its own line.
 */
using System;

using Fenvanex.Framework.Net.Core.Extensions;
using Fenvanex.Framework.Net.Core.Helpers;

using KellermanSoftware.CompareNetObjects;


namespace Fenvanex.Framework.Net.Core.Model
{
    public class AuditTrail
    {
        public long? Id { get; set; }

        public int? UserId { get; set; }

        /// <summary>
        /// Has no setter; each read returns AssemblyHelper.CurrentVersion rather than a value
        /// captured when the record was made.
        /// </summary>
        public string? SoftwareVersion { get => AssemblyHelper.CurrentVersion; }

        public DateTime? Event_TS { get; set; }

        public string? Event_Type { get; set; }

        public object? OldObject { get; set; }

        public object? NewObject { get; set; }

        public string? Event_Summary { get; set; }

        public AuditTrail(int? userId, EventCategory category, string eventType, object? oldObject, object? newObject, string? eventSummary = null, string? motif = null)
        {
            this.UserId = userId;
            // Local time from DateTime.Now, not UTC.
            this.Event_TS = DateTime.Now;
            this.Event_Type = eventType;
            this.OldObject = oldObject;
            this.NewObject = newObject;

            this.SetEventSummary(category, eventSummary, motif);
        }

        private void SetEventSummary(EventCategory category, string? eventSummary, string? motif)
        {
            if (eventSummary != null)
            {
                this.Event_Summary = eventSummary;
            }
            else
            {
                // Authenticate has no case, so without an explicit summary it leaves Event_Summary
                // null unless a motif is added below.
                switch (category)
                {
                    case EventCategory.Add:
                        if (this.NewObject != null)
                        {
                            string objectName = this.NewObject.GetType().Name;
                            // Uses the runtime type name after TrimStringEnd with "ToEdit" and
                            // then "ToList"; a null NewObject leaves the summary null.
                            objectName = objectName.TrimStringEnd("ToEdit").TrimStringEnd("ToList");

                            eventSummary = "Ajout [" + objectName + "]";
                        }
                        break;
                    case EventCategory.Edit:
                        if (this.OldObject != null && this.NewObject != null)
                        {
                            // A diff needs both objects; if either is null, or the comparison
                            // finds no differences, the summary stays null.
                            var compareLogic = CompareLogicHelper.GetSimpleCompareLogic(100);
                            ComparisonResult result = compareLogic.Compare(this.OldObject, this.NewObject);

                            if (result.Differences != null && result.Differences.Count > 0)
                            {
                                foreach (Difference diff in result.Differences)
                                {
                                    // eventSummary starts null, so the text begins with a line
                                    // break and each difference gets its own line, for example " -
                                    // Propriété [Name] ('A' -> 'B')".
                                    eventSummary += $"{Environment.NewLine} - Propriété [{diff.PropertyName}] ('{diff.Object1}' -> '{diff.Object2}')";
                                }
                            }
                        }
                        break;
                    case EventCategory.Deactivate:
                        if (this.NewObject != null)
                        {
                            string objectName = this.NewObject.GetType().Name;
                            objectName = objectName.TrimStringEnd("ToEdit").TrimStringEnd("ToList");

                            eventSummary = "Desactivation [" + objectName + "]";
                        }
                        break;
                }

                this.Event_Summary = eventSummary;
            }

            // An empty motif is ignored. With no summary the result is just "Motif : x"; with one,
            // the motif follows on a new line.
            if (!string.IsNullOrEmpty(motif))
            {
                if (this.Event_Summary == null)
                {
                    this.Event_Summary = string.Empty;
                }
                else
                {
                    this.Event_Summary += Environment.NewLine;
                }

                this.Event_Summary += "Motif : " + motif;
            }
        }

        /// <summary>
        /// Only Add, Edit and Deactivate produce a default summary in SetEventSummary.
        /// </summary>
        public enum EventCategory
        {
            Add, Edit, Deactivate, Authenticate
        }
    }
}
