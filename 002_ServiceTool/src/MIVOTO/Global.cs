using System;
using System.Windows.Forms;
using ServiceTool.MIVOTO;

namespace ServiceTool.MIVOTO
{
    public enum InitialCrcValue
    {
        Zeros,
        NonZero1 = 0xffff,
        NonZero2 = 0x1d0f
    }
    public enum TxReady
    {
        FALSE,
        TRUE,
        TIMEOUT
    }

    /// <summary>
    /// Application-layer frame types (byte 2). A reply carries the type of its request: 3 read,
    /// 4 write, 7 logger message. The modem starts a session with SIGNIN.
    /// </summary>
    public enum FRAMETYPES : uint
    {
        SIGNIN = 1,
        INFO = 3,
        WRITE_SETTINGS = 4,
        ACK = 5,
        NACK = 6,
        DATA = 7,
        WRITE_INTERFACE = 8
    }
}

namespace ServiceTool
{
    /// <summary>
    /// The values are positional, 0 to 4. Reserved keeps SoftwareUpdate at 3 and PowerOff at 4.
    /// </summary>
    public enum SignOutTypes
    {
        Standby,
        Reset,
        Reserved,
        SoftwareUpdate,
        PowerOff
    }

    public enum Parameters
    {
        SerialNumber = 0x00,
        Workorder = 0x01,
        LocationName = 0x02,
        LocationGPS = 0x03,
        SoftwareVersion = 0x04, //Logger SW version
        ModemStatus = 0x05,
        AirPressure = 0x06,
        Temperature = 0x07,
        HardwareVersion = 0x08,
        ModemType = 0x09,
        ModemStatusMask = 0x0a,
        ModemSubtype = 0x0c,
        DateTime = 0x10,
        WakeUpStart = 0x12,
        WakeUpInterval = 0x13,
        CurrentActiveStart = 0x14,
        PowerMode = 0x15,
        BatteryCapacity = 0x20,
        BatteryCapacityAlarm = 0x21,
        BatteryCapacityMax = 0x22,
        BatteryCapacityUsed = 0x23,
        BatteryCapacityLow = 0x24,
        CurrentMeasuring = 0x25,
        ModuleType = 0x30,
        SignalStrengthThreshold = 0x31,
        SignalStrength = 0x32,
        CurrentProvider = 0x33,
        APNaddress = 0x34,
        APNuser = 0x35,
        APNpassword = 0x36,
        Pincode = 0x37,
        NetworkSelection = 0x38,
        BackofficeAddress = 0x40,
        TcpPortNumber = 0x41,
        TimeoutPowersaving = 0x42,
        RetriesPowersaving = 0x43,
        RetryPeriodPowersaving = 0x44,
        TimeoutAlwayson = 0x45,
        RetriesAlwayson = 0x46,
        RetryPeriodAlwayson = 0x47,
        ServiceSpeed = 0x50,
        ServiceRetries = 0x51,
        ServicePacketTimeout = 0x52,
        ServiceSessionTimeout = 0x53,
        EncryptionKey = 0x60,
        BaroLog = 0x70,
        BaroLogInterval = 0x71,
        BaroLogEnable= 0x72,
        BaroLogStart = 0x73,
        BaroLogFirstRec = 0x74,
        BaroLogLastRec = 0x75,
        BaroLogSync = 0x76,
        /// <summary>
        /// The range from 0x80 up to BaroLogEnd at 0x9f covers 32 addresses.
        /// </summary>
        BaroLogBase = 0x80,
        BaroLogEnd = 0x9f,
        NofLoggerRetries = 0x100,
        CachingEnable = 0x101,
        CachingMessage = 0x102,
        LoggerSerials = 0x103,
        LoggerResponseTimeout = 0x104,
        LoggerMsgCompleteTimeout = 0x105,
        NofLoggerPorts = 0x106,
        RalrarexRxGain = 0x107,
        LoggerSerialPortStart = 0x110,
        Logger1WDelay = 0x121,
        Logger2WDelay = 0x122,
        Logger3WDelay = 0x123,
        Logger4WDelay = 0x124,
        Logger5WDelay = 0x125,
        Logger6WDelay = 0x126,
        AlarmStatus = 0x1000,
        AlarmEnable = 0x1001,
        AlarmConfigBase = 0x1100,

        ExtBoardType = 0xb000,
        /// <summary>
        /// ExtSoftwareVersion to ExtNoLoggerPorts take 0xb001 to 0xb003.
        /// </summary>
        ExtSoftwareVersion,
        ExtHardwareVersion,
        ExtNoLoggerPorts,
        ExtInterfaceType = 0xb010,
        ExtPowerSupply,

        ExtStatuslogStart = 0xb200,
        /// <summary>
        /// 0xb21f is 0xb200 plus 31, so the status log covers 32 consecutive addresses, entries 0
        /// to 31.
        /// </summary>
        ExtStatusLog31 = 0xb21f,
        ExtStatusLogStartAddr = 0xb300,
        ExtStatusLogEndAddr = 0xb301,
        ExtStatusLogStatus = 0xb303,
        ExtStatusLogControl = 0xb304,
        ExtStatusLogFilterLevel = 0xb305,
        ExtStatusLogBufferSize = 0xb306,

        GPS_Type = 0xb400,
        GPS_Control,
        GPS_Status,
        GPS_FixTimeout,
        GPS_Value,

        FirmwareUpdateEXTSegment0 = 0xbe00,
        FirmwareUpdateEXTImageCRC = 0xbf00,
        /// <summary>
        /// Members without a value count up from the last explicit one, so ExtUpdateCommand is
        /// 0xbf01 and FirmwareSegmentNrsUsed is 0xbf02. Inserting a member here moves every address
        /// after it.
        /// </summary>
        ExtUpdateCommand,
        FirmwareSegmentNrsUsed,

        WirelessModuleDirectAccess = 0xc000,
        WirelessModuleTx,
        WirelessModuleRx,

        /// <summary>
        /// The counters run without gaps from 0xd000 to NofSessionTxBytes at 0xd008.
        /// </summary>
        NofSuccesfullSessions = 0xd000,
        NofAbortedSessions,
        NofFailedSessions,
        NofCommands,
        NofRxBytes,
        NofTxBytes,
        NofSessionCommands,
        NofSessionRxBytes,
        NofSessionTxBytes,

        MainStatuslogStart = 0xe000,
        MainStatuslogStartAddr = 0xeff0,
        /// <summary>
        /// This block counts up from 0xeff0. MainStatuslogEndAddr is 0xeff1 and the members after
        /// it run up to MainStatuslogBufferSize at 0xeff6.
        /// </summary>
        MainStatuslogEndAddr,

        StatuslogTrigAddr,
        StatuslogStatus,
        MainStatuslogControl,
        StatuslogFilterLevel,
        MainStatuslogBufferSize,

        FirmwareUpdateSegment0 = 0xfe00,
        FirmwareUpdateImageCRC = 0xff00,
        /// <summary>
        /// Other takes 0xff01, one past FirmwareUpdateImageCRC.
        /// </summary>
        Other,

        /// <summary>
        /// A write reply for an ID below AO_1 (analog output 1) makes the tool read the ID back.
        /// The command IDs that follow lie above it, so their write replies go to their own
        /// handlers.
        /// </summary>
        AO_1 = 0xb500,
        ExtensionBoardSearchMasterLocal = 0xb600,
        ExtensionBoardSearchMasterPeer,
        CertificateUpload = 0xfd00,
        CertificateUploadFail,
        Fwv2_FwUpdate = 0xff02
    }

    /// <summary>
    /// Wireless-module IDs of the AT tunnel: module power (1 on, 0 off), the AT text written to
    /// the module, and the module's reply read back. The same IDs as Settings.NavAddr.WaveColumn,
    /// WaveCommand and WaveResult.
    /// </summary>
    public static class CYRF_MESSAGE_TYPE
    {
        public const uint MSG_MODEMPOWER = (uint)Parameters.WirelessModuleDirectAccess;
        public const uint MSG_CYRW = (uint)Parameters.WirelessModuleTx;
        public const uint MSG_FORCERX = (uint)Parameters.WirelessModuleRx;
    }

    /// <summary>
    /// Message IDs the production test sends and waits for. Modem requests use the parameter IDs,
    /// so a reply comes back under the same ID. Logger replies are known by their first byte
    /// (the Ralrarex reply letter), and the network state by the AT stage that reports it.
    /// </summary>
    public static class base_sdk
    {
        public enum SDK_Message_id : uint
        {
            SDK_MESSAGE_ID_SERIAL_NUMBER = (uint)Parameters.SerialNumber,
            SDK_MESSAGE_ID_GET_APP_PROG_VER = (uint)Parameters.SoftwareVersion,
            SDK_MESSAGE_ID_GET_IO_STATUS = (uint)Parameters.ModemStatus,
            SDK_MESSAGE_ID_AIR_PRESS_GET = (uint)Parameters.AirPressure,
            SDK_MESSAGE_ID_MODEM_SUBTYPE = (uint)Parameters.ModemSubtype,
            SDK_MESSAGE_ID_GET_POWER_ADC = (uint)Parameters.CurrentMeasuring,
            SDK_MESSAGE_ID_WRITE_APNADDR = (uint)Parameters.APNaddress,
            SDK_MESSAGE_ID_WRITE_APNUSER = (uint)Parameters.APNuser,
            SDK_MESSAGE_ID_WRITE_APNPASS = (uint)Parameters.APNpassword,
            SDK_MESSAGE_ID_WRITE_PINCODE = (uint)Parameters.Pincode,
            SDK_MESSAGE_ID_WRITE_BACKOFFICE_ADDRESS = (uint)Parameters.BackofficeAddress,
            SDK_MESSAGE_ID_WRITE_BACKOFFICE_PORT = (uint)Parameters.TcpPortNumber,
            SDK_MESSAGE_ID_GET_ALERT = (uint)Parameters.AlarmEnable,
            SDK_MESSAGE_ID_GPS_EXT_BOARD_FW = (uint)Parameters.ExtSoftwareVersion,
            SDK_MESSAGE_ID_GPS_LOGGER_TYPE = (uint)Parameters.ExtInterfaceType,
            SDK_MESSAGE_ID_GPS_INTERFACE_MODE = (uint)Parameters.ExtPowerSupply,
            SDK_MESSAGE_ID_ENABLE_GPS = (uint)Parameters.GPS_Control,
            SDK_MESSAGE_ID_GPS_EASYFIX_STATUS = (uint)Parameters.GPS_Status,
            SDK_MESSAGE_ID_GET_GPS_EASYFIX_DATA = (uint)Parameters.GPS_FixTimeout,
            SDK_MESSAGE_ID_GPS_EASYFIX_LOCATION = (uint)Parameters.GPS_Value,
            SDK_MESSAGE_ID_SERVICETOOL_GSM_NET_STATUS_UPDATE = (uint)ATControl.AT_Control.signalstrength_messages.NETWORK_REGISTRATION,
            SDK_MESSAGE_ID_POWER_IDENTIFICATION = 'F',  // serial reply "F24"
            SDK_MESSAGE_ID_LOGGER = 0x83,               // SDI-12 (RALRAREX) reply
            SDK_MESSAGE_ID_GPS_ANALOG = 'S',            // sample rate reply
            SDK_MESSAGE_ID_GPS_POWER_MODE = 'E',        // stop reply
            SDK_MESSAGE_ID_SDI12_TEST = 'B'             // start reply
        }
    }

    public enum ParameterTypes
    {
        GetSetParam,
        LoggerRequest
    }

    public enum ExtInterfaceTypes
    {
        none,
        ralraRex,
        SDI_12,
        Aquaread,
        /// <summary>
        /// The analog types start at 0x10, so the members after it take 0x11 to 0x17, ending at
        /// potentiometer.
        /// </summary>
        analog_0_5V_single_ended = 0x10,
        analog_0_5V_differential,
        analog_0_1V_single_ended,
        analog_0_1V_differential,
        analog_4_20mA,
        analog_0_20mA,
        analog_pulse,
        potentiometer
    }

    public enum DisplayIndexes
    {
        Dashboard,
        ModemStatus,
        LoggerStatus,
        ConnectionSettings,
        LogMessages,
        BaroLogging,
        DirectATcommands,
        CustomSettings,
        AlarmConfig,
        LoggerTest,
        ProductionTest,
        Print,
        ModemConfigInfo,

        /// <summary>
        /// Thirteen pages come before it, so Length is 13.
        /// </summary>
        Length  // Gives the number of entries in this enumeration. Must always be last entry.
    }

    public enum ColumnTypes
    {
        String,
        Integer,
        UInteger,
        Float,
        Boolean,
        Enum,
        BitArray
    }
}

namespace ServiceTool.FileHandling
{
    public struct MonChannelHeader
    {
        public string Indentification;
        public string ReferenceLevel;
        public string Range;
        public string MasterLevel;
        public string Altitude;
    }
}
