/* Stand-in for the chip vendor's device header of the EFM32 Series 1 parts (EFM32GG11B320F2048): only the base
   addresses and the CMU registers that 003_Testovani's JLink.cs reads, for the J-Link target stand-in. */
#define CMU_BASE (0x400E4000UL)
#define GPIO_BASE (0x40088000UL)
/** @brief CMU */
typedef struct {
  __IOM uint32_t CTRL;
  __IOM uint32_t ROUTELOC0;
  __IOM uint32_t ROUTEPEN;
  __IOM uint32_t LFXOCTRL;
  __IOM uint32_t OSCENCMD;
  __IOM uint32_t HFBUSCLKEN0;
  __IOM uint32_t HFCLKSEL;
  __IOM uint32_t HFPRESC;
  __IOM uint32_t HFEXPPRESC;
} CMU_TypeDef;
