using ServiceTool.MIVOTO;

namespace ServiceTool.Properties
{
    /// <summary>
    /// The modem addresses, frame types and page index that BaseForm reaches as Settings.*.
    /// </summary>
    internal sealed partial class Settings
    {
        /// <summary>
        /// Modem parameter addresses. EP_AlarmConfig + n (n = 1 to 32) is alarm record n; the
        /// Wave* IDs are the wireless-module access of the AT tunnel.
        /// </summary>
        public enum NavAddr
        {
            CommStatus = (int)Parameters.ModemStatus,
            Config = 0x0b,
            BRIDAVAN = 0x48,
            SdiRxGain = (int)Parameters.RalrarexRxGain,
            EP_AlarmConfig = (int)Parameters.AlarmConfigBase,
            WaveColumn = (int)Parameters.WirelessModuleDirectAccess,
            WaveCommand = (int)Parameters.WirelessModuleTx,
            WaveResult = (int)Parameters.WirelessModuleRx
        }

        /// <summary>
        /// Frame type of the custom "Set Param" request: a write.
        /// </summary>
        public enum Group : uint
        {
            settings = (uint)FRAMETYPES.WRITE_SETTINGS
        }

        /// <summary>
        /// Frame type of the custom "Get Param" request: a read.
        /// </summary>
        public enum Bits : uint
        {
            bit8 = (uint)FRAMETYPES.INFO
        }

        public enum GUI
        {
            ProductTest = (int)DisplayIndexes.ProductionTest
        }
    }
}
