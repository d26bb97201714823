/*
 * Pins the behaviour of the shared utility helpers with fixed inputs and expected outputs, most of
 * them static calls that share no state. Across the temperature helpers -999 stands for no value,
 * and most checks treat a missing bound as open. Two facts touch process-wide state: the
 * translation table is reset before and after, and the current culture is switched and restored in
 * a finally block. The watchdog fact runs on real time, sleeping and spinning with timeouts.
 */
using System;
using System.Text;
using System.Threading;
using EldeLio.Events;
using EldeLio.Gateways;
using EldeLio.Models.RptObjects;
using EldeLio.Utils;
using Xunit;

namespace Tests.EldeLio
{
    public class UtilsTests
    {
        [Fact]
        public void ResponseArgsCountOnly200AsSuccessAndExplainFailures()
        {
            // Only 200 counts as success; 201 does not.
            Assert.True(new ResponseDataEventArgs<string>(200, "x").IsHttpSuccess());
            Assert.False(new ResponseDataEventArgs<string>(201, "x").IsHttpSuccess());
            // A negative status code reads as a connection failure, and an HTTP code is quoted in
            // its message.
            Assert.StartsWith("Unable to connect", new ResponseDataEventArgs<string>(-1, null).GetStatusCodeMessage());
            Assert.Contains("404", new ResponseDataEventArgs<string>(404, null).GetStatusCodeMessage());
        }

        [Fact]
        public void StringHelpersParseWithFallbackAndCut()
        {
            // Surrounding spaces are trimmed before parsing, and text that is not a number gives
            // the fallback.
            Assert.Equal(12, StrUtils.CvtStrToInt(" 12 ", 0));
            Assert.Equal(-1, StrUtils.CvtStrToInt("abc", -1));
            Assert.Equal(7L, StrUtils.CvtStrToLong("7"));
            // A comma followed by other characters fails and yields the fallback, while "-4.5"
            // parses.
            Assert.Equal(-999f, StrUtils.CvtStrToFloat("3,x", -999f));
            Assert.Equal(-4.5f, StrUtils.CvtStrToFloat("-4.5", 0));
            Assert.Equal("ab", StrUtils.Left("abc", 2));
            // Left passes null through.
            Assert.Null(StrUtils.Left(null, 2));
            // From returns the rest of the text from index 4, commas included; a start past the
            // end gives an empty string.
            Assert.Equal("value, with comma", StrUtils.From("KEY,value, with comma", 4));
            Assert.Equal("", StrUtils.From("abc", 5));
            // Empty tokens are dropped and repeats collapse, keeping first-seen order.
            Assert.Equal("OK,Low", StrUtils.UniqueTokensSummary("OK,Low,,OK,Low", false));
            // Hours print as two digits with zero minutes.
            Assert.Equal("07:00", StrUtils.ConvertHourToStringFormat(7));
        }

        [Fact]
        public void RoundingIsHalfUpForNegativeReadingsToo()
        {
            Assert.Equal(1.23, NumUtils.RoundDouble(1.234, 2), 10);
            // Negative values round like positives: -1.234 to -1.23 and -18.46 to -18.5.
            Assert.Equal(-1.23, NumUtils.RoundDouble(-1.234, 2), 10);
            Assert.Equal(-18.5f, NumUtils.RoundFloat(-18.46f, 1), 3);
            // The 25 fits the value's place between the bounds: (75 - 50) / (150 - 50) = 0.25.
            Assert.Equal(25, NumUtils.CalcPercentage(75, 50, 150));
        }

        [Fact]
        public void TemperaturesConvertAndLabelInBothUnits()
        {
            // -0.4°F converts to -18°C.
            Assert.Equal(-18f, TemperatureUtils.ToCelsius(-0.4f), 3);
            Assert.Equal(212f, TemperatureUtils.ToFahrenheit(100f), 3);
            Assert.Equal("°F", TemperatureUtils.GetUnitsLabel(false));
            // Inputs are Celsius: with the Celsius flag false, 5 and 8 print as 41.0°F and 46.4°F
            // to one decimal; a missing top prints as a ≥ bound, and a missing bottom with -999 on
            // top gives the any text.
            Assert.Equal("41.0°F to 46.4°F", TemperatureUtils.GetTemperatureRangeLabel(5f, 8f, false, "to", "any"));
            Assert.Equal("≥ 5.0°C", TemperatureUtils.GetTemperatureRangeLabel(5f, null, true, "to", "any"));
            Assert.Equal("any", TemperatureUtils.GetTemperatureRangeLabel(null, -999f, true, "to", "any"));
            // -999 gives the missed text, and with the third flag set even a real reading gives
            // the empty text.
            Assert.Equal("-18.0°C", TemperatureUtils.GetTemperatureLabel(-18f, true, false, "empty", "missed"));
            Assert.Equal("missed", TemperatureUtils.GetTemperatureLabel(-999f, true, false, "empty", "missed"));
            Assert.Equal("empty", TemperatureUtils.GetTemperatureLabel(4f, true, true, "empty", "missed"));
            // -18 × 1.8 + 32 = -0.4, so with these flags the value goes from Celsius to
            // Fahrenheit.
            Assert.Equal(-0.4m, TemperatureUtils.GetTemperatureInUnits(-18m, false, true));
            Assert.Null(TemperatureUtils.GetTemperatureInUnitsNullable(null, false, true));
        }

        [Fact]
        public void TemperatureChecksTreatMissingBoundsAsOpenAndMinus999AsNoValue()
        {
            // -999 and null both mean no value; -40 is a real reading.
            Assert.False(TemperatureUtils.IsTempValid(-999f));
            Assert.False(TemperatureUtils.IsTempValid(null));
            Assert.True(TemperatureUtils.IsTempValid(-40.0));
            // Below the lower bound is TooCold and above the upper TooHot; a missing bound is
            // open, so 100 passes with no upper, and -999 is NA.
            Assert.Equal(TemperatureUtils.EThermalState.TooCold, TemperatureUtils.CheckTemperaturePass(1f, 2f, 8f));
            Assert.Equal(TemperatureUtils.EThermalState.TooHot, TemperatureUtils.CheckTemperaturePass(9f, null, 8f));
            Assert.Equal(TemperatureUtils.EThermalState.OK, TemperatureUtils.CheckTemperaturePass(100f, 2f, null));
            Assert.Equal(TemperatureUtils.EThermalState.NA, TemperatureUtils.CheckTemperaturePass(-999f, 2f, 8f));
            // In-range checks treat one missing bound as open but return false when both are
            // missing.
            Assert.True(TemperatureUtils.CheckTemperatureInRange(20f, 5f, 57f));
            Assert.True(TemperatureUtils.CheckTemperatureInRange(60f, 5f, null));
            Assert.False(TemperatureUtils.CheckTemperatureInRange(60f, null, null));
            // The codes are -1 for cold, 1 for hot and 0 for NA.
            Assert.Equal(-1, TemperatureUtils.GetThermalStateCode(TemperatureUtils.EThermalState.TooCold));
            Assert.Equal(1, TemperatureUtils.GetThermalStateCode(TemperatureUtils.EThermalState.TooHot));
            Assert.Equal(0, TemperatureUtils.GetThermalStateCode(TemperatureUtils.EThermalState.NA));
        }

        [Fact]
        public void TranslationsFallBackToTheDefaultUntilLoaded()
        {
            // Initialize empties the table, so the default comes back until an entry is added; the
            // second Initialize leaves the table empty for later tests.
            Xlt.Initialize();
            Assert.Equal("Cancel", Xlt.M("UT_WORD_CANCEL", "Cancel"));
            Xlt.AddEntry("UT_WORD_CANCEL", "Annuler");
            Assert.Equal("Annuler", Xlt.M("UT_WORD_CANCEL", "Cancel"));
            Xlt.Initialize();
            Assert.Equal("Cancel", Xlt.M("UT_WORD_CANCEL", "Cancel"));
        }

        [Fact]
        public void EncryptedTextDecryptsBackAndBadInputIsReturnedAsIs()
        {
            // The text holds a non-ASCII letter, so the round trip must keep it.
            string enc = CryptUtils.EncryptString("s3cret pässword");
            Assert.NotEqual("s3cret pässword", enc);
            Assert.Equal("s3cret pässword", CryptUtils.DecryptString(enc));
            // Text that is not Base64 comes back unchanged instead of throwing.
            Assert.Equal("not base64!", CryptUtils.DecryptString("not base64!"));
        }

        [Fact]
        public void PayloadBytesAreLittleEndianAndAddressesPrintAsHex()
        {
            var b = new byte[8];
            // 0x11223344 is stored lowest byte first: 44, 33, 22, 11.
            BinUtils.UInt32ToPayloadBytes(0x11223344, b, 0);
            Assert.Equal(new byte[] { 0x44, 0x33, 0x22, 0x11 }, b[..4]);
            Assert.Equal(0x11223344u, BinUtils.PayloadBytesToUInt32(b, 0));
            // The six-byte sensor address is written at offset 1, over bytes 1 to 6, and read
            // back; the reversed reader returns the same bytes in the opposite order.
            BinUtils.SensorAddressToPayloadBytes(0xA1B2C3D4E5F6, b, 1);
            Assert.Equal(0xA1B2C3D4E5F6, BinUtils.PayloadBytesToTagId(b, 1));
            Assert.Equal(0xF6E5D4C3B2A1UL, BinUtils.BytesToTagIdRevOrder(b, 1));
            Assert.Equal("A1B2C3D4E5F6", AddressUtils.LongToHex(0xA1B2C3D4E5F6, AddressUtils.HexAddressSyntax.Plain));
            // Smart syntax pads 42, hex 2A, to twelve hex digits in colon-separated pairs, and the
            // parser accepts the colons.
            Assert.Equal("00:00:00:00:00:2A", AddressUtils.LongToHex(42, AddressUtils.HexAddressSyntax.Smart));
            Assert.Equal(0xA1B2C3D4E5F6, AddressUtils.HexToLong("A1:B2:C3:D4:E5:F6"));
            Assert.Equal(0, AddressUtils.HexToLong(""));
        }

        [Fact]
        public void SemiNumericOrderPutsNumbersFirstByValue()
        {
            // Numeric strings compare by value, so 2 precedes 10, and numbers come before letters.
            Assert.True(SemiNumericComparer.CompareNumStrings("2", "10") < 0);
            Assert.True(SemiNumericComparer.CompareNumStrings("10", "A") < 0);
            Assert.True(SemiNumericComparer.CompareNumStrings("b", "A") > 0);
        }

        [Fact]
        public void EpochAndAccountTimesConvert()
        {
            var utc = new DateTime(2024, 3, 5, 12, 0, 0, DateTimeKind.Utc);
            // Epoch seconds convert back to the same instant, and DateToEpoch agrees.
            Assert.Equal(1709640000u, Epoch.UTCToEpoch(utc));
            Assert.Equal(utc, Epoch.EpochToUTC(1709640000u));
            Assert.Equal(1709640000u, DateTimeTools.DateToEpoch(utc));
            // An offset of -5 hours turns 12:00 UTC into 07:00 account time.
            Assert.Equal(new DateTime(2024, 3, 5, 7, 0, 0), DateTimeTools.UTCToAccount(utc, TimeSpan.FromHours(-5)));
            // Time-of-day values wrap at 24 hours: 23:00 plus 2 hours gives 01:00.
            Assert.Equal(TimeSpan.FromHours(1), DateTimeTools.UTCToAccount((TimeSpan?)TimeSpan.FromHours(23), TimeSpan.FromHours(2)));
            // 730 is read as hours and minutes, 7:30.
            Assert.Equal(new TimeSpan(7, 30, 0), DateTimeTools.ConvertToTimeSpan(730));
            Assert.Equal(0, DateTimeTools.ClearMilliseconds(utc.AddMilliseconds(250)).Millisecond);
            var tz = new global::EldeLio.Models.AdminObjects.TimeZoneOffsetResponseData { TzFound = true, UTCOffset = TimeSpan.FromHours(1), TzAbbrev = "CET" };
            // The found zone's abbreviation is appended in parentheses.
            Assert.EndsWith("(CET)", DateTimeTools.ConvertToTimeStringWithTimeZone(tz, utc));
        }

        [Fact]
        public void EmailSyntaxIsChecked()
        {
            Assert.True(EmailUtils.IsValidEmail("cook@kitchen.test"));
            Assert.False(EmailUtils.IsValidEmail("not an address"));
        }

        [Fact]
        public void GeoDistancesBearingsAndPolygons()
        {
            // Points one degree apart at the equator are about 111.3 apart, and the bearing along
            // the second axis is 90 degrees.
            Assert.Equal(111.3, GeoUtils.Distance2P(0, 0, 1, 0), 1);
            Assert.Equal(90, GeoUtils.Angle2P(0, 0, 0, 1), 6);
            double[] xs = { 0, 4, 4, 0 }, ys = { 0, 0, 4, 4 };
            // The 0..4 square holds (2, 2) but not (5, 2).
            Assert.True(GeoUtils.PointInPolygon(2, 2, xs, ys));
            Assert.False(GeoUtils.PointInPolygon(5, 2, xs, ys));
            Assert.Equal(1.609, GeoUtils.MilesToKm(1), 3);
        }

        [Fact]
        public void HtmlLabelLinesAreSeparatedAndStyled()
        {
            var sb = new StringBuilder();
            HtmlLabelUtils.AddLine(sb, "First");
            HtmlLabelUtils.AddLine(sb, "Broken", 1, HtmlLabelUtils.LineStyle.Error);
            // A line after the first is preceded by <br/>, indent 1 adds two &nbsp;, and the Error
            // style wraps the line in a red font tag.
            Assert.Equal("First<br/><font color=\"#FF0000\">&nbsp;&nbsp;Broken</font>", sb.ToString());
        }

        [Fact]
        public void WatchdogFiresOnceWhenNotFedAndNotWhileFed()
        {
            var dog = new MWatchdog();
            int fired = 0;
            dog.TimeoutDetected += (s, e) => Interlocked.Increment(ref fired);
            dog.StartWatchdog(1000);
            // Feeding every 200 ms for 1.2 s keeps the 1000 ms timeout from firing.
            for (int i = 0; i < 6; i++)
            {
                Thread.Sleep(200);
                dog.StillAlive();
            }
            Assert.Equal(0, fired);
            // Once feeding stops it fires within 5 s; 400 ms later the count is still one and the
            // watchdog is inactive, so a timeout fires once and stops it.
            Assert.True(SpinWait.SpinUntil(() => fired > 0, 5000));
            Thread.Sleep(400);
            Assert.Equal(1, fired);
            Assert.False(dog.IsActive());

            // Disarmed and started again at once: only the new worker counts.
            dog.StartWatchdog(2000);
            // After 1.5 s of the 2 s timeout nothing new has fired; the restarted watchdog then
            // fires within 5 s.
            dog.Disarm();
            dog.StartWatchdog(2000);
            Thread.Sleep(1500);
            Assert.Equal(1, fired);
            Assert.True(SpinWait.SpinUntil(() => fired > 1, 5000));
        }

        [Fact]
        public void KeyValueStringsParseByTypeWithDefaults()
        {
            const string line = "Id=5;Name=abc;On=yes;T=-1.5;Empty=;";
            // Keys match regardless of case, so name finds Name, and yes parses as true.
            Assert.Equal(5, ParamString.GetParseValue(line, "Id", 0));
            Assert.Equal("abc", ParamString.GetParseValue(line, "name", ""));
            Assert.True(ParamString.GetParseValue(line, "On", false));
            // An empty value or a missing key gives the default.
            Assert.Equal(9, ParamString.GetParseValue(line, "Empty", 9));
            Assert.Equal(3, ParamString.GetParseValue(line, "Missing", 3));
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            try
            {
                // German culture uses a comma for decimals, yet -1.5 with a dot still parses, so
                // this float parsing does not follow the current culture; the finally block
                // restores the culture for other tests.
                System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                Assert.Equal(-1.5f, ParamString.GetParseValue(line, "T", 0f));
            }
            finally
            {
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void PortsAreUnsignedAgesWholeMinutesClockTimesWrapAndKeysMatchWhole()
        {
            // FD E8 read little-endian is 0xFDE8 = 65000, shown unsigned.
            Assert.Equal("65000", GatewayTransactions.FormatCfgItemValue(EGatewayConfigItems.ServerURL_1Port, new byte[] { 0xE8, 0xFD }, 0, 2));
            // 1:59:40 shows as 01:59: the seconds are cut, not rounded up.
            Assert.Equal("01:59", DateTimeTools.GetHoursDataAgeLabel(new TimeSpan(1, 59, 40), 0));
            // 20:00 plus 4 hours reaches 24:00 and wraps to zero.
            Assert.Equal(TimeSpan.Zero, DateTimeTools.UTCToAccount((TimeSpan?)TimeSpan.FromHours(20), TimeSpan.FromHours(4)));
            // The key must match whole: the Id= inside SensorId=7 is skipped, giving 5.
            Assert.Equal("5", ParamString.GetValueStartingWith("SensorId=7;Id=5", "Id=", ";", ""));
        }
    }
}
