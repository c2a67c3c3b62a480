/*
 * Holds a device's configuration as one flat serializable record. It covers serial-port settings,
 * four server address/port pairs and four more address slots, network and access-point settings,
 * timeouts, schedule times, phone numbers and eight-entry per-channel tables. Almost every value
 * is kept as text, so callers must parse and range-check it themselves. The constructor gives
 * every property a default, so a new object can be shown or saved without null checks. The four
 * public fields are left unset.
 */
using System;
using System.IO.Ports;

namespace GPRSSetupV2
{    
    /// <summary>
    /// Marks the type for the runtime's binary serialization. Stored data is matched to members by
    /// name, so renaming or removing one affects reading data saved earlier.
    /// </summary>
    [Serializable()]
    public class BarsParameters
    {
        /// <summary>
        /// Serial link settings. The constructor does not set them, so they start as null, 0,
        /// Parity.None and 0.
        /// </summary>
        public string ComName;
        public int ComRate;
        public Parity par;
        public int waitTime;
        public BarsParameters()
        {
            ServerAddr11 = "0.0.0.0";
            ServerAddr21 = "0.0.0.0";
            ServerAddr31 = "0.0.0.0";
            ServerAddr41 = "0.0.0.0";
            
            // Each of the four numbered address/port pairs gets the same preset, and ports are
            // kept as text, not numbers.
            ServerAddr1 = "203.0.113.10";
            ServerPort1 = "2780";
            ServerAddr2 = "203.0.113.10";
            ServerPort2 = "2780";
            ServerAddr3 = "203.0.113.10";
            ServerPort3 = "2780";
            ServerAddr4 = "203.0.113.10";
            ServerPort4 = "2780";
            IP = "0.0.0.0";
            Mask = "255.255.255.0";
            GetWay = "192.168.1.1";
            MAC = "0.8.220.0.0.1";
            APName = "internet.beeline.ru";
            APPsw = "beeline";
            DataPointName = string.Empty;
            TransparentTimeout = "200";
            ReconnectionTimeout = "2";
            WaitPacket = "0";
            WaitPacket2 = "0";
            TelefonDisp1 = "";
            TelefonDisp2 = "";
            WakeUpHour = "0";
            WakeUpMinute = "0";
            DownHour = "0";
            DownMinute = "0";
            Summator = "0";
            Speed = "7";
            HardVer = "";
            SoftVer = "";
            strCRC16 = "";
            Password = "";
            // Byte flags rather than bools, set to 1 and 0 in these defaults.
            GPRS_ON = 0x01;
            SMS_ON = 0x00;
            
            
            CON_OFF = "";
            // All four per-channel arrays are made with exactly eight entries, and the loop fills
            // every index 0..7, so no entry is left null.
            DInput = new string[8];
            din = new string[8];
            sms = new string[8];
            OnOff = new byte[8];
            for (int i = 0; i < 8; i++)
            {
                DInput[i] ="0";
                din[i] = "0";
                
                sms[i] = "";
                OnOff[i] = 0x00;
            }
            ALL_OK = "0";
            Rem_Ch1 = 0x00;
            Rem_Ch2 = 0x00;
            
            Bsn = "0";
            // Modem initialisation command. The doubled backslashes are C# escapes, so the stored
            // text has single backslashes.
            commInitModem = "AT\\F\\Q&K+IFC=0,0+ICF=3&W";
        }
    
        public string ServerAddr1 { get; set; }
        public string ServerPort1 { get; set; }
        public string ServerAddr2 { get; set; }
        public string ServerPort2 { get; set; }
        public string ServerAddr3 { get; set; }
        public string ServerPort3 { get; set; }
        public string ServerAddr4 { get; set; }
        public string ServerPort4 { get; set; }
        
        public string ServerAddr11 { get; set; }
        public string ServerAddr21 { get; set; }
        public string ServerAddr31 { get; set; }
        public string ServerAddr41 { get; set; }

        public string APName { get; set; }
        public string APPsw { get; set; }
        public string DataPointName { get; set; }
        public string TransparentTimeout { get; set; }
        public string ReconnectionTimeout { get; set; }
        public string TelefonDisp1 { get; set; }
        public string TelefonDisp2 { get; set; }
        public string WakeUpHour { get; set; }
        public string DownHour { get; set; }
        public string WakeUpMinute { get; set; }
        public string DownMinute { get; set; }
        public string Summator { get; set; }
        public string Speed { get; set; }
        public string HardVer { get; set; }
        public string SoftVer { get; set; }
        public string[] din { get; set; }
        public string[] sms { get; set; }
        public byte[] OnOff { get; set; }
        public string[] DInput { get; set; }
        public string IP { get; set; }
        public string MAC { get; set; }
        public string GetWay { get; set; }
        public string Mask { get; set; }
        public string WaitPacket { get; set; }
        public string WaitPacket2 { get; set; }
        public byte GPRS_ON { get; set; }
        public byte SMS_ON { get; set; }
        public string Password { get; set; }
        public string strCRC16 { get; set; }
        public string CON_OFF { get; set; }
        public string Bsn { get; set; }
        public string ALL_OK { get; set; }
        public byte Rem_Ch1 { get; set; }
        public byte Rem_Ch2 { get; set; }

        public string commInitModem { get; set; }
    }
}
