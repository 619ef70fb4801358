/*
 * Values count from 0 in declaration order and go on the wire as one byte after the command, so
 * the default argument 0 means NONE.
 */
namespace Telves.Comms.Core.Drivers.PelmelioII
{
    /// <summary>
    /// Podpříkaz k příkazu COMMAND.
    /// </summary>
    public enum SUB_COMMAND
    {
        NONE,
        NO_DATA,
        READ,
        WRITE,
        CLEAR_SUM_STATUS,
        BLOCK_0,
        BLOCK_4,
        BLOCK_2,
        BLOCK_6,
        /// <summary>
        /// Together with COMMAND.MODBUS, makes ExecuteOperation read the CONST and PARAM groups.
        /// </summary>
        MODBUS_READ_ALL,
        ALL_PARAMS,
        WRITE_INT_VWIM,
        WRITE_INT_WIWI,
        DEFAULT,
        STANDARD,
        None,
        PACKET_OPERATION_WRITE_4W_PT1000_PARAM
    }
}
