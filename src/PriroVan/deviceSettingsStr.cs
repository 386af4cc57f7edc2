/*
 * Holds one device's configuration as the text lines of {ParSetStr}/{ParSetInt} commands carry it:
 * version and feature strings plus numeric parameters.
 */
namespace PriroVan
{
    public struct deviceSettingsStr
    {
        public string version;
        public string features;
        public uint pairingCode;
        public uint noOfCPPMChannels;
        public uint powerSelChannel;
        public uint serModeChnl;
        public uint rssiChannel;
        public uint txMinPower;
        public uint txMidPower;
        public uint txMaxPower;
        public uint serialPortSpeed;
        public uint serialMode;
        /// <summary>
        /// Null in a default value; the tests show String2DevSettings filling it with 8 entries,
        /// zero where no fr line is given.
        /// </summary>
        public uint[] freq;
        public uint timeToFS;
        public uint protocol;
        public uint rssiType;
        public uint lbeep;
        public uint oled;
        public uint joystick;
        public uint racemChnl;
        public uint wdTime;
        public uint fsDontT;
        public uint m0PWMChn;
        public uint m1PWMChn;
        public uint silentMode;
        public uint beaFreq;
        public uint hiStreamChnl;
        public uint RCFiltr;
        /// <summary>
        /// 16 entries, indexed by the two-digit fsNN suffix.
        /// </summary>
        public uint[] fs;
        /// <summary>
        /// 4 entries.
        /// </summary>
        public uint[] trig1;
    }
}
