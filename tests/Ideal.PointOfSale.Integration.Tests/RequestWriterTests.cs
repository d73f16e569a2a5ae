/*
 * Checks how Utility.RequestWriter frames a command: STX, the transaction code, each field behind
 * an FS, then ETX.
 */
using System;
using Ideal.PointOfSale.Integration.Helpers;
using Ideal.PointOfSale.Integration.Models;
using Xunit;

namespace Ideal.PointOfSale.Integration.Tests
{
    public class RequestWriterTests
    {
        [Fact]
        public void FramesTheTransactionCodeAndEachFieldBehindASeparator()
        {
            var logon = Utility.RequestWriter(CommandModel.SetDefaultValues(new CommandModel()));
            Assert.Equal("\u0002LOG\u001C10\u001C634\u001C\u001C      \u001C99\u001C" + new String('F', 21) + "\u001C0000\u001C   \u001C18\u001CUNIQETXNID1\u001C"
                + new String(' ', 10) + "\u001C" + new String(' ', 12) + "\u001C      \u001C  \u0003", logon);

            var purchase = Utility.RequestWriter(CommandModel.SetDefaultValues(new CommandModel { TransactionTypeId = 1, Amount = "1000" }));
            // The logon's first 12 characters are STX, LOG, FS, 10, FS, 634, FS. The purchase has
            // PUR there and 1000 in the amount field that the logon leaves empty, and the rest is
            // the same.
            Assert.Equal("\u0002PUR\u001C10\u001C634\u001C1000" + logon.Substring(12), purchase);
        }
    }
}
