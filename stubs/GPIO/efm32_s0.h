/* Stand-in for the chip vendor's device header of the EFM32 Series 0 parts (EFM32GG280F1024, EFM32GG330F1024,
   EFM32GG380F1024): only the base addresses and the CMU registers that 003_Testovani's JLink.cs reads, for the J-Link
   target stand-in. */
#define CMU_BASE (0x400C8000UL)
#define GPIO_BASE (0x40006000UL)
/** @brief CMU */
typedef struct {
  __IOM uint32_t CTRL;
  __IOM uint32_t ROUTE;
  __IOM uint32_t OSCENCMD;
  __IOM uint32_t HFPERCLKEN0;
  __IOM uint32_t CMD;
} CMU_TypeDef;
