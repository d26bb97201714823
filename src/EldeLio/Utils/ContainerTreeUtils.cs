/*
 * Walks a tree of HBContainerTree nodes to find an SPDetails by key, to collect image keys, and to
 * tally dashboard totals while flattening points and gateways into lists. Each node holds a
 * container, its SPDetails list, its GPDetails list and its child trees. Every walk handles a
 * node's own points before descending depth-first into HBSubContainerTreesList in list order, so
 * the first match and the order of the flat lists both follow that order. The caller supplies the
 * totals object and the output lists, and the walks only increment or append to them, so they
 * should start empty for a fresh count. Separate helpers join address parts into display strings.
 */
using EldeLio.Models.AdminObjects;
using EldeLio.Models.RptObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace EldeLio.Utils
{
    public static class ContainerTreeUtils
    {
        /// <summary>
        /// Joins City, State and AddressLine1 in that order with ", ", skipping null or empty
        /// parts; Zip is not included. For example, City "Springfield", empty State and
        /// AddressLine1 "5 Elm St" give "Springfield, 5 Elm St".
        /// </summary>
        public static string GetAddress(HBContainer container)
        {
            StringBuilder sb = new StringBuilder();
            var ap = container.AdministrativeProperties.Address;
            if (!string.IsNullOrEmpty(ap.City))
            {
                sb.Append(ap.City);
            }

            if (!string.IsNullOrEmpty(ap.State))
            {
                // A separator goes in only after some earlier part was written, so a missing City
                // leaves no leading comma.
                if (sb.Length > 0)
                {
                    sb.Append(", ");
                }
                sb.Append(ap.State);
            }

            if (!string.IsNullOrEmpty(ap.AddressLine1))
            {
                if (sb.Length > 0)
                {
                    sb.Append(", ");
                }
                sb.Append(ap.AddressLine1);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Joins location and address with " - ", dropping the separator when either one is null or
        /// empty; if both are empty the result is an empty string.
        /// </summary>
        public static string FormatLocationAndAddress(string location, string address)
        {
            StringBuilder sb = new StringBuilder();
            if (!string.IsNullOrEmpty(location))
            {
                sb.Append(location);
            }

            if (!string.IsNullOrEmpty(address))
            {
                if (sb.Length > 0)
                {
                    sb.Append(" - ");
                }
                sb.Append(address);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Builds AddressLine1, City, State and Zip, appending each separator after its part rather
        /// than before it, so the trailing separator is trimmed at the end. For example, "1 Main",
        /// empty City, "TX" and empty Zip build "1 Main, TX, ", which trims to "1 Main, TX". Any
        /// commas or spaces at the very end of the last part itself are trimmed as well.
        /// </summary>
        public static string GetAddressA(HBContainer container)
        {
            StringBuilder sb = new StringBuilder();
            var ap = container.AdministrativeProperties.Address;
            if (!string.IsNullOrEmpty(ap.AddressLine1))
            {
                sb.Append(ap.AddressLine1);
                if (sb.Length > 0)
                {
                    sb.Append(", ");
                }
            }

            if (!string.IsNullOrEmpty(ap.City))
            {
                sb.Append(ap.City);
            }

            if (!string.IsNullOrEmpty(ap.City))
            {
                sb.Append(", ");
            }

            if (!string.IsNullOrEmpty(ap.State))
            {
                sb.Append(ap.State);
                if (sb.Length > 0)
                {
                    sb.Append(", ");
                }
            }

            if (!string.IsNullOrEmpty(ap.Zip))
            {
                sb.Append(ap.Zip);
            }

            // A part left empty at the end leaves no separator after the last one.
            return sb.ToString().TrimEnd(',', ' ');
        }

        /// <summary>
        /// Depth-first search for the SPDetails whose SPointPkey equals sPointPKey. The node's own
        /// list is checked first, then each child subtree in order, and the search stops at the
        /// first match. On a hit, item pairs that SPDetails with the container of the node that
        /// holds it. The tree passed in, and every child tree in the lists, must be non-null,
        /// because their lists are read without a check.
        /// </summary>
        public static void FindSPointPKey(HBContainerTree accountTree, long sPointPKey, out SPointListItem item)
        {

            // Reset first so the caller gets null when neither this node nor any child matches.
            item = null;
            if (accountTree.SPointDetailsList != null && accountTree.SPointDetailsList.Count > 0)
            {
                foreach (SPDetails sp in accountTree.SPointDetailsList)
                {
                    if (sp.SPointPkey == sPointPKey)
                    {
                        item = new SPointListItem()
                        {
                            SPDetails = sp,
                            Container = accountTree.HBContainer
                        };
                        return;
                    }
                }
            }

            if (accountTree.HBSubContainerTreesList != null)
            {
                foreach (HBContainerTree tree in accountTree.HBSubContainerTreesList)
                {
                    // Each recursive call resets the same variable, so a miss in one child leaves
                    // it null and the loop moves on to the next child.
                    FindSPointPKey(tree, sPointPKey, out item);
                    if (item != null)
                    {
                        return;
                    }
                }
            }
        }    

        /// <summary>
        /// Returns the Description of the matched point's SP. The result is an empty string when
        /// the tree is null, the key is null, or no node in the tree holds that key.
        /// </summary>
        public static string GetSPointDescription(HBContainerTree accountTree, long? sPointPKey)
        {
            if (accountTree == null || !sPointPKey.HasValue)
            {
                return string.Empty;
            }

            SPointListItem item;
            // The key is known to have a value here, so the 0 fallback never applies.
            FindSPointPKey(accountTree, sPointPKey ?? 0, out item);
            if (item == null)
            {
                return string.Empty;
            }

            return item.SPDetails.SP.Description;
        }

        /// <summary>
        /// Fills totals and appends every SPDetails and GPDetails in the tree to the two lists,
        /// then sorts only the point list. The sort runs once after the full walk so that items
        /// from all nodes are ordered together; gpListItems keeps traversal order. When
        /// spointNotReportingEnabled is true, spointNotReporting is the age in minutes beyond which
        /// an automatic point with a device counts as not reporting instead of by its state.
        /// </summary>
        public static void CalcTotalsBuildFlatLists(HBContainerTree accountTree, ContainerTreeTotals totals, List<SPointListItem> spListItems, List<GatewaysListItem> gpListItems, bool spointNotReportingEnabled = false, double spointNotReporting = 0)
        {
            RecursiveCalcTotalsBuildFlatLists(accountTree, totals, spListItems, gpListItems, spointNotReportingEnabled, spointNotReporting);
            SortSPointItems(spListItems);
        }

        /// <summary>
        /// One pass per node handles points first, then gateways, then each child, all sharing the
        /// same totals and lists. A null tree adds nothing.
        /// </summary>
        private static void RecursiveCalcTotalsBuildFlatLists(HBContainerTree accountTree, ContainerTreeTotals totals, List<SPointListItem> spListItems, List<GatewaysListItem> gpListItems, bool spointNotReportingEnabled = false, double spointNotReporting = 0)
        {
            if (accountTree != null)
            {
                if (accountTree.SPointDetailsList != null && accountTree.SPointDetailsList.Count > 0)
                {
                    // UnitsCnt counts nodes that hold at least one point, not the points
                    // themselves, so a node with only gateways is not counted.
                    totals.UnitsCnt++;

                    foreach (SPDetails sp in accountTree.SPointDetailsList)
                    {
                        // Only points with the Automatic usage type feed SPointsCnt, the profile
                        // tally and the state buckets. Every point, whatever its type, is still
                        // added to spListItems below.
                        if (sp.SP.IsUsageTypeSet(EldeLio.Models.AdminObjects.EUsageType.Automatic))
                        {
                            totals.SPointsCnt++;
                            AddToProfileDictionary(sp.SP.SPointProfilePKey, ref totals.SPProfilesDictionary);
                            if (spointNotReportingEnabled == false)
                            {
                                // SpStates index 0 counts Critical, index 1 counts Warning, and
                                // index 2 counts any other state.
                                if (sp.GetCurrentTempState() == SPointState.ETempState.Critical)
                                    totals.SpStates[0]++;
                                else if (sp.GetCurrentTempState() == SPointState.ETempState.Warning)
                                    totals.SpStates[1]++;
                                else
                                    totals.SpStates[2]++;
                            }
                            else
                            {
                                // With not-reporting enabled, a point with no DeviceID is left out
                                // of every state bucket and out of SPointsNotReporting, though it
                                // is still counted in SPointsCnt.
                                if (sp.SP.DeviceID != null)
                                {
                                    GetDashboardStatsWNotReporting(totals, sp.SPState.LastTempDate, sp.GetCurrentTempState(), spointNotReporting);
                                }
                            }
                        }
                        // Sample is tested on its own, so a point for which both the Automatic and
                        // Sample tests pass counts in both SPointsCnt and MSPointsCnt.
                        if(sp.SP.IsUsageTypeSet(EldeLio.Models.AdminObjects.EUsageType.Sample))
                            totals.MSPointsCnt++;

                        SPointListItem spItem = new SPointListItem()
                        {
                            SPDetails = sp,
                            Container = accountTree.HBContainer
                        };
                        spListItems.Add(spItem);
                    }
                }

                if (accountTree.GPointDetailsList != null && accountTree.GPointDetailsList.Count > 0)
                {
                    foreach (GPDetails gp in accountTree.GPointDetailsList)
                    {
                        // Every gateway counts in GPointsCnt and in exactly one of GpNotReporting
                        // or GpReporting, so from zeroed totals those two add up to GPointsCnt.
                        totals.GPointsCnt++;
                        if (gp.GWState.ReportingStateForProcessing == GatewayState.EStateForProcessing.NotReporting)
                            totals.GpNotReporting++;
                        else
                            totals.GpReporting++;

                        GatewaysListItem item = new GatewaysListItem()
                        {
                            GPDetails = gp,
                            Container = accountTree.HBContainer
                        };
                        gpListItems.Add(item);
                    }
                }

                if (accountTree.HBSubContainerTreesList != null)
                {
                    foreach (HBContainerTree tree in accountTree.HBSubContainerTreesList)
                    {
                        RecursiveCalcTotalsBuildFlatLists(tree, totals, spListItems, gpListItems, spointNotReportingEnabled, spointNotReporting);
                    }
                }
            }
        }

        private static void GetDashboardStats()
        {

        }

        /// <summary>
        /// Puts one automatic point into a state bucket only if its last reading is at most
        /// notReportingDuration minutes old; otherwise it adds to SPointsNotReporting whatever its
        /// state. The age is taken against DateTime.UtcNow, so LastTempDate is treated as UTC, and
        /// with no date the age stays Double.MaxValue, which always counts as not reporting. For
        /// example, with a duration of 60, a Warning point read 45 minutes ago goes to SpStates[1],
        /// while the same point read 90 minutes ago goes to SPointsNotReporting.
        /// </summary>
        private static void GetDashboardStatsWNotReporting(ContainerTreeTotals totals,DateTime? lastTempDate, SPointState.ETempState currentTempState, double notReportingDuration)
        {
            double minutesSinceLastLog = Double.MaxValue;
            if (lastTempDate.HasValue)
            {
                minutesSinceLastLog = DateTime.UtcNow.Subtract(lastTempDate.Value).TotalMinutes;
            }
            if (currentTempState == SPointState.ETempState.Critical && minutesSinceLastLog <= notReportingDuration)
            {
                totals.SpStates[0]++;
                return;
            }
            else if (currentTempState == SPointState.ETempState.Warning && minutesSinceLastLog <= notReportingDuration)
            {
                totals.SpStates[1]++;
                return;
            }
            else if (minutesSinceLastLog <= notReportingDuration)
            {
                totals.SpStates[2]++;
                return;
            }
            else
            {
                totals.SPointsNotReporting++;
                
                return;
            }
            

        }

        /// <summary>
        /// Sorts in place by the container's DescriptionID, then by the point's DescriptionID. Each
        /// is converted by StrUtils.CvtStrToLong with 0 as its second argument and compared as a
        /// long, not as a string. List.Sort is not stable, so items with equal keys may end up in
        /// any order. A null list or one with fewer than two items is left as it is.
        /// </summary>
        public static void SortSPointItems(List<SPointListItem> allSPoints)
        {
            if (allSPoints != null && allSPoints.Count > 1)
            {
                allSPoints.Sort((SPointListItem item1, SPointListItem item2) =>
                {
                    long val1 = StrUtils.CvtStrToLong(item1.Container.DescriptionID,0);
                    long val2 = StrUtils.CvtStrToLong(item2.Container.DescriptionID, 0);
                    if(val1 != val2)
                        return val1.CompareTo(val2);
                    long spVal1 = StrUtils.CvtStrToLong(item1.SPDetails.SP.DescriptionID, 0);
                    long spVal2 = StrUtils.CvtStrToLong(item2.SPDetails.SP.DescriptionID, 0);
                    return (spVal1.CompareTo(spVal2));
                });
            }
        }

        /// <summary>
        /// Starts a profile key at 1 the first time it is seen and increments it after that, so the
        /// dictionary maps each profile key to how many automatic points use it.
        /// </summary>
        private static void AddToProfileDictionary(long profPKey, ref Dictionary<long, int> spprofdic)
        {
            if (spprofdic.ContainsKey(profPKey))
            {
                spprofdic[profPKey]++;
            }
            else
            {
                spprofdic.Add(profPKey, 1);
            }

        }

        /// <summary>
        /// Appends each positive ImagePkey from the tree's points once, in depth-first order. Zero
        /// or negative keys are ignored, and keys already in the list, including ones the caller
        /// put there, are not added again.
        /// </summary>
        public static void BuildListOfSPointImages(HBContainerTree accountTree, List<int> spImagePKeys)
        {
            if (accountTree != null)
            {
                if (accountTree.SPointDetailsList != null && accountTree.SPointDetailsList.Count > 0)
                {
                    foreach (SPDetails sp in accountTree.SPointDetailsList)
                    {
                        if (sp.SP.ImagePkey > 0 && spImagePKeys.Contains(sp.SP.ImagePkey) == false)
                        {
                            spImagePKeys.Add(sp.SP.ImagePkey);
                        }
                    }
                }

                if (accountTree.HBSubContainerTreesList != null)
                {
                    foreach (HBContainerTree tree in accountTree.HBSubContainerTreesList)
                    {
                        BuildListOfSPointImages(tree, spImagePKeys);
                    }
                }
            }
        }
    }
}
