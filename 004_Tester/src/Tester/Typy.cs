namespace Tester
{
    /// <summary>
    /// Explicit values stop at M_UM10uA = 3; the later members count on from there (M_UM1mA = 4 up
    /// to M_UM1mA_GND = 10), so inserting a member shifts every value after it.
    /// </summary>
    public enum MERVST
    {
        M_UM      = 0,        // measure UM naraz
        M_U       = 1,        // measure U at symm condition mode
        M_I       = 2,        // measure I single resistor mode
        M_UM10uA  = 3,        // Intermediate - used only for Power cycling limited time
        M_UM1mA,              // IZ Button run
        M_IZ0P,               // IZ  0mA, katodu k napajeni
        M_IZ1P,               // IZ  1mA, katodu k napajeni
        M_IZ1N,               // IZ  1mA, katodu k zemi
        M_U_GND,              // measure U at symm condition mode 
        M_UM10uA_GND,         // sens pin to ground
        M_UM1mA_GND,          // Sens pin pull down 
    }

    /// <summary>
    /// Each MUXn enum lists the eight routes (0 to 7) one multiplexer channel can switch its pin
    /// to; the same number means a different route on different channels.
    /// </summary>
    public enum MUX0
    {
        GND   =                                    +0x00,   // PL-a                  
        VCC   =                                    +0x01,    // PL-b                              

        M_COM =                                    +0x02,    // PL-c 
        M_U   =                                    +0x03,    // PL-d                
        C0_RXp                      =              +0x04,    // PL-e
        /// <summary>
        /// C0_485A shares value 4 with C0_RXp, so the RS-485 A line and the RX+ line are the same
        /// multiplexer route and cannot be told apart once stored.
        /// </summary>
        C0_485A=C0_RXp,
        C0_TXm =                                   +0x05,    // PL-f
        C0_TXp =                                   +0x06,    // PL-G
        /// <summary>
        /// NC is the highest value (7) in every MUX enum, so a route number above NC means nothing
        /// for a channel; keep NC last if routes are added.
        /// </summary>
        NC                          =                  0x07,    // !! NC must be max
    }
    public enum MUX1
    {
        GND=     +0x00,  // PL-a                  
        VCC=     +0x01,  // PL-b                  
        M_COM=              0x02,   // PL-c
        M_U=                0x03,   // PL-d                
        M_I=                0x04,
        C0_RXp=             0x05,      
        C0_RXm=             0x06,
        /// <summary>
        /// C0_485B is the same route as C0_RXm (6), mirroring MUX0 where 485A sits on RX+.
        /// </summary>
        C0_485B=C0_RXm,
        NC=                   0x07  ,
    }

    public enum MUX2
    {
        GND=     +0x00,  // PL-a                  
        VCC=     +0x01,  // PL-b                  
        M_COM=              +0x02,     // PL-c
        M_U=                0x03, 
        M_I=                0x04, 
        M_UM=               0x05,
        S_DOUT=         +  0x06,     
        NC=                   0x07 ,     
    }

    public enum MUX3
    {
        GND=   0x00,              //  PL-a                  
        VCC=   0x01,	         //   PL-b                  
        M_COM=           0x02,   //  PL-c
        M_U=             0x03,   //  PL-d                
        M_I=             0x04,
        M_UM=            0x05,        //  PL-h
        S_DIN=                  0x06,
        NC=                    0x07,     
    }

    public enum MUX4
    {
        GND = +0x00,      // PL-a                  
        VCC = +0x01,      // PL-b                  
        M_COM =              0x02,     // PL-c
        M_U=                 0x03, 
        C1_RXp = +0x04,
        C1_485A=C1_RXp,
        C1_TXm = +0x05,// PL-f
        C1_TXp = +0x06,// PL-G
        NC=    0x07,    // !! NC must be max
    }

    public enum MUX5
    {
        GND=   +0x00,  // PL-a                  
        VCC=   +0x01,  // PL-b                  
        M_COM=           +0x02,  // PL-c
        M_U=             +0x03,
        M_I=             +0x04,
        C1_RXp=     +0x05,
        C1_RXm=     +0x06,     //  PL-f
        C1_485B=C1_RXm,
        NC=    +0x07,      
    }

    public enum MUX6
    {
        GND=   +0x00,  // PL-a                  
        VCC=   +0x01,  // PL-b                  
        M_COM=           +0x02,  // PL-c
        M_U=             +0x03,
        M_I=             +0x04,
        M_UM=            +0x05, 
        S_CLK=          +0x06,      
        NC=    +0x07,   
    }

    public enum MUX7
    {
        GND=   +0x00,               // PL-a                  
        VCC=   +0x01,               // PL-b                  
        M_COM=            +0x02,    // PL-c
        M_U=              +0x03,      // PL-d                
        M_I=              +0x04,
        M_UM=             +0x05,      // PL-h
        S_DIN=          +0x06,      // PL-f
        NC=             +0x07,             
    }

    /// <summary>
    /// Protocol codes start at 1, so 0 is not a valid function.
    /// </summary>
    public enum SFUNKCE
    {
        Wire1ReadROM   = 0x01,
        Pulse50ms      = 0x02,           // Single mes using high or low 
        Wire1WriteRead = 0x03,

        UNIOWriteRead  = 0x04,
        UNIOWriteReadCont = 0x05,
        I2CWriteRead   = 0x06,
        I2CWriteReadWithWakeUp = 0x07,
    }
}
