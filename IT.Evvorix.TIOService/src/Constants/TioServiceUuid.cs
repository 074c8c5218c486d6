/*
 * Identifiers for the TIO service and its four characteristics; TioService receives through the TX
 * data and credits characteristics and writes through the RX pair.
 */
using System;

namespace IT.Evvorix.TIOService.Constants
{
    public static class TioServiceUuid
    {
        public static readonly Guid TIO_SERVICE_UUID = new Guid("0000FEFB-0000-1000-8000-00805F9B34FB");
        
        public static readonly Guid UART_TX_DATA_UUID = new Guid("00000002-0000-1000-8000-008025000000");
        public static readonly Guid UART_RX_DATA_UUID = new Guid("00000001-0000-1000-8000-008025000000");

        public static readonly Guid UART_TX_CREDITS_UUID = new Guid("00000004-0000-1000-8000-008025000000");
        public static readonly Guid UART_RX_CREDITS_UUID = new Guid("00000003-0000-1000-8000-008025000000");
    }
}
