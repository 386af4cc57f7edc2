/*
 * Talks to a device over a serial port and converts its settings between text and a
 * deviceSettingsStr. Connect opens the port and must succeed before SendCommand,
 * ReadSettingsFromDevice, sentMagicKey or Disconnect, since comPort is only created there.
 * ReadSettingsFromDevice sends {ParGetAll}, and String2DevSettings splits the reply on '}', looks
 * up each name with GetUintFromSettings or GetStringFromSettings, then fills in defaults.
 * GetAllSettingsAsString goes the other way, writing one {ParSetInt name value} or {ParSetStr name
 * value} line per field in the format the parser reads. Each exchange with the device is timed by
 * fixed sleeps and polling, not by detecting the end of a reply.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.IO.Ports;
using System.Threading;

namespace PriroVan
{
    public class ClassDeviceAccess
    {
        /// <summary>
        /// Set by Connect so sentMagicKey can reopen the same port after an IO error; Disconnect
        /// clears it.
        /// </summary>
        private string usedPortName;
        private SerialPort comPort;
        /// <summary>
        /// Set to Connected only after Open succeeds, and to NotConnected by Disconnect; a failed
        /// Connect leaves it unchanged.
        /// </summary>
        public DevConnectionState conState;
        /// <summary>
        /// Writes cmd. When flush is true, it pads the command with spaces, waits, polls the input
        /// buffer and returns everything received. When flush is false nothing is read and the
        /// result is empty. A closed port also gives an empty string, and a TimeoutException
        /// returns whatever was gathered so far.
        /// </summary>
        public string SendCommand(string cmd, bool flush = true)
        {
            string ret_string = "";
            if (comPort.IsOpen)
            {
                
                try
                {
                    int breakCounter = 1000;

                    // The reply is read with ReadExisting only after BytesToRead is positive, so
                    // the length of the wait comes from the sleeps below; WriteTimeout bounds each
                    // Write.
                    comPort.ReadTimeout = 5000;
                    comPort.WriteTimeout = 10000;
                    //sent command
                    comPort.Write(cmd);
                    //wait for in buffer
                    Thread.Sleep(200);
                    {
                        //flush out buffer
                        if (flush)
                        {
                            // Sixteen spaces, 10 ms apart, follow the command; DiscardOutBuffer
                            // then drops any of them that are still unsent.
                            for (int i = 0; i < 16; i++)
                            {
                                comPort.Write(" ");
                                Thread.Sleep(10);
                            }             
                            comPort.DiscardOutBuffer();


                            // Worked timing: 200 ms, plus about 160 ms of padding, plus 3000 ms,
                            // then 50 polls of at least 10 ms each, so a normal command takes
                            // roughly 3.9 s; {ParSave} adds 2500 ms and 10 more polls, about 6.5 s
                            // in total.
                            Thread.Sleep(3000);
                            if (cmd == "{ParSave}")
                            {
                                Thread.Sleep(2500);
                                breakCounter = 60;
                            }
                            else
                                breakCounter = 50;
                              
                             
                            // Each pass appends any bytes already buffered. Data that arrives
                            // after the last pass stays in the port's input buffer and appears at
                            // the start of the next SendCommand reply.
                            while (breakCounter-- > 0)
                            {
                                if (comPort.BytesToRead > 0)
                                {
                                    string inData = comPort.ReadExisting();
                                    ret_string += inData;
                                }
                                Thread.Sleep(10);
                            }
                        }
                    }
                    
                }
                catch (TimeoutException)
                {

                }
            
            }
           return ret_string;
        }
       

        /// <summary>
        /// Parses the text of a {ParGetAll} reply. Removing CRLF and splitting on '}' leaves one
        /// entry per setting. For example, "{ParSetInt pCode 7}\r\n{ParSetInt fr0 433}" becomes
        /// "{ParSetInt pCode 7", "{ParSetInt fr0 433" and a trailing empty string. Names that are
        /// absent come back as 0 or "" before the defaults at the end are applied.
        /// </summary>
        public deviceSettingsStr String2DevSettings(string settingsString)
        {
            deviceSettingsStr ret = new deviceSettingsStr();
            string[] sarr = settingsString.Replace("\r\n", "").Split('}');

            ret.version = GetStringFromSettings(sarr, "v.");
            ret.features = GetStringFromSettings(sarr, "f.");
            ret.pairingCode = GetUintFromSettings(sarr, "pCode");
            ret.noOfCPPMChannels = GetUintFromSettings(sarr, "noOfCPPMChnls");
            ret.powerSelChannel = GetUintFromSettings(sarr, "pwrSelChnl");
            ret.serModeChnl = GetUintFromSettings(sarr, "serModeChnl");
            ret.rssiChannel = GetUintFromSettings(sarr, "rssiChnl");
            ret.txMinPower = GetUintFromSettings(sarr, "txMinPwr");
            ret.txMidPower = GetUintFromSettings(sarr, "txMidPwr");
            ret.txMaxPower = GetUintFromSettings(sarr, "txMaxPwr");
            ret.serialPortSpeed = GetUintFromSettings(sarr, "serPortSpd");
            ret.serialMode = GetUintFromSettings(sarr, "serMode");
            // The arrays are allocated here with sizes 8, 16 and 4, matching the indexes
            // GetAllSettingsAsString reads, so a settings object built elsewhere needs arrays at
            // least that long.
            ret.freq = new uint[8];
            ret.freq[0] = GetUintFromSettings(sarr, "fr0");
            ret.freq[1] = GetUintFromSettings(sarr, "fr1");
            ret.freq[2] = GetUintFromSettings(sarr, "fr2");
            ret.freq[3] = GetUintFromSettings(sarr, "fr3");
            ret.freq[4] = GetUintFromSettings(sarr, "fr4");
            ret.freq[5] = GetUintFromSettings(sarr, "fr5");
            ret.freq[6] = GetUintFromSettings(sarr, "fr6");
            ret.freq[7] = GetUintFromSettings(sarr, "fr7");
            ret.timeToFS = GetUintFromSettings(sarr, "timeToFS");
            ret.protocol = GetUintFromSettings(sarr, "proto");
            ret.rssiType = GetUintFromSettings(sarr, "rssiT");
            ret.lbeep = GetUintFromSettings(sarr, "lbeep");
            ret.oled = GetUintFromSettings(sarr, "oled");
            ret.joystick = GetUintFromSettings(sarr, "joystick");
            ret.racemChnl = GetUintFromSettings(sarr, "racemChnl");
            ret.wdTime = GetUintFromSettings(sarr, "wdTime");
            ret.fsDontT = GetUintFromSettings(sarr, "fsDontT");
            ret.m0PWMChn = GetUintFromSettings(sarr, "m0PWMChn");
            ret.m1PWMChn = GetUintFromSettings(sarr, "m1PWMChn");
            ret.silentMode = GetUintFromSettings(sarr, "silent");
            ret.beaFreq = GetUintFromSettings(sarr, "beaFreq");
            ret.hiStreamChnl = GetUintFromSettings(sarr, "hiStreamChnl");
            ret.RCFiltr = GetUintFromSettings(sarr, "RCFiltr");

            ret.fs = new uint[16];
            ret.fs[0]  = GetUintFromSettings(sarr, "fs00");
            ret.fs[1]  = GetUintFromSettings(sarr, "fs01");
            ret.fs[2]  = GetUintFromSettings(sarr, "fs02");
            ret.fs[3]  = GetUintFromSettings(sarr, "fs03");
            ret.fs[4]  = GetUintFromSettings(sarr, "fs04");
            ret.fs[5]  = GetUintFromSettings(sarr, "fs05");
            ret.fs[6]  = GetUintFromSettings(sarr, "fs06");
            ret.fs[7]  = GetUintFromSettings(sarr, "fs07");
            ret.fs[8]  = GetUintFromSettings(sarr, "fs08");
            ret.fs[9]  = GetUintFromSettings(sarr, "fs09");
            ret.fs[10] = GetUintFromSettings(sarr, "fs10");
            ret.fs[11] = GetUintFromSettings(sarr, "fs11");
            ret.fs[12] = GetUintFromSettings(sarr, "fs12");
            ret.fs[13] = GetUintFromSettings(sarr, "fs13");
            ret.fs[14] = GetUintFromSettings(sarr, "fs14");
            ret.fs[15] = GetUintFromSettings(sarr, "fs15");

            ret.trig1 = new uint[4];
            ret.trig1[0] = GetUintFromSettings(sarr, "trig1SecA");
            ret.trig1[1] = GetUintFromSettings(sarr, "trig1SecB");
            ret.trig1[2] = GetUintFromSettings(sarr, "trig1SecC");
            ret.trig1[3] = GetUintFromSettings(sarr, "trig1SecD");

            // Defaults for missing or invalid values: a timeToFS or wdTime of 0 becomes 1, and any
            // fs below 800 becomes 1000, including an absent one read as 0. An fs of 799 becomes
            // 1000, while 800 is kept.
            if (ret.timeToFS == 0)
                ret.timeToFS = 1;
            for (int i = 0; i < 16; i++)
            {
                if (ret.fs[i] < 800)
                    ret.fs[i] = 1000;
            }
            if (ret.wdTime == 0)
            {
                ret.wdTime = 1;
            }
            return ret;
        }

        /// <summary>
        /// When the port is closed or the device sent nothing, returns a newly constructed
        /// deviceSettingsStr that never went through String2DevSettings, so its defaults and arrays
        /// are not applied; the caller cannot tell these two cases apart from the result.
        /// </summary>
        public deviceSettingsStr ReadSettingsFromDevice()
        {
            deviceSettingsStr ret = new deviceSettingsStr();
            if (comPort.IsOpen)
            {
                //get all settings from device
                string settingsString = SendCommand("{ParGetAll}");
                if (settingsString != "")
                {
                    ret = String2DevSettings(settingsString);
                }
            }
            return ret;
        }



        /// <summary>
        /// Builds text that String2DevSettings can read back, one command per line, each ending in
        /// CRLF. incVersion puts the ParSetStr lines for v. and f. first, and incFs appends fs00 to
        /// fs15 last. Each value is cast to int before formatting, except pCode, which goes through
        /// BuildSingleSettingStrUInt.
        /// </summary>
        public string GetAllSettingsAsString(deviceSettingsStr settings, bool incVersion, bool incFs)
        {

            string str = "";
            string endChar = "\r\n";

            //some parameters
            if (incVersion)
            {
                str += BuildSingleSettingStrStr("v.", settings.version, endChar);
                str += BuildSingleSettingStrStr("f.", settings.features, endChar);
            }
            

            //int values
            str += BuildSingleSettingStrUInt("pCode", settings.pairingCode, endChar);
            str += BuildSingleSettingStrInt("noOfCPPMChnls", (int)settings.noOfCPPMChannels, endChar);
            str += BuildSingleSettingStrInt("serModeChnl", (int)settings.serModeChnl, endChar);
            str += BuildSingleSettingStrInt("pwrSelChnl", (int)settings.powerSelChannel, endChar);
            str += BuildSingleSettingStrInt("rssiChnl", (int)settings.rssiChannel, endChar);
            str += BuildSingleSettingStrInt("txMinPwr", (int)settings.txMinPower, endChar);
            str += BuildSingleSettingStrInt("txMidPwr", (int)settings.txMidPower, endChar);
            str += BuildSingleSettingStrInt("txMaxPwr", (int)settings.txMaxPower, endChar);
            str += BuildSingleSettingStrInt("serPortSpd", (int)settings.serialPortSpeed, endChar);
            str += BuildSingleSettingStrInt("serMode", (int)settings.serialMode, endChar);
            str += BuildSingleSettingStrInt("fr0", (int)settings.freq[0], endChar);
            str += BuildSingleSettingStrInt("fr1", (int)settings.freq[1], endChar);
            str += BuildSingleSettingStrInt("fr2", (int)settings.freq[2], endChar);
            str += BuildSingleSettingStrInt("fr3", (int)settings.freq[3], endChar);
            str += BuildSingleSettingStrInt("fr4", (int)settings.freq[4], endChar);
            str += BuildSingleSettingStrInt("fr5", (int)settings.freq[5], endChar);
            str += BuildSingleSettingStrInt("fr6", (int)settings.freq[6], endChar);
            str += BuildSingleSettingStrInt("fr7", (int)settings.freq[7], endChar);
            str += BuildSingleSettingStrInt("timeToFS", (int)settings.timeToFS, endChar);
            str += BuildSingleSettingStrInt("proto", (int)settings.protocol, endChar);
            str += BuildSingleSettingStrInt("rssiT", (int)settings.rssiType, endChar);
            str += BuildSingleSettingStrInt("lbeep", (int)settings.lbeep, endChar);
            str += BuildSingleSettingStrInt("oled", (int)settings.oled, endChar);
            str += BuildSingleSettingStrInt("joystick", (int)settings.joystick, endChar);
            str += BuildSingleSettingStrInt("racemChnl", (int)settings.racemChnl, endChar);
            str += BuildSingleSettingStrInt("wdTime", (int)settings.wdTime, endChar);
            str += BuildSingleSettingStrInt("fsDontT", (int)settings.fsDontT, endChar);
            str += BuildSingleSettingStrInt("m0PWMChn", (int)settings.m0PWMChn, endChar);
            str += BuildSingleSettingStrInt("m1PWMChn", (int)settings.m1PWMChn, endChar);
            str += BuildSingleSettingStrInt("silent", (int)settings.silentMode, endChar);
            str += BuildSingleSettingStrInt("beaFreq", (int)settings.beaFreq, endChar);
            str += BuildSingleSettingStrInt("hiStreamChnl", (int)settings.hiStreamChnl, endChar);
            str += BuildSingleSettingStrInt("RCFiltr", (int)settings.RCFiltr, endChar);
            str += BuildSingleSettingStrInt("trig1SecA", (int)settings.trig1[0], endChar);
            str += BuildSingleSettingStrInt("trig1SecB", (int)settings.trig1[1], endChar);
            str += BuildSingleSettingStrInt("trig1SecC", (int)settings.trig1[2], endChar);
            str += BuildSingleSettingStrInt("trig1SecD", (int)settings.trig1[3], endChar);


            if (incFs)
            {
                str += BuildSingleSettingStrInt("fs00", (int)settings.fs[0], endChar);
                str += BuildSingleSettingStrInt("fs01", (int)settings.fs[1], endChar);
                str += BuildSingleSettingStrInt("fs02", (int)settings.fs[2], endChar);
                str += BuildSingleSettingStrInt("fs03", (int)settings.fs[3], endChar);
                str += BuildSingleSettingStrInt("fs04", (int)settings.fs[4], endChar);
                str += BuildSingleSettingStrInt("fs05", (int)settings.fs[5], endChar);
                str += BuildSingleSettingStrInt("fs06", (int)settings.fs[6], endChar);
                str += BuildSingleSettingStrInt("fs07", (int)settings.fs[7], endChar);
                str += BuildSingleSettingStrInt("fs08", (int)settings.fs[8], endChar);
                str += BuildSingleSettingStrInt("fs09", (int)settings.fs[9], endChar);
                str += BuildSingleSettingStrInt("fs10", (int)settings.fs[10], endChar);
                str += BuildSingleSettingStrInt("fs11", (int)settings.fs[11], endChar);
                str += BuildSingleSettingStrInt("fs12", (int)settings.fs[12], endChar);
                str += BuildSingleSettingStrInt("fs13", (int)settings.fs[13], endChar);
                str += BuildSingleSettingStrInt("fs14", (int)settings.fs[14], endChar);
                str += BuildSingleSettingStrInt("fs15", (int)settings.fs[15], endChar);
            }


            return str;
        }

        /// <summary>
        /// The value is appended as is; spaces inside it survive the round trip because
        /// GetStringFromSettings rejoins every token after the name.
        /// </summary>
        private string BuildSingleSettingStrStr( String varName, String varValue, String endOfLine)
        {
            return "{ParSetStr " + varName + " " + varValue + "}" + endOfLine;
        }
        /// <summary>
        /// Example: ("fr0", 433, "\r\n") gives "{ParSetInt fr0 433}\r\n". The uint builder below
        /// produces the same layout and differs only in its parameter type.
        /// </summary>
        private string BuildSingleSettingStrInt(String varName, int varValue, String endOfLine)
        {
            return "{ParSetInt " + varName + " " + varValue+"}" + endOfLine;
        }

        private string BuildSingleSettingStrUInt(String varName, UInt32 varValue, String endOfLine)
        {
            return "{ParSetInt " + varName + " " + varValue + "}" + endOfLine;
        }

        /// <summary>
        /// Scans every entry that starts with {ParSetStr and splits it on spaces. Where the second
        /// token equals varName, it rejoins the tokens from index 2 onward with spaces, so
        /// "{ParSetStr f. a b" gives "a b". A later matching entry overwrites an earlier one, and
        /// no match yields "".
        /// </summary>
        private string GetStringFromSettings(string[] setTab, string varName)
        {
            string result = "";

            foreach (string setStr in setTab)
            {
                //find a line that starts with our setting name
               
                if (setStr.StartsWith("{ParSetStr"))
                {
                    string[] lineSplit = setStr.Split(' ');
                    
                    // Matching is exact and case-sensitive on the whole token, so "v." does not
                    // match an entry named "v.x".
                    if (lineSplit.Length > 1 && lineSplit[1] == varName)
                    {
                        result = "";
                        for (int i = 2; i < lineSplit.Count(); i ++)
                        {
                            if (result == "")
                            {
                                result = lineSplit[i];
                            }
                            else
                            {
                                result = result + ' ' + lineSplit[i];
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Does the same scan for {ParSetInt entries. The value is only the third token, parsed
        /// with TryParse, so a missing, negative or non-numeric value gives 0. For example,
        /// "{ParSetInt fr0 433" gives 433 and "{ParSetInt fr0 -5" gives 0. The last match wins, and
        /// no match gives 0.
        /// </summary>
        private uint GetUintFromSettings(string[] setTab, string varName)
        {
            uint result = 0;

            foreach (string setStr in setTab)
            {
                 //find a line that starts with our setting name
                if (setStr.StartsWith("{ParSetInt"))
                {
                    string[] lineSplit = setStr.Split(' ');
                   
                    if (lineSplit.Length > 1 && lineSplit[1] == varName)
                    {
                        // This reset matters when a matching entry has no value token; without it,
                        // that entry would keep the value of an earlier duplicate.
                        result = 0;
                        if (lineSplit.Length > 2) uint.TryParse(lineSplit[2], out result);
                    }
                }
            }
            return result;
        }


        /// <summary>
        /// Returns the port names the system reports; any of them can be passed to Connect.
        /// </summary>
        public string[] EnumComPorts()
        {
            return SerialPort.GetPortNames();           
        }

        /// <summary>
        /// Opens portName at 115200 baud with 8 data bits, no parity, one stop bit and an 8192-byte
        /// read buffer. A null or empty name returns false without changing any state. Any
        /// exception, such as an unknown or busy port, also returns false, but by then usedPortName
        /// and comPort have already been replaced.
        /// </summary>
        public bool Connect(string portName)
        {
            try
            {
                if ((portName != null) && (portName != ""))
                {
                    usedPortName = portName;
                    comPort = new SerialPort();

                    comPort.PortName = portName;
                    comPort.BaudRate = 115200;
                    comPort.DataBits = 8;
                    comPort.Parity = Parity.None;
                    comPort.StopBits = StopBits.One;
                    comPort.ReadBufferSize = 8192;

                   
                    comPort.Open();
                    conState = DevConnectionState.Connected;

                    return true;
                }
                else return false;
            }
            catch (Exception) { return false; }
        }

        /// <summary>
        /// Needs a prior Connect, because comPort is created there; it returns true after closing.
        /// </summary>
        public bool Disconnect()
        {
            usedPortName = null;
            comPort.Close();
            conState = DevConnectionState.NotConnected;
            return true;
        }

        /// <summary>
        /// Writes the fixed ASCII command about every 100 ms for 15 s, roughly 150 writes, and
        /// reads no reply. It returns true when the time runs out or a write times out. It returns
        /// false if the port was closed at the start or could not be reopened.
        /// </summary>
        public bool sentMagicKey()
        {
            if (comPort.IsOpen)
            {

                try
                {
                    int sendMKTime = 15000;

                    string cmd = "%QLRS_CFG%0";

                    byte[] txBuffer = Encoding.ASCII.GetBytes(cmd);

                    comPort.ReadTimeout = 2000;
                    comPort.WriteTimeout = 10000;
                    //sent command          
                    Stopwatch sw = Stopwatch.StartNew();
                    while (sw.ElapsedMilliseconds < sendMKTime)
                    {
                        try
                        {
                            comPort.Write(txBuffer, 0, txBuffer.Length);
                            Thread.Sleep(100);
                        }
                        catch (System.IO.IOException)
                        {
                            // After an IO error, the port is reopened under the same name after 2
                            // s. The name is copied first because Disconnect sets usedPortName to
                            // null. The reopened port keeps SerialPort's default timeouts, not the
                            // ones set above, and the 15 s window keeps running meanwhile.
                            Thread.Sleep(2000);
                            string portName = usedPortName;
                            Disconnect();
                            if (!Connect(portName)) return false;
                        }
                    }

                }
                catch (TimeoutException) {
                }
                return true;
            }
            return false;
        }
    }
}
