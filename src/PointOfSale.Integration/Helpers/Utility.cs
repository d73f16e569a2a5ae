/*
 * Builds the text frame of a terminal request from a CommandModel. The transaction code for the
 * model's TransactionTypeId comes first, then fourteen model fields in a fixed order. All of them
 * are joined by the field separator and wrapped in start-of-text and end-of-text.
 */
using System;
using Ideal.PointOfSale.Integration.Models;

namespace Ideal.PointOfSale.Integration.Helpers
{
    public static class Utility
    {
        /// <summary>
        /// Writes a terminal request: STX, the transaction code, then each field behind a field separator, ETX.
        /// The fields go as given: callers apply CommandModel.SetDefaultValues first.
        /// </summary>
        public static String RequestWriter(CommandModel commandModel)
        {
            // This order is the order on the wire. String.Join writes a null field as empty, so an
            // absent value still keeps its separator and later fields stay in place. The fifteen
            // entries always give fourteen separators.
            String[] fields =
            {
                Enumerations.TransactionType.GetById(commandModel.TransactionTypeId),
                commandModel.MessageType,
                commandModel.CurrencyCode,
                commandModel.Amount,
                commandModel.AuthorizationNumber,
                commandModel.ECRNumber,
                commandModel.CardNumber,
                commandModel.CardExpiryDate,
                commandModel.SpareField,
                commandModel.AdditionalDataBitmap,
                commandModel.AdditionalDataField,
                commandModel.OriginalSequenceNumber,
                commandModel.OriginalAmount,
                commandModel.OriginalDate,
                commandModel.InstallmentAndServices
            };
            return Enumerations.CommunicationControl.StartOfText.Value
                + String.Join(Enumerations.CommunicationControl.FieldSeparator.Value, fields)
                + Enumerations.CommunicationControl.EndOfText.Value;
        }
    }
}
