/*
 * Holds shared enumerations for the device model list, the message kinds and the server commands.
 * None of them assigns explicit values, so each member's number is its position counted from zero.
 */
namespace Testovani
{
    /// <summary>
    /// Member order fixes the numeric values 0 to 12; inserting a model in the middle renumbers
    /// every later one.
    /// </summary>
    public enum ELCORTYP
    {
        ELCORplus,
        ELCORlite,
        ELCORlite2,
        picoSYREREX2,
        pico2,
        indexer,
        EXT2,
        ULTRAlite,
        picoELCOR2,
        RA2L1,
        RA2L1_32kb,
        ELCOR_ALFA2_0,
        ELCOR_ALFA2_2,
    }

    public enum NetVyrobaMessageType
    {
        Ok,
        Error,
        Identified,
        Ack,
        PendingResult,
        Unknown,
    }
    /// <summary>
    /// ButtonTest_S1 to ButtonTest_S6 take the values 3 to 8 in order, so inserting a command
    /// before them shifts every later command number.
    /// </summary>
    public enum NetVyrobaServerCommands
    {
        LoadToTester,
        UnloadFromTester_OK,
        UnloadFromTester_NOK,
        ButtonTest_S1,
        ButtonTest_S2,
        ButtonTest_S3,
        ButtonTest_S4,
        ButtonTest_S5,
        ButtonTest_S6,
        Inicializace,
        SwitchTest_PREP_M_OFF,
        SwitchTest_PREP_M_ON,
        SwitchTest_PREP_S_OFF,
        SwitchTest_PREP_S_ON,
        SwitchTest_VIKO_ON,
        SwitchTest_VIKO_OFF,
    }
}
