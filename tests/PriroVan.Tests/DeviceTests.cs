using System;
using PriroVan;
using Xunit;

namespace PriroVan.Tests
{
    // Needs the device stand-in on /dev/ttyUSB0: run through stubs/with-device.
    public class DeviceTests
    {
        [Fact]
        public void SettingsWrittenInConfigModeAreReadBack()
        {
            ClassDeviceAccess devAccess = new ClassDeviceAccess();
            Assert.True(devAccess.Connect("/dev/ttyUSB0"));
            // before the magic key the device ignores commands, so nothing is read.
            Assert.Null(devAccess.ReadSettingsFromDevice().version);
            Assert.True(devAccess.sentMagicKey());

            //a new pairing code each run, so that what an earlier run saved can't pass for it
            deviceSettingsStr s = devAccess.String2DevSettings("{ParSetInt fr3 868100}{ParSetInt fs02 1600}");
            s.pairingCode = (uint)(DateTime.Now.Ticks % 1000000000);
            string written = devAccess.GetAllSettingsAsString(s, false, true);
            devAccess.SendCommand(written);
            devAccess.SendCommand("{ParSave}");
            // the read-back must equal what was sent, fs lines included.
            Assert.Equal(written, devAccess.GetAllSettingsAsString(devAccess.ReadSettingsFromDevice(), false, true));

            devAccess.Disconnect();
            // after Disconnect the key can no longer be sent.
            Assert.False(devAccess.sentMagicKey());
        }
    }
}
