using Ideal.PointOfSale.Integration.Models;
using System;

namespace Ideal.PointOfSale.Integration.Communication
{
    /// <summary>
    /// An inteface providing the abstaction of the communication  implementation
    /// so that different implementations could be injected as needed.
    /// </summary>
    public interface IConnection
    {
        event PointOfSaleResponseReceived OnPointOfSaleResponseReceived;
        event InternalDebugMessageReceived OnInternalDebugMessageReceived;
        /// <summary>
        /// Returns an Int32 status whose values are defined by each implementation.
        /// </summary>
        Int32 Connect();
        void SendCommand(Byte[] commandMessage);
        /// <summary>
        /// SendCommand takes a raw byte array, a CommandModel, or the individual fields as strings,
        /// so implementations must support all three.
        /// </summary>
        void SendCommand(CommandModel commandModel);
        void SendCommand(Int32 TransactionTypeId, String CurrencyCode, String MessageType, String Amount, String AuthorizationNumber, String ECRNumber, String CardNumber, String CardExpiryDate, String SpareField);
        void Disconnect();
    }

}
