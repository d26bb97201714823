/*
 * Unit tests for the temperature rules in Obnolia2Common, Obnolia2OperationalRules and
 * Obnolia2OffStandardUtils, using only objects built in memory. Food items hold 63–90 °C and
 * fridges hold 0–5 °C, both with a 5–57 °C danger range. The holding-profile code (H, H_2, H_4,
 * H_2X4, H_12, H_24, C, FAC) picks the branch for the default off-standard action. Within a
 * branch, the result also depends on whether the item can be reheated, the previous reading's
 * thermal code and any too-cold history. A last test round-trips local time through milliseconds.
 */
using EldeLio.Utils;
using Xunit;
using ZalveRix.Obnolia2;
using R = ZalveRix.Obnolia2.Obnolia2TemperatureReading;

namespace Tests.ZalveRix
{
    public class Obnolia2RulesTests
    {
        private static Obnolia2HoldingProfileTemperature Range(double minC, double maxC)
        {
            // Fahrenheit is C × 9/5 + 32, so Range(63, 90) gives 145.4 to 194 °F and Range(0, 5)
            // gives 32 to 41 °F.
            return new Obnolia2HoldingProfileTemperature { minTemperatureC = minC, maxTemperatureC = maxC, minTemperatureF = minC * 9 / 5 + 32, maxTemperatureF = maxC * 9 / 5 + 32 };
        }

        private static Obnolia2LookMenuItem Item(string cd, bool reheat = false)
        {
            return new Obnolia2LookMenuItem
            {
                name = "Soup", canBeReheated = reheat,
                holdingProfile = new Obnolia2HoldingProfile { cd = cd, holdingTemperature = Range(63, 90), dangerTemperature = Range(5, 57) },
            };
        }

        private static Obnolia2LookEquipmentListed Fridge(string cd)
        {
            return new Obnolia2LookEquipmentListed { description = "Fridge", lookTemperatureHoldingProfile = new Obnolia2HoldingProfile { cd = cd, holdingTemperature = Range(0, 5), dangerTemperature = Range(5, 57) } };
        }

        [Fact]
        public void HoldingStateIsJudgedInTheDisplayUnit()
        {
            // The bool selects the unit. With true the value is compared to the °C range: 70 is
            // inside 63–90, and 6 is above the fridge's 0–5. With false, 60 is below 145.4 °F.
            Assert.Equal(TemperatureUtils.EThermalState.OK, Obnolia2Common.GetHoldingThermalState(70f, true, Item("H")));
            Assert.Equal(TemperatureUtils.EThermalState.TooCold, Obnolia2Common.GetHoldingThermalState(60f, false, Item("H")));
            Assert.Equal(TemperatureUtils.EThermalState.TooHot, Obnolia2Common.GetHoldingThermalState(6f, true, Fridge("C")));
        }

        [Fact]
        public void AvailableActionsDependOnKindAndDirection()
        {
            // The list depends on direction: 20 °C is above the fridge's range, 40 °C for soup is
            // inside the danger range, and 95 °C is above holding. Each case gives four codes in a
            // fixed order.
            Assert.Equal(new[] { R.StatusCodeActionMP, R.StatusCodeActionSC, R.StatusCodeActionDF, R.StatusCodeActionXTH },
                Obnolia2OperationalRules.GetAvailableOffStandardActions(20f, true, Fridge("C")));
            Assert.Equal(new[] { R.StatusCodeActionIT, R.StatusCodeActionIP, R.StatusCodeActionTA, R.StatusCodeActionR },
                Obnolia2OperationalRules.GetAvailableOffStandardActions(40f, true, Item("H")));
            Assert.Equal(new[] { R.StatusCodeActionDT, R.StatusCodeActionIP, R.StatusCodeActionTA, R.StatusCodeActionR },
                Obnolia2OperationalRules.GetAvailableOffStandardActions(95f, true, Item("H")));
        }

        [Fact]
        public void DefaultActionFollowsEachHoldingProfileBranch()
        {
            // Local helper that fixes Celsius and defaults prev to 0 and anyTooCold to false, so
            // each assert states only what changes.
            int Default(IObnolia2LookItem item, float c, int prev = 0, bool anyTooCold = false) =>
                Obnolia2OperationalRules.GetDefaultOffStandardAction(c, true, item, prev, anyTooCold);

            Assert.Equal(R.StatusCodeOnStandard, Default(Item("H"), 70f));
            // Short holds: too hot warns first (IB for food, MP for equipment), then throws away.
            Assert.Equal(R.StatusCodeActionIB, Default(Item("H_2"), 95f));
            // int.MaxValue is what GetPreviousReadingThermalCode returns when there is no earlier
            // reading.
            Assert.Equal(R.StatusCodeActionTA, Default(Item("H_4"), 95f, int.MaxValue));
            Assert.Equal(R.StatusCodeActionMP, Default(Fridge("H_2X4"), 6f));
            // Under H_2, 40 °C counts as on standard even though it is below the holding range.
            Assert.Equal(R.StatusCodeOnStandard, Default(Item("H_2"), 40f));
            // 12 and 24 hour holds.
            Assert.Equal(R.StatusCodeActionDT, Default(Item("H_24"), 95f));
            // At 40 °C, inside the danger range, an item that can be reheated gets RH and one that
            // cannot gets TA. At 60 °C, between the danger top of 57 and the holding bottom of 63,
            // both get IT.
            Assert.Equal(R.StatusCodeActionRH, Default(Item("H_12", true), 40f));
            Assert.Equal(R.StatusCodeActionIT, Default(Item("H_12", true), 60f));
            Assert.Equal(R.StatusCodeActionTA, Default(Item("H_12"), 40f));
            Assert.Equal(R.StatusCodeActionIT, Default(Item("H_12"), 60f));
            // anyTooCold turns the 60 °C case into TA under H_12 but not under H_24, while a
            // previous code of -1 makes H_24 give TA.
            Assert.Equal(R.StatusCodeActionTA, Default(Item("H_12"), 60f, 0, true));
            Assert.Equal(R.StatusCodeActionIT, Default(Item("H_24"), 60f, 0, true));
            Assert.Equal(R.StatusCodeActionTA, Default(Item("H_24"), 60f, -1));
            // Other and FAC: equipment too cold calls service, danger range throws away.
            Assert.Equal(R.StatusCodeActionSC, Default(Fridge("FAC"), -3f));
            // Plain H and C: 40 °C gives TA, 60 °C gives IT and 95 °C gives DT.
            Assert.Equal(R.StatusCodeActionTA, Default(Item("H"), 40f));
            Assert.Equal(R.StatusCodeActionIT, Default(Item("C"), 60f));
            Assert.Equal(R.StatusCodeActionDT, Default(Item("C"), 95f));
        }

        [Fact]
        public void PreviousReadingsGiveTheirThermalCode()
        {
            var prev = new Obnolia2TemperatureLogEntry { menuItem = 5, tray = 1 };
            // The reading is stored with thermal code -1, which is returned for item 5 tray 1;
            // tray 2 has no reading and gets int.MaxValue. With a null too-cold list, IsAnyTooCold
            // is false even for this -2 °C reading.
            prev.SetTemperature(-2f, true, R.StatusCodeActionIT, -1);
            var utils = new Obnolia2OffStandardUtils(new System.Collections.Generic.List<Obnolia2TemperatureLogEntry> { prev }, null);
            Assert.Equal(-1, utils.GetPreviousReadingThermalCode(5, 1));
            Assert.Equal(int.MaxValue, utils.GetPreviousReadingThermalCode(5, 2));
            Assert.False(utils.IsAnyTooCold(5, 1));
        }

        [Fact]
        public void TimesConvertToMillisWithoutWrapping()
        {
            // Local noon converts to the same Unix milliseconds that DateTimeOffset gives, and
            // converts back to an equal local time.
            var local = new System.DateTime(2024, 3, 5, 12, 0, 0, System.DateTimeKind.Local);
            long millis = Obnolia2Common.LocalTimeToObnolia2Millis(local);
            Assert.Equal(new System.DateTimeOffset(local).ToUnixTimeMilliseconds(), millis);
            Assert.Equal(local, Obnolia2Common.Obnolia2MillisToLocalTime(millis));
        }
    }
}
