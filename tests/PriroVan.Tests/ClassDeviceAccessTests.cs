/*
 * Checks ClassDeviceAccess without a device: the settings parser's defaults and corrections, that
 * formatting and parsing give back the same values, and that Connect refuses ports it can't open.
 */
using PriroVan;
using Xunit;

namespace PriroVan.Tests
{
    public class ClassDeviceAccessTests
    {
        private readonly ClassDeviceAccess devAccess = new ClassDeviceAccess();

        [Fact]
        public void String2DevSettingsParsesValuesAndAppliesItsRules()
        {
            // The v. value keeps its inner spaces, and fr0/fr7 land at both ends of freq.
            deviceSettingsStr s = devAccess.String2DevSettings(
                "{ParSetStr v. QLRS 2.1 beta}\r\n{ParSetInt pCode 305419896}\r\n{ParSetInt fr0 433075}\r\n" +
                "{ParSetInt fr7 434000}\r\n{ParSetInt fs03 1500}\r\n{ParSetInt fs04 799}\r\n{ParSetInt trig1SecD 7}\r\n" +
                "{ParSetInt timeToFS 0}\r\n{ParSetInt wdTime 0}\r\n");

            Assert.Equal("QLRS 2.1 beta", s.version);
            Assert.Equal(305419896u, s.pairingCode);
            Assert.Equal(new uint[] { 433075, 0, 0, 0, 0, 0, 0, 434000 }, s.freq);
            Assert.Equal(1500u, s.fs[3]);
            // fs04 is given as 799 yet reads back 1000, and fs[15], never given, is also 1000.
            Assert.Equal(1000u, s.fs[4]);
            Assert.Equal(1000u, s.fs[15]);
            Assert.Equal(new uint[] { 0, 0, 0, 7 }, s.trig1);
            // A timeToFS or wdTime of 0 comes back as 1.
            Assert.Equal(1u, s.timeToFS);
            Assert.Equal(1u, s.wdTime);
        }

        [Fact]
        public void String2DevSettingsGivesZeroForCutOffOrGarbledPieces()
        {
            // Commands are not separated by line breaks here, and some lack a name or a value.
            deviceSettingsStr s = devAccess.String2DevSettings(
                "{ParSetInt fr0 433075}{ParSetInt fr1 43x}{ParSetInt fr2}{ParSetInt}{ParSetStr}{ParSetStr v. QLRS}");

            // "43x" and a missing value both leave 0.
            Assert.Equal(new uint[] { 433075, 0, 0, 0, 0, 0, 0, 0 }, s.freq);
            Assert.Equal("QLRS", s.version);
        }

        [Fact]
        public void GetAllSettingsAsStringIsReadBackToTheSameValues()
        {
            deviceSettingsStr s = devAccess.String2DevSettings("{ParSetStr f. PPM RSSI}{ParSetInt timeToFS 5}");
            s.version = "QLRS 2.1";
            // Above the signed 32-bit range, so this checks that the full uint range survives.
            s.pairingCode = 3000000000;
            s.freq[5] = 869000;
            s.fs[15] = 2000;
            s.trig1[2] = 3;
            s.RCFiltr = 2;

            string all = devAccess.GetAllSettingsAsString(s, true, true);
            deviceSettingsStr back = devAccess.String2DevSettings(all);

            // Formatting the parsed output again must give the identical text, so no field is lost
            // or changed on the way.
            Assert.Equal(all, devAccess.GetAllSettingsAsString(back, true, true));
            Assert.Equal(3000000000u, back.pairingCode);
            Assert.Equal("PPM RSSI", back.features);
            Assert.Equal(2000u, back.fs[15]);
            Assert.Equal(5u, back.timeToFS);

            // With both flags false the output leaves out the v., f. and fs lines but keeps the
            // frequencies.
            string noVersionNoFs = devAccess.GetAllSettingsAsString(s, false, false);
            Assert.DoesNotContain("{ParSetStr v.", noVersionNoFs);
            Assert.DoesNotContain("{ParSetStr f.", noVersionNoFs);
            Assert.DoesNotContain("{ParSetInt fs0", noVersionNoFs);
            Assert.DoesNotContain("{ParSetInt fs1", noVersionNoFs);
            Assert.Contains("{ParSetInt fr5 869000}\r\n", noVersionNoFs);
        }

        [Fact]
        public void ConnectRefusesAnEmptyOrMissingPort()
        {
            // Both fail, and conState stays NotConnected.
            Assert.False(devAccess.Connect(""));
            Assert.False(devAccess.Connect("/dev/ttyQLRSmissing"));
            Assert.Equal(DevConnectionState.NotConnected, devAccess.conState);
        }
    }
}
