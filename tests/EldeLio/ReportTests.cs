/*
 * Checks the report helpers against one small site tree built in memory: a site with an address
 * and two units holding four points and one gateway. One walk of the tree counts units, points,
 * states and profiles and flattens points and gateways into sorted lists, and the same tree serves
 * the lookups of points, images and addresses. Temperature status and range text are judged
 * against a freezer profile, then hourly audit grids are built for set points, for points with
 * data ranges and for unit averages. Each test builds its own tree, so no state passes between
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EldeLio.Models.AdminObjects;
using EldeLio.Models.RptObjects;
using EldeLio.RptBuilders;
using EldeLio.Utils;
using Xunit;

namespace Tests.EldeLio
{
    public class ReportTests
    {
        /// <summary>
        /// The warning band -25..-15 encloses the normal band -22..-18, so a reading such as -16
        /// lies in one and not the other, which the status checks use to tell which band a call
        /// judges by.
        /// </summary>
        private static readonly SPointProfile Freezer = new SPointProfile { PKey = 1, TempWarningFrom = -25, TempWarningTo = -15, TempNormalFrom = -22, TempNormalTo = -18 };

        /// <summary>
        /// Uses the key for both the detail and the point, describes the point as "Point " plus its
        /// ID, and gives it a last reading five minutes old.
        /// </summary>
        private static SPDetails Point(long key, string id, long profile, EUsageType usage, SPointState.ETempState state, string device = "D", int image = 0)
        {
            return new SPDetails
            {
                SPointPkey = key,
                SP = new SPoint { Pkey = key, DescriptionID = id, Description = "Point " + id, SPointProfilePKey = profile, UsageType = usage, DeviceID = device, ImagePkey = image },
                SPState = new SPointState { TempState = state, LastTempDate = DateTime.UtcNow.AddMinutes(-5) },
            };
        }

        /// <summary>
        /// Only the site carries an address; unit "20" holds points 1 and 2 on profile 1 and a
        /// gateway that is not reporting, unit "3" holds points 3 and 4 on profile 2, and point 4
        /// is the only Sample-only point with no image.
        /// </summary>
        private static HBContainerTree Tree()
        {
            var address = new HBContainer.ContainerAddress { AddressLine1 = "1 River St", City = "Springfield", State = "IL", Zip = "62701" };
            return new HBContainerTree
            {
                HBContainer = new HBContainer { DescriptionID = "Site", AdministrativeProperties = new HBContainer.ContainerAdministrativeProperties { Address = address } },
                HBSubContainerTreesList = new List<HBContainerTree>
                {
                    new HBContainerTree
                    {
                        // Unit IDs "20" and "3", like point IDs "10" and "9", sort differently as
                        // text and as numbers, so the expected order below shows which ordering
                        // the flattening applies.
                        HBContainer = new HBContainer { DescriptionID = "20" },
                        SPointDetailsList = new List<SPDetails> { Point(1, "10", 1, EUsageType.Automatic, SPointState.ETempState.Critical, image: 4), Point(2, "9", 1, EUsageType.Automatic | EUsageType.Sample, SPointState.ETempState.OK, image: 4) },
                        GPointDetailsList = new List<GPDetails> { new GPDetails { GWState = new GatewayState { ReportingStateForProcessing = GatewayState.EStateForProcessing.NotReporting } } },
                    },
                    new HBContainerTree
                    {
                        HBContainer = new HBContainer { DescriptionID = "3" },
                        SPointDetailsList = new List<SPDetails> { Point(3, "1", 2, EUsageType.Automatic, SPointState.ETempState.Warning, null, 6), Point(4, "2", 2, EUsageType.Sample, SPointState.ETempState.OK) },
                    },
                },
            };
        }

        [Fact]
        public void AccountTreeFlattensCountsAndSortsByContainerThenPoint()
        {
            var totals = new ContainerTreeTotals();
            var points = new List<SPointListItem>();
            var gateways = new List<GatewaysListItem>();
            // The totals object and both lists are filled in place by one walk of the tree.
            ContainerTreeUtils.CalcTotalsBuildFlatLists(Tree(), totals, points, gateways);
            Assert.Equal(2, totals.UnitsCnt);
            // Four points exist but three are counted: profile 1 holds points 1 and 2, and one
            // each of Critical, OK and Warning leaves the Sample-only point 4 out, while
            // MSPointsCnt counts the two points flagged Sample.
            Assert.Equal(3, totals.SPointsCnt);
            Assert.Equal(2, totals.MSPointsCnt);
            Assert.Equal(new[] { 1, 1, 1 }, totals.SpStates);
            Assert.Equal(2, totals.SPProfilesDictionary[1]);
            Assert.Equal(1, totals.GpNotReporting);
            Assert.Single(gateways);
            // All four points are listed, ordered by unit and then by point ID as numbers: unit
            // "3" before "20", then IDs 1, 2, 9, 10, giving keys 3, 4, 2, 1.
            Assert.Equal(new long[] { 3, 4, 2, 1 }, points.Select(p => p.SPDetails.SPointPkey));

            var notReporting = new ContainerTreeTotals();
            // With the extra arguments true and 1 the same tree reports two points as not
            // reporting.
            ContainerTreeUtils.CalcTotalsBuildFlatLists(Tree(), notReporting, new List<SPointListItem>(), new List<GatewaysListItem>(), true, 1);
            Assert.Equal(2, notReporting.SPointsNotReporting);
        }

        [Fact]
        public void PointsImagesAndAddressesAreLookedUp()
        {
            var tree = Tree();
            ContainerTreeUtils.FindSPointPKey(tree, 3, out SPointListItem item);
            // The point comes back together with the unit that holds it.
            Assert.Equal("3", item.Container.DescriptionID);
            Assert.Equal("Point 9", ContainerTreeUtils.GetSPointDescription(tree, 2));
            // An unknown key gives an empty description.
            Assert.Equal("", ContainerTreeUtils.GetSPointDescription(tree, 99));
            var images = new List<int>();
            ContainerTreeUtils.BuildListOfSPointImages(tree, images);
            // Images 4, 4, 6 and 0 in tree order reduce to 4 and 6: repeats and the zero image are
            // not listed.
            Assert.Equal(new[] { 4, 6 }, images);
            // GetAddress puts city and state ahead of the street and leaves out the zip;
            // GetAddressA keeps street, city, state, zip.
            Assert.Equal("Springfield, IL, 1 River St", ContainerTreeUtils.GetAddress(tree.HBContainer));
            Assert.Equal("1 River St, Springfield, IL, 62701", ContainerTreeUtils.GetAddressA(tree.HBContainer));
            Assert.Equal("Site - Springfield", ContainerTreeUtils.FormatLocationAndAddress("Site", "Springfield"));
        }

        [Fact]
        public void TemperatureStatusAndRangeTextInBothUnits()
        {
            // -16 is inside the warning band but above the normal top of -18, so OK here and High
            // with the flag set tie the flag to the normal band; -26 is below even the warning
            // floor.
            Assert.Equal("OK", HourlyAuditBuilder.GetTempStatus(-16m, Freezer, false));
            Assert.Equal("High", HourlyAuditBuilder.GetTempStatus(-16m, Freezer, true));
            Assert.Equal("Low", HourlyAuditBuilder.GetTempStatus(-26m, Freezer, false));
            // With no reading the status is empty.
            Assert.Equal("", HourlyAuditBuilder.GetTempStatus(null, Freezer, false));
            var range = new DataRange { MinValue = -20 };
            // The range overload judges by the range: a range with only a minimum leaves the top
            // open, so 50 is OK, and -21 under the -20 minimum is Low even with no profile.
            Assert.Equal("OK", HourlyAuditBuilder.GetTempStatus(50m, range, Freezer, true));
            Assert.Equal("Low", HourlyAuditBuilder.GetTempStatus(-21m, range, null, true));
            // The first flag picks Celsius and the second the normal band; the warning band
            // -25..-15 becomes -13°F to 5°F.
            Assert.Equal("-22°C to -18°C", HourlyAuditBuilder.ProfileDescription(true, true, Freezer));
            Assert.Equal("-13°F to 5°F", HourlyAuditBuilder.ProfileDescription(false, false, Freezer));
            // The range minimum -20 converts to -4°F.
            Assert.Equal("-4°F to 1830°F", HourlyAuditBuilder.ProfileDescription(false, true, range, null));
        }

        [Fact]
        public void SetPointAuditGridHasARangeRowAnd24HourRows()
        {
            // Every hour reads -20 except hour 3, which reads -10 with alert 77, and hour 5, which
            // is defrosting.
            var hours = Enumerable.Range(0, 24).Select(h => new SPTempHourlyAuditPoint.HourTemp { Temp = h == 3 ? -10m : -20m, AlertPkey = h == 3 ? 77 : 0, Defrost = h == 5 ? SPointState.EDefrostState.Defrosting : SPointState.EDefrostState.NotDefrosting }).ToList();
            var audit = new List<SPTempHourlyAuditPoint> { new SPTempHourlyAuditPoint { SPointPkey = 1, AuditHours = hours } };
            var items = new List<SPointListItem> { new SPointListItem { SPDetails = Point(1, "1", 1, EUsageType.Automatic, SPointState.ETempState.OK), Container = new HBContainer() } };
            var grid = HourlyAuditBuilder.CreateSPAuditGridObjectList(audit, false, false, items, new List<SPointProfile> { Freezer });
            // Row 0 holds the range text and rows 1 to 24 the hours, so hour h sits in row h + 1.
            Assert.Equal(25, grid.Count);
            Assert.Equal("-13°F to 5°F", grid[0].SP1);
            Assert.Equal("03:00", grid[4].Time);
            // -10°C is 14°F, above the 5°F warning top shown in row 0, hence High.
            Assert.Equal("14", grid[4].SP1);
            Assert.Equal("77", grid[4].AlertID1);
            Assert.Equal("High", grid[4].Status);
            // The defrosting hour shows -20°C as -4 followed by d.
            Assert.Equal("-4d", grid[6].SP1);
            Assert.Equal("OK", grid[1].Status);
            // With a single point the second column stays empty or null.
            Assert.Equal("", grid[1].SP2 ?? "");

            // A point with a data range: the profile grid shows and judges the profile, the
            // data-range grid the range.
            items[0].SPDetails.SP.AdminDataRangePKey = 5;
            items[0].SPDetails.SP.DataRange = new DataRange { MinValue = -19, MaxValue = 0 };
            // The profile grid keeps showing the profile band though the point now has a data
            // range.
            Assert.Equal("-13°F to 5°F", HourlyAuditBuilder.CreateSPAuditGridObjectList(audit, false, false, items, new List<SPointProfile> { Freezer })[0].SP1);
            var ranged = HourlyAuditBuilder.CreateSPAuditGridObjectListDataRanges(audit, false, false, items, new List<SPointProfile> { Freezer });
            // -19°C and 0°C print as -2°F and 32°F; against this range hour 0 at -20 is Low, while
            // hour 3 at -10, High in the profile grid, is OK.
            Assert.Equal("-2°F to 32°F", ranged[0].SP1);
            Assert.Equal("Low", ranged[1].Status);
            Assert.Equal("OK", ranged[4].Status);
        }

        [Fact]
        public void UnitAverageGridUsesTheUnitsTexts()
        {
            var hours = Enumerable.Range(0, 24).Select(h => new UnitAvgTempHourlyAuditPoint.HourAverage { AvgTemp = h == 0 ? (decimal?)null : 4m, ResultDescription = "OK" }).ToList();
            var units = new List<UnitAvgTempHourlyAuditPoint>
            {
                new UnitAvgTempHourlyAuditPoint { ProfileDescription = "1°C to 5°C", AuditHours = hours },
                new UnitAvgTempHourlyAuditPoint { ProfileDescription = "1°C to 5°C", AuditHours = hours },
            };
            // Each unit's profile text heads its column unchanged, an hour with no average shows
            // empty, and the status comes from the hour's result text.
            var grid = HourlyAuditBuilder.CreateUnitAuditGridObjectList(units, new List<HBContainer>(), true);
            Assert.Equal("1°C to 5°C", grid[0].U2);
            Assert.Equal("", grid[1].U1);
            Assert.Equal("4", grid[2].U1);
            Assert.Equal("OK", grid[2].Status);
        }
    }
}
