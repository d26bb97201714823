/*
 * Builds the row lists for 24-hour temperature audit grids, one column for each of at most six
 * audit points or units. Each builder first emits a header row labelled "(Temp Range)" that
 * describes each column's acceptable band. It then emits one row per hour, 0 to 23, holding
 * converted readings and a combined status. Audit-point rows also carry a "d" defrost marker and
 * alert ids. GetTempStatus judges each reading against the point's data range when one is
 * assigned, otherwise against its profile; ProfileDescription formats the same bounds as a rounded
 * label. Callers pick the profile-only builder or the data-range-aware one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EldeLio.Models.AdminObjects;
using EldeLio.Models.GridObjects;
using EldeLio.Models.RptObjects;
using EldeLio.Utils;

namespace EldeLio.RptBuilders
{
    /// <summary>
    /// Holds only static methods and no fields, so nothing is shared between calls; each builder
    /// creates fresh lists every time.
    /// </summary>
    public class HourlyAuditBuilder
    {

        /// <summary>
        /// Classifies a reading against a profile and returns "" when either the reading or the
        /// profile is missing. Warning bounds are always checked; normal bounds are checked only
        /// when usenormal is true. Comparisons are strict, so a reading equal to a bound is "OK".
        /// Example: warning 0 to 10 and normal 2 to 8 with a reading of 1 gives "Low" with
        /// usenormal, but "OK" without it, since 1 is not below 0.
        /// </summary>
        public static string GetTempStatus(decimal? temp, SPointProfile prof, bool usenormal)
        {
            if (!temp.HasValue || prof == null)
                return "";
            // Both low tests run before either high test, so if a profile's bounds were inverted,
            // "Low" would win.
            if (temp < prof.TempWarningFrom)
                return "Low";
            if (temp < prof.TempNormalFrom && usenormal)
                return "Low";
            if (temp > prof.TempWarningTo)
                return "High";
            if (temp > prof.TempNormalTo && usenormal)
                return "High";
            return "OK";
        }
        /// <summary>
        /// When a data range is given, it alone decides: prof and usenormal are ignored, and a
        /// missing MinValue or MaxValue leaves that side unbounded. Without a range, this behaves
        /// exactly like the profile-only overload.
        /// </summary>
        public static string GetTempStatus(decimal? temp, DataRange dataRange, SPointProfile prof, bool usenormal)
        {
            if (dataRange != null)
            {
                // A null reading yields "" even when a range exists, just as on the profile path,
                // so an hour with no reading adds an empty status token.
                if (!temp.HasValue)
                    return "";
                if (dataRange.MinValue.HasValue)
                {
                    // Range limits are cast to decimal to compare with the reading, and equality
                    // counts as OK. Example: for a range of 2 to 5, a reading of 5.0 is "OK" and
                    // 5.1 is "High".
                    if (temp < (decimal)dataRange.MinValue.Value)                    
                        return "Low";                    
                }
                if (dataRange.MaxValue.HasValue)
                {
                    if (temp > (decimal)dataRange.MaxValue.Value)
                        return "High";
                }
                return "OK";
            }
            else
            {
                if (!temp.HasValue || prof == null)
                    return "";
                if (temp < prof.TempWarningFrom)
                    return "Low";
                if (temp < prof.TempNormalFrom && usenormal)
                    return "Low";
                if (temp > prof.TempWarningTo)
                    return "High";
                if (temp > prof.TempNormalTo && usenormal)
                    return "High";
                return "OK";
            }
        }
        /// <summary>
        /// prof must not be null, since its bounds are read directly. Each chosen bound is
        /// converted by TemperatureUtils.GetTemperatureInUnits and rounded to whole degrees.
        /// Decimal Math.Round without a mode rounds halves to even, so 2.5 becomes 2 and 3.5
        /// becomes 4. The result has the form "2X to 8X", where X is the label from GetUnitsLabel.
        /// </summary>
        public static string ProfileDescription(bool iscelsius, bool usenormal, SPointProfile prof)
        {
            string res = "";
            decimal dec1;
            decimal dec2;
            if (usenormal)
            {
                dec1 = System.Math.Round(TemperatureUtils.GetTemperatureInUnits(prof.TempNormalFrom, iscelsius, true),0);
                dec2 = System.Math.Round(TemperatureUtils.GetTemperatureInUnits(prof.TempNormalTo, iscelsius, true),0);
            }
            else
            {
                dec1 = System.Math.Round(TemperatureUtils.GetTemperatureInUnits(prof.TempWarningFrom, iscelsius, true),0);
                dec2 = System.Math.Round(TemperatureUtils.GetTemperatureInUnits(prof.TempWarningTo, iscelsius, true),0);
            }
            var units = TemperatureUtils.GetUnitsLabel(iscelsius);
            res = $"{dec1}{units} to {dec2}{units}";
            return res;
        }
        /// <summary>
        /// With a range, the normal and warning slots both take the range limits, so usenormal
        /// changes nothing. Without a range, prof must be non-null.
        /// </summary>
        public static string ProfileDescription(bool iscelsius, bool usenormal, DataRange dataRange, SPointProfile prof)
        {
            string res = "";
            decimal dec1;
            decimal dec2;
            decimal warn1;
            decimal warn2;
            if (dataRange != null)
            {
                // A missing limit is replaced by -999 or 999, then converted and rounded like a
                // real limit, so an open side still shows as a number in the label. Mixing the int
                // literal with the nullable gives a nullable whose Value is always set at this
                // point.
                dec1 = (decimal)(dataRange.MinValue == null ? -999 : dataRange.MinValue).Value;
                dec2 = (decimal)(dataRange.MaxValue == null ? 999 : dataRange.MaxValue).Value;
                warn1 = dec1;
                warn2 = dec2;
            }
            else
            {
                dec1 = prof.TempNormalFrom;
                dec2 = prof.TempNormalTo;
                warn1 = prof.TempWarningFrom;
                warn2 = prof.TempWarningTo;
            }
            // Unit conversion runs after the bounds are chosen, so range limits are converted
            // exactly as profile bounds are.
            if (usenormal)
            {
                dec1 = System.Math.Round(TemperatureUtils.GetTemperatureInUnits(dec1, iscelsius, true),0);
                dec2 = System.Math.Round(TemperatureUtils.GetTemperatureInUnits(dec2, iscelsius, true),0);
            }
            else
            {
                dec1 = System.Math.Round(TemperatureUtils.GetTemperatureInUnits(warn1, iscelsius, true),0);
                dec2 = System.Math.Round(TemperatureUtils.GetTemperatureInUnits(warn2, iscelsius, true),0);
            }
            var units = TemperatureUtils.GetUnitsLabel(iscelsius);
            res = $"{dec1}{units} to {dec2}{units}";
            return res;
        }

        /// <summary>
        /// Returns 25 rows: the header followed by hours 0 to 23. Each of the first six audit
        /// points is judged by its data range when its AdminDataRangePKey is positive, otherwise by
        /// its profile. Audit points beyond the sixth get no column.
        /// </summary>
        public static List<SPAudit24HourGridItem> CreateSPAuditGridObjectListDataRanges(List<SPTempHourlyAuditPoint> auditPoints, bool iscelsius, bool usenormaltemps, List<SPointListItem> filteredSpoints, List<SPointProfile> sproflist)
        {
            List<SPointProfile> ProfileList = new List<SPointProfile>();
            List<DataRange> RangeList = new List<DataRange>();
            var results = new List<SPAudit24HourGridItem>();
            SPAudit24HourGridItem item = new SPAudit24HourGridItem();
            item.Time = "(Temp Range)";
            // Header lookups match SPDetails.SPointPkey. The Count guard inside each predicate
            // makes FirstOrDefault return null for absent columns, which
            // GetSPHourlyProfileDescriptionDataRange turns into an empty label.
            item.SP1 = GetSPHourlyProfileDescriptionDataRange(sproflist, iscelsius, usenormaltemps, filteredSpoints.FirstOrDefault(a => auditPoints.Count > 0 && a.SPDetails.SPointPkey == auditPoints[0].SPointPkey));
            item.SP2 = GetSPHourlyProfileDescriptionDataRange(sproflist, iscelsius, usenormaltemps, filteredSpoints.FirstOrDefault(a => auditPoints.Count > 1 && a.SPDetails.SPointPkey == auditPoints[1].SPointPkey));
            item.SP3 = GetSPHourlyProfileDescriptionDataRange(sproflist, iscelsius, usenormaltemps, filteredSpoints.FirstOrDefault(a => auditPoints.Count > 2 && a.SPDetails.SPointPkey == auditPoints[2].SPointPkey));
            item.SP4 = GetSPHourlyProfileDescriptionDataRange(sproflist, iscelsius, usenormaltemps, filteredSpoints.FirstOrDefault(a => auditPoints.Count > 3 && a.SPDetails.SPointPkey == auditPoints[3].SPointPkey));
            item.SP5 = GetSPHourlyProfileDescriptionDataRange(sproflist, iscelsius, usenormaltemps, filteredSpoints.FirstOrDefault(a => auditPoints.Count > 4 && a.SPDetails.SPointPkey == auditPoints[4].SPointPkey));
            item.SP6 = GetSPHourlyProfileDescriptionDataRange(sproflist, iscelsius, usenormaltemps, filteredSpoints.FirstOrDefault(a => auditPoints.Count > 5 && a.SPDetails.SPointPkey == auditPoints[5].SPointPkey));
            results.Add(item);
            // Each used audit point's AuditHours is indexed by hour here, so it must hold at least
            // 24 entries.
            for (byte i = 0; i < 24; i++)
            {
                SPAudit24HourGridItem hitem = new SPAudit24HourGridItem();
                hitem.Time = StrUtils.ConvertHourToStringFormat(i);

                if (auditPoints.Count > 0)
                {
                    // The cell is the converted reading with "d" appended when that hour was
                    // defrosting. A null reading on a defrost hour therefore shows just "d".
                    hitem.SP1 = TemperatureUtils.GetTemperatureInUnitsNullable(auditPoints[0].AuditHours[i].Temp, iscelsius, true) + $"{(auditPoints[0].AuditHours[i].Defrost == SPointState.EDefrostState.Defrosting ? "d" : "")}";
                    // The alert key is written with the invariant culture so that the comparison
                    // with "0" below is reliable; zero means no alert and blanks the cell.
                    hitem.AlertID1 = auditPoints[0].AuditHours[i].AlertPkey.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    if (hitem.AlertID1 == "0") hitem.AlertID1 = "";
                }
                if (auditPoints.Count > 1)
                {
                    hitem.SP2 = TemperatureUtils.GetTemperatureInUnitsNullable(auditPoints[1].AuditHours[i].Temp, iscelsius, true) + $"{(auditPoints[1].AuditHours[i].Defrost == SPointState.EDefrostState.Defrosting ? "d" : "")}";
                    hitem.AlertID2 = auditPoints[1].AuditHours[i].AlertPkey.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    if (hitem.AlertID2 == "0") hitem.AlertID2 = "";
                }
                if (auditPoints.Count > 2)
                {
                    hitem.SP3 = TemperatureUtils.GetTemperatureInUnitsNullable(auditPoints[2].AuditHours[i].Temp, iscelsius, true) + $"{(auditPoints[2].AuditHours[i].Defrost == SPointState.EDefrostState.Defrosting ? "d" : "")}";
                    hitem.AlertID3 = auditPoints[2].AuditHours[i].AlertPkey.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    if (hitem.AlertID3 == "0") hitem.AlertID3 = "";
                }
                if (auditPoints.Count > 3)
                {
                    hitem.SP4 = TemperatureUtils.GetTemperatureInUnitsNullable(auditPoints[3].AuditHours[i].Temp, iscelsius, true) + $"{(auditPoints[3].AuditHours[i].Defrost == SPointState.EDefrostState.Defrosting ? "d" : "")}";
                    hitem.AlertID4 = auditPoints[3].AuditHours[i].AlertPkey.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    if (hitem.AlertID4 == "0") hitem.AlertID4 = "";
                }
                if (auditPoints.Count > 4)
                {
                    hitem.SP5 = TemperatureUtils.GetTemperatureInUnitsNullable(auditPoints[4].AuditHours[i].Temp, iscelsius, true) + $"{(auditPoints[4].AuditHours[i].Defrost == SPointState.EDefrostState.Defrosting ? "d" : "")}";
                    hitem.AlertID5 = auditPoints[4].AuditHours[i].AlertPkey.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    if (hitem.AlertID5 == "0") hitem.AlertID5 = "";
                }
                if (auditPoints.Count > 5)
                {
                    hitem.SP6 = TemperatureUtils.GetTemperatureInUnitsNullable(auditPoints[5].AuditHours[i].Temp, iscelsius, true) + $"{(auditPoints[5].AuditHours[i].Defrost == SPointState.EDefrostState.Defrosting ? "d" : "")}";
                    hitem.AlertID6 = auditPoints[5].AuditHours[i].AlertPkey.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    if (hitem.AlertID6 == "0") hitem.AlertID6 = "";
                }


                // ProfileList and RangeList are filled lazily during hour 0. Because j runs
                // upward, column j's entry is appended exactly when Count equals j, which keeps
                // each list index equal to its column. In later hours Count is already at least
                // j+1, so the stored entries are reused.
                for (byte j = 0; j < 6; j++)
                {
                    if (auditPoints.Count > j)
                    {
                        if (ProfileList.Count < j+1)
                        {
                            // This lookup matches SP.Pkey, while the header matches
                            // SPDetails.SPointPkey. Find's result is dereferenced, so every audit
                            // point needs a matching entry in filteredSpoints. A profile key with
                            // no match stores null, and GetTempStatus then returns "" unless a
                            // range applies.
                            var spoint = filteredSpoints.Find(a => a.SPDetails.SP.Pkey == auditPoints[j].SPointPkey).SPDetails.SP;
                            var profpkey = spoint.SPointProfilePKey;
                            ProfileList.Add(sproflist.FirstOrDefault(a => a.PKey == profpkey));
                            // As in the header row, a positive AdminDataRangePKey judges the
                            // column by the point's data range instead of its profile.
                            RangeList.Add(spoint.AdminDataRangePKey > 0 ? spoint.DataRange : null);
                        }
                        // Tokens are joined with commas, but an empty status in the first columns
                        // is dropped because IsNullOrEmpty stays true. Statuses "", "Low", "OK"
                        // give "Low,OK", while "Low", "", "OK" give "Low,,OK".
                        if (string.IsNullOrEmpty(hitem.Status))
                            hitem.Status = GetTempStatus(auditPoints[j].AuditHours[i].Temp, RangeList[j], ProfileList[j], usenormaltemps);
                        else
                            hitem.Status = hitem.Status + "," + GetTempStatus(auditPoints[j].AuditHours[i].Temp, RangeList[j], ProfileList[j], usenormaltemps);

                    }
                }
                // The comma-joined statuses go to StrUtils.UniqueTokensSummary. With no audit
                // points, Status is still null when passed.
                hitem.Status = StrUtils.UniqueTokensSummary(hitem.Status, false);
                results.Add(hitem);

            }
            return results;
        }
        /// <summary>
        /// Produces the same 25-row layout as the range-aware builder, but ignores data ranges
        /// entirely; both the header labels and the statuses come from each point's profile.
        /// </summary>
        public static List<SPAudit24HourGridItem> CreateSPAuditGridObjectList(List<SPTempHourlyAuditPoint> auditPoints, bool iscelsius, bool usenormaltemps, List<SPointListItem> filteredSpoints, List<SPointProfile> sproflist)
        {
            List<SPointProfile> ProfileList = new List<SPointProfile>();
            var results = new List<SPAudit24HourGridItem>();
            SPAudit24HourGridItem item = new SPAudit24HourGridItem();
            item.Time = "(Temp Range)";
            item.SP1 = GetSPHourlyProfileDescription(sproflist, iscelsius, usenormaltemps, filteredSpoints.FirstOrDefault(a => auditPoints.Count > 0 && a.SPDetails.SPointPkey == auditPoints[0].SPointPkey));
            item.SP2 = GetSPHourlyProfileDescription(sproflist, iscelsius, usenormaltemps, filteredSpoints.FirstOrDefault(a => auditPoints.Count > 1 && a.SPDetails.SPointPkey == auditPoints[1].SPointPkey));
            item.SP3 = GetSPHourlyProfileDescription(sproflist, iscelsius, usenormaltemps, filteredSpoints.FirstOrDefault(a => auditPoints.Count > 2 && a.SPDetails.SPointPkey == auditPoints[2].SPointPkey));
            item.SP4 = GetSPHourlyProfileDescription(sproflist, iscelsius, usenormaltemps, filteredSpoints.FirstOrDefault(a => auditPoints.Count > 3 && a.SPDetails.SPointPkey == auditPoints[3].SPointPkey));
            item.SP5 = GetSPHourlyProfileDescription(sproflist, iscelsius, usenormaltemps, filteredSpoints.FirstOrDefault(a => auditPoints.Count > 4 && a.SPDetails.SPointPkey == auditPoints[4].SPointPkey));
            item.SP6 = GetSPHourlyProfileDescription(sproflist, iscelsius, usenormaltemps, filteredSpoints.FirstOrDefault(a => auditPoints.Count > 5 && a.SPDetails.SPointPkey == auditPoints[5].SPointPkey));
            results.Add(item);
            for (byte i = 0; i < 24; i++)
            {
                SPAudit24HourGridItem hitem = new SPAudit24HourGridItem();
                // ConvertHourToStringFormat receives the byte hour 0 to 23 that also indexes
                // AuditHours.
                hitem.Time = StrUtils.ConvertHourToStringFormat(i);

                if (auditPoints.Count > 0)
                {
                    hitem.SP1 = TemperatureUtils.GetTemperatureInUnitsNullable(auditPoints[0].AuditHours[i].Temp, iscelsius, true) + $"{(auditPoints[0].AuditHours[i].Defrost == SPointState.EDefrostState.Defrosting ? "d" : "")}";
                    hitem.AlertID1 = auditPoints[0].AuditHours[i].AlertPkey.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    if (hitem.AlertID1 == "0") hitem.AlertID1 = "";
                }
                if (auditPoints.Count > 1)
                {
                    hitem.SP2 = TemperatureUtils.GetTemperatureInUnitsNullable(auditPoints[1].AuditHours[i].Temp, iscelsius, true) + $"{(auditPoints[1].AuditHours[i].Defrost == SPointState.EDefrostState.Defrosting ? "d" : "")}";
                    hitem.AlertID2 = auditPoints[1].AuditHours[i].AlertPkey.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    if (hitem.AlertID2 == "0") hitem.AlertID2 = "";
                }
                if (auditPoints.Count > 2)
                {
                    hitem.SP3 = TemperatureUtils.GetTemperatureInUnitsNullable(auditPoints[2].AuditHours[i].Temp, iscelsius, true) + $"{(auditPoints[2].AuditHours[i].Defrost == SPointState.EDefrostState.Defrosting ? "d" : "")}";
                    hitem.AlertID3 = auditPoints[2].AuditHours[i].AlertPkey.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    if (hitem.AlertID3 == "0") hitem.AlertID3 = "";
                }
                if (auditPoints.Count > 3)
                {
                    hitem.SP4 = TemperatureUtils.GetTemperatureInUnitsNullable(auditPoints[3].AuditHours[i].Temp, iscelsius, true) + $"{(auditPoints[3].AuditHours[i].Defrost == SPointState.EDefrostState.Defrosting ? "d" : "")}";
                    hitem.AlertID4 = auditPoints[3].AuditHours[i].AlertPkey.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    if (hitem.AlertID4 == "0") hitem.AlertID4 = "";
                }
                if (auditPoints.Count > 4)
                {
                    hitem.SP5 = TemperatureUtils.GetTemperatureInUnitsNullable(auditPoints[4].AuditHours[i].Temp, iscelsius, true) + $"{(auditPoints[4].AuditHours[i].Defrost == SPointState.EDefrostState.Defrosting ? "d" : "")}";
                    hitem.AlertID5 = auditPoints[4].AuditHours[i].AlertPkey.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    if (hitem.AlertID5 == "0") hitem.AlertID5 = "";
                }
                if (auditPoints.Count > 5)
                {
                    hitem.SP6 = TemperatureUtils.GetTemperatureInUnitsNullable(auditPoints[5].AuditHours[i].Temp, iscelsius, true) + $"{(auditPoints[5].AuditHours[i].Defrost == SPointState.EDefrostState.Defrosting ? "d" : "")}";
                    hitem.AlertID6 = auditPoints[5].AuditHours[i].AlertPkey.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    if (hitem.AlertID6 == "0") hitem.AlertID6 = "";
                }


                for (byte j = 0; j < 6; j++)
                {
                    if (auditPoints.Count > j)
                    {
                        // This uses the same lazy, index-aligned fill as the range builder and has
                        // the same precondition: each audit point must have a matching SP.Pkey in
                        // filteredSpoints.
                        if (ProfileList.Count < j+1)
                        {
                            var profpkey = filteredSpoints.Find(a => a.SPDetails.SP.Pkey == auditPoints[j].SPointPkey).SPDetails.SP.SPointProfilePKey;
                            ProfileList.Add(sproflist.FirstOrDefault(a => a.PKey == profpkey));
                        }
                        // With a null profile, GetTempStatus returns "", and that token is skipped
                        // or kept by the same comma rule as in the range builder.
                        if (string.IsNullOrEmpty(hitem.Status))
                            hitem.Status = GetTempStatus(auditPoints[j].AuditHours[i].Temp, ProfileList[j], usenormaltemps);
                        else
                            hitem.Status = hitem.Status + "," + GetTempStatus(auditPoints[j].AuditHours[i].Temp, ProfileList[j], usenormaltemps);

                    }
                }
                hitem.Status = StrUtils.UniqueTokensSummary(hitem.Status, false);
                results.Add(hitem);

            }
            return results;
        }
        /// <summary>
        /// Returns "" when the column has no list item or its profile key matches nothing in
        /// sproflist; otherwise it returns the normal or warning band label.
        /// </summary>
        private static string GetSPHourlyProfileDescription(List<SPointProfile> sproflist, bool iscelsius, bool usenormal, SPointListItem sPointListItem)
        {
            var res = "";
            if (sPointListItem != null)
            {
                var profpkey = sPointListItem.SPDetails.SP.SPointProfilePKey;
                var prof = sproflist.FirstOrDefault(a => a.PKey == profpkey);
                if (prof != null)
                {
                    res = ProfileDescription(iscelsius, usenormal, prof);
                }
            }
            return res;
        }
        /// <summary>
        /// A positive AdminDataRangePKey selects the range label and passes a null profile.
        /// SP.DataRange must therefore be populated, because a null range would make
        /// ProfileDescription fall through to the null profile. Otherwise the profile label is
        /// used, and the result is "" when no profile matches.
        /// </summary>
        private static string GetSPHourlyProfileDescriptionDataRange(List<SPointProfile> sproflist, bool iscelsius, bool usenormal, SPointListItem sPointListItem)
        {
            var res = "";
            if (sPointListItem != null)
            {
                var dataRangeKey = sPointListItem.SPDetails.SP.AdminDataRangePKey;
                // A null key fails the null check, and a zero or negative key fails the positive
                // check, so both fall back to the profile.
                if (dataRangeKey != null && dataRangeKey > 0)
                {
                    res = ProfileDescription(iscelsius, usenormal, sPointListItem.SPDetails.SP.DataRange, null);
                }
                else
                {
                    var profpkey = sPointListItem.SPDetails.SP.SPointProfilePKey;
                    var prof = sproflist.FirstOrDefault(a => a.PKey == profpkey);
                    if (prof != null)
                    {
                        res = ProfileDescription(iscelsius, usenormal, null, prof);
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// The header takes each unit point's precomputed ProfileDescription. Cells show converted
        /// average temperatures, and the status joins each unit's ResultDescription. Unit rows
        /// carry no alert ids or defrost marker, and only the first six unit points get columns.
        /// </summary>
        public static List<UnitAudit24HourGridItem> CreateUnitAuditGridObjectList(List<UnitAvgTempHourlyAuditPoint> unitpoints, List<HBContainer> units, bool iscelsius)
        {
            var results = new List<UnitAudit24HourGridItem>();
            UnitAudit24HourGridItem item = new UnitAudit24HourGridItem();
            item.Time = "(Temp Range)";
            // Columns with no unit point keep the header cell's default value.
            if (unitpoints.Count > 0) item.U1 = unitpoints[0].ProfileDescription;
            if (unitpoints.Count > 1) item.U2 = unitpoints[1].ProfileDescription;
            if (unitpoints.Count > 2) item.U3 = unitpoints[2].ProfileDescription;
            if (unitpoints.Count > 3) item.U4 = unitpoints[3].ProfileDescription;
            if (unitpoints.Count > 4) item.U5 = unitpoints[4].ProfileDescription;
            if (unitpoints.Count > 5) item.U6 = unitpoints[5].ProfileDescription;
            results.Add(item);
            for (byte i = 0; i < 24; i++)
            {
                UnitAudit24HourGridItem hitem = new UnitAudit24HourGridItem();
                hitem.Time = StrUtils.ConvertHourToStringFormat(i);
                // ToString on a null nullable yields "", so hours without an average show a blank
                // cell.
                if (unitpoints.Count > 0)
                    hitem.U1 = TemperatureUtils.GetTemperatureInUnitsNullable(unitpoints[0].AuditHours[i].AvgTemp, iscelsius, true).ToString();
                if (unitpoints.Count > 1)
                    hitem.U2 = TemperatureUtils.GetTemperatureInUnitsNullable(unitpoints[1].AuditHours[i].AvgTemp, iscelsius, true).ToString();
                if (unitpoints.Count > 2)
                    hitem.U3 = TemperatureUtils.GetTemperatureInUnitsNullable(unitpoints[2].AuditHours[i].AvgTemp, iscelsius, true).ToString();
                if (unitpoints.Count > 3)
                    hitem.U4 = TemperatureUtils.GetTemperatureInUnitsNullable(unitpoints[3].AuditHours[i].AvgTemp, iscelsius, true).ToString();
                if (unitpoints.Count > 4)
                    hitem.U5 = TemperatureUtils.GetTemperatureInUnitsNullable(unitpoints[4].AuditHours[i].AvgTemp, iscelsius, true).ToString();
                if (unitpoints.Count > 5)
                    hitem.U6 = TemperatureUtils.GetTemperatureInUnitsNullable(unitpoints[5].AuditHours[i].AvgTemp, iscelsius, true).ToString();

                // ResultDescription strings are joined with the same comma rule as the audit-point
                // grids, so empty descriptions in the leading columns are dropped and later ones
                // leave empty tokens.
                for (byte j = 0; j < 6; j++)
                {
                    if (unitpoints.Count > j)
                    {
                        if (string.IsNullOrEmpty(hitem.Status))
                            hitem.Status = unitpoints[j].AuditHours[i].ResultDescription;
                        else
                            hitem.Status = hitem.Status + "," + unitpoints[j].AuditHours[i].ResultDescription;

                    }
                }
                // As in the other builders, the joined list goes through UniqueTokensSummary
                // before the row is added.
                hitem.Status = StrUtils.UniqueTokensSummary(hitem.Status, false);
                results.Add(hitem);
            }
            return results;
        }

    }
}
