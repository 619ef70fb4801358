/* Stand-in for the chip vendor's header of the EFM32 GPIO block: the number of ports that JLink.cs reads. */
typedef struct {
  GPIO_P_TypeDef P[12U];
} GPIO_TypeDef;
