/*
 * Callback signatures for IConnection's events: a received byte message and debug text.
 */
using System;

namespace Ideal.PointOfSale.Integration.Communication
{
    public delegate void PointOfSaleResponseReceived(Byte[] commandMessage);
    public delegate void InternalDebugMessageReceived(String message);
}
