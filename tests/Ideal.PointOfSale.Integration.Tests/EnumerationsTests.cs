using Xunit;
using static Ideal.PointOfSale.Integration.Helpers.Enumerations;

namespace Ideal.PointOfSale.Integration.Tests
{
    public class EnumerationsTests
    {
        [Fact]
        public void TransactionTypeRecognisesEachKindOfAnswer()
        {
            Assert.Equal(1, TransactionType.CheckInitialResponse("\u0002PUR\u001C11\u001C634\u0003"));
            // A leading ACK before STX doesn't stop the answer being recognised; here LOG with
            // status 11 gives 6.
            Assert.Equal(6, TransactionType.CheckInitialResponse("\u0006\u0002LOG\u001C11\u0003"));
            // The same PUR answer with status 12 is not an initial response, but the next
            // assertion shows that it is an authorisation response.
            Assert.Equal(0, TransactionType.CheckInitialResponse("\u0002PUR\u001C12\u0003"));
            Assert.True(TransactionType.CheckAuthorizationResponse("\u0002PUR\u001C12\u0003"));
            Assert.False(TransactionType.CheckAuthorizationResponse("\u0002PUR\u001C11\u0003"));
            Assert.True(TransactionType.CheckCardResponse("\u0002CIN\u001C80\u0003"));
            // Status 80 alone isn't enough: the code must be CIN.
            Assert.False(TransactionType.CheckCardResponse("\u0002PUR\u001C80\u0003"));
            Assert.True(TransactionType.CheckTransactionResponse("\u0002DCL\u001C90\u0003"));
            Assert.False(TransactionType.CheckTransactionResponse("\u0002DCL\u001C80\u0003"));
            Assert.True(TransactionType.CheckReturnSettingsResponse("\u0002RTS\u001C21\u0003"));
            Assert.False(TransactionType.CheckReturnSettingsResponse("\u0002RTS\u001C11\u0003"));
            Assert.True(TransactionType.CheckReceiptDataResponse("\u0002R1\u001CTOTAL\u0003"));
            // Without the STX and ETX framing, the receipt line is not recognised.
            Assert.False(TransactionType.CheckReceiptDataResponse("R1\u001CTOTAL"));
            Assert.True(TransactionType.CheckEndOfECRCommunicationResponse("\u0002E1\u001C\u0003"));
            Assert.True(TransactionType.CheckIntermediateMessageResponse("\u0002IM\u001CINSERT CARD\u0003"));
            Assert.False(TransactionType.CheckIntermediateMessageResponse("\u0002E1\u001C\u0003"));
            Assert.True(TransactionType.CheckForIntialRequests(TransactionType.Purchase.Id));
            Assert.False(TransactionType.CheckForIntialRequests(TransactionType.Logon.Id));
            Assert.Equal("REF", TransactionType.GetById(2));
            // An id with no transaction type falls back to LOG, the code that a default
            // CommandModel is written with in RequestWriterTests.
            Assert.Equal("LOG", TransactionType.GetById(99));
        }

        [Fact]
        public void ResponseCodeTellsApprovedFromDeclinedReferralAndUnknown()
        {
            foreach (var approved in new[] { "000", "010", "952", "954", "955", "956", "962" })
            {
                Assert.Equal(1, ResponseCode.CheckForResponseCode(approved));
            }
            Assert.Equal(99, ResponseCode.CheckForResponseCode("051"));
            // 100 also gives 1, though it isn't in the list above, so approval isn't decided by
            // that list alone; 051 and 999 give 99.
            Assert.Equal(1, ResponseCode.CheckForResponseCode("100"));
            Assert.Equal(99, ResponseCode.CheckForResponseCode("999"));
        }

        [Fact]
        public void ErrorsAndNegativeAcknowledgementAreFound()
        {
            Assert.Equal("Error: Transaction Timeout", ErrorType.CheckForErrors("\u0002TTO\u001C90\u0003"));
            // Text that isn't an error answer comes back unchanged.
            Assert.Equal("APPROVED 000", ErrorType.CheckForErrors("APPROVED 000"));
            Assert.True(CommunicationControl.CheckForNegativeAcknowledgement("\u0015"));
            Assert.False(CommunicationControl.CheckForNegativeAcknowledgement("\u0006\u0002LOG\u001C11\u0003"));
        }
    }
}
