/* Stand-in for the chip vendor's header of one EFM32 GPIO port: the registers that JLink.cs reads, in port order. */
/** @brief GPIO_P */
typedef struct {
  __IOM uint32_t CTRL;
  __IOM uint32_t MODEL;
  __IOM uint32_t MODEH;
  __IOM uint32_t DOUT;
  uint32_t RESERVED0[2U];
  __IOM uint32_t DOUTTGL;
  __IM uint32_t DIN;
} GPIO_P_TypeDef;
