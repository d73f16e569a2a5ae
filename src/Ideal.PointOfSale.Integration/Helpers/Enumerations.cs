/*
 * Classifies response strings from the point-of-sale terminal link and holds the fixed codes used
 * to build and recognise them. It does this with sealed classes that act as string-valued
 * enumerations. Each class has a private constructor and static properties that build a fresh
 * instance on every read, plus list builders whose order decides which entry a lookup hits first.
 * The Check methods scan a response with plain substring tests: for comma-separated code lists,
 * for three-letter transaction codes joined to a field separator and a two-digit marker, or for
 * control characters. Unmatched input falls back to a default such as 99, 0, false, the Logon code
 * or the response itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;

#region Enumerated Lists

namespace Ideal.PointOfSale.Integration.Helpers
{
    /// <summary>
    /// Holds no state of its own; the nested classes are reached as Enumerations.ResponseCode,
    /// Enumerations.TransactionType and so on.
    /// </summary>
    public static class Enumerations
    {
        #region Response Code Enumeration
        /// <summary>
        /// Groups three-character result codes into outcome categories. Value is a comma-separated
        /// list of codes, and ErrorCode is the number CheckForResponseCode returns when one of
        /// those codes appears in a response.
        /// </summary>
        public sealed class ResponseCode
        {
            private readonly Int32 id;
            private readonly String value;
            /// <summary>
            /// Result reported for the category: 1 for Approved and Referral, and 99 for Declined,
            /// BadPin and CTLSFFC.
            /// </summary>
            private readonly Int32 errorCode;
            public Int32 Id { get { return id; } }
            public String Value { get { return value; } }
            public Int32 ErrorCode { get { return errorCode; } }
            /// <summary>
            /// Each read constructs a new object, so two reads are different references and ==
            /// between them is false; compare Id, Value or ErrorCode instead.
            /// </summary>
            public static ResponseCode Approved
            {
                // The literal is built from concatenated pieces, and each piece ends in a comma
                // before the next begins. If a trailing comma were dropped, Split(',') would fuse
                // two codes into one six-character entry that matches only that exact run.
                get { return new ResponseCode(1, "000,001,003,004,005,006,007,008,009,010,"+"952,953,954,955,956,957,958,960,962", 1); }
            }
            public static ResponseCode Declined
            {
                // ErrorCode 99 is the same value CheckForResponseCode returns when nothing
                // matches, so a listed declined code and an unrecognised response give the same
                // number. The entry XXX is matched as literal text.
                get { return new ResponseCode(2, "050,051,052,053,054,055,056,057,058,059,"+"060,061,062,063,064,065,066,067,068,069,"+"070,071,072,073,074,075,075,076,077,078,079,"+"080,081,082,083,084,085,086,087,088,089,"+"090,091,092,093,094,095,096,097,098,099,"+"150,200,202,203,204,205,206,207,208,209,"+"251,400,401,402,403,404,405,406,407,408,"+"800,801,802,809,810,811,820,821,878,889,"+"898,899,230,240,900,901,902,903,904,905,"+"906,907,908,909,910,911,912,950,951,959,"+"125,183,189,501,504,XXX", 99); }
            }
            public static ResponseCode Referral
            {
                get { return new ResponseCode(3, "100,101,102,103,104,105,106,107,108,109,"+ "110,111,112,113,115,120,121,122,130,131," + "132,133,134", 1); }
            }
            public static ResponseCode BadPin
            {
                get { return new ResponseCode(3, "201", 99); }
            }
            public static ResponseCode CTLSFFC
            {
                get { return new ResponseCode(3, "082", 99); }
            }
            /// <summary>
            /// Private, so the static properties are the only source of instances; the three fields
            /// are readonly and set once here.
            /// </summary>
            private ResponseCode(int id, String value, Int32 errorCode)
            {
                this.value = value;
                this.errorCode = errorCode;
                this.id = id;
            }
            /// <summary>
            /// Builds the search order used by CheckForResponseCode: Approved first, then Declined,
            /// then Referral. A response containing codes from several categories resolves to the
            /// earliest category in this list.
            /// </summary>
            public static List<ResponseCode> GetAll()
            {
                var list = new List<ResponseCode>();
                list.Add(Approved);
                list.Add(Declined);
                list.Add(Referral);
                list.Add(Declined);
                return list;
            }
            /// <summary>
            /// Returns the ErrorCode of the first category that has any of its codes somewhere in
            /// the response, or 99 when none is found. Example: "051" is not in Approved but is in
            /// Declined, so 99 is returned; "000" hits Approved first and returns 1. A null
            /// response throws NullReferenceException at the Contains call.
            /// </summary>
            public static Int32 CheckForResponseCode(String response)
            {
                var FullResponse = GetAll();

                foreach (var item in FullResponse)
                {
                    // The code list is re-split on every call. Codes are tested with Contains, so
                    // their position in the response does not matter: "000" anywhere, including
                    // inside a longer number such as "1000", counts as Approved.
                    var responseCodes = item.Value.Split(',').ToList();

                    foreach (var responseCode in responseCodes)
                    {
                        // String.Contains(string) is an ordinal, case-sensitive test, so lowercase
                        // "xxx" does not match the XXX entry.
                        if (response.Contains(responseCode))
                        {
                            return item.errorCode;
                        }
                    }
                }
                // Fallback when no listed code appears. It equals Declined's ErrorCode, so both
                // outcomes return the same number.
                return 99;
            }
        }
        #endregion

        #region Transaction Type Enumeration
        /// <summary>
        /// Names each terminal request or status by four values: a numeric Id, a six-character Hex
        /// string, the three-letter ASCII code searched for in responses, and a display Name. The
        /// lookups in this class match on ASCII or Id, not on Hex.
        /// </summary>
        public sealed class TransactionType
        {
            private readonly Int32 id;
            private readonly String hex;
            /// <summary>
            /// Three-letter code carried in messages. CheckInitialResponse and
            /// CheckAuthorizationResponse require it directly before a field separator, while the
            /// card, transaction-status and settings checks accept it anywhere in the text.
            /// </summary>
            private readonly String ascii;
            private readonly String name;
            public Int32 Id { get { return id; } }
            public String Hex { get { return hex; } }
            public String ASCII { get { return ascii; } }
            public String Name { get { return name; } }

            /// <summary>
            /// Each read constructs a new instance, so compare Id or ASCII rather than references.
            /// </summary>
            public static TransactionType Purchase
            {
                get { return new TransactionType(1, "505552", "PUR", "Purchase"); }
            }

            public static TransactionType Refund
            {
                get { return new TransactionType(2, "524546", "REF", "Refund"); }
            }

            public static TransactionType Authorization
            {
                get { return new TransactionType(5, "415554", "AUT", "Authorization"); }
            }

            public static TransactionType Completion
            {
                get { return new TransactionType(3, "434F4D", "COM", "Completion"); }
            }

            public static TransactionType CashAdvanceTransaction
            {
                get { return new TransactionType(4, "434144", "CAD", "Cash Advance"); }
            }

            public static TransactionType Logon
            {
                get { return new TransactionType(6, "4C4F47", "LOG", "Logon"); }
            }

            public static TransactionType CloseBatchTransaction
            {
                get { return new TransactionType(7, "434C42", "CLB", "Close Batch"); }
            }

            public static TransactionType ReturnTerminalSettings
            {
                get { return new TransactionType(8, "525453", "RTS", "Return Terminal Settings"); }
            }

            /// <summary>
            /// Ids 9 to 16 (this entry and the card and status entries around it) are in GetAll but
            /// not in GetIntialRequests. CheckInitialResponse and CheckAuthorizationResponse
            /// therefore never return a match for them.
            /// </summary>
            public static TransactionType TerminalNotLogged
            {
                get { return new TransactionType(12, "544E4C", "TNL", "TNL"); }
            }

            public static TransactionType NoPhoneLine
            {
                get { return new TransactionType(13, "4E504C", "NPL", "NPL"); }
            }

            public static TransactionType TransactionTimeout
            {
                get { return new TransactionType(14, "54544F", "TTO", "TTO"); }
            }

            public static TransactionType Declined
            {
                get { return new TransactionType(15, "44434C", "DCL", "DCL"); }
            }

            public static TransactionType CardSwiped
            {
                get { return new TransactionType(9, "435357", "CSW", "CSW"); }
            }

            public static TransactionType ChipCardInserted
            {
                get { return new TransactionType(10, "43494E", "CIN", "CIN"); }
            }

            public static TransactionType CardTimeout
            {
                get { return new TransactionType(11, "43544F", "CTO", "CTO"); }
            }

            public static TransactionType CardWaved
            {
                get { return new TransactionType(16, "435756", "CWV", "CWV"); }
            }

            public static TransactionType LoyaltyRedemptionTransaction
            {
                get { return new TransactionType(17, "435756", "LRD", "Loyalty Redemption"); }
            }

            public static TransactionType LoyaltyBalanceInquiryTransaction
            {
                get { return new TransactionType(18, "435756", "LBI", "Loyalty Balance Inquiry"); }
            }

            public static TransactionType LoyaltyRefundRedemptionTransaction
            {
                get { return new TransactionType(19, "435756", "LRR", "Loyalty Refund Redemption"); }
            }

            public static TransactionType NormalOfflineSaleTransaction
            {
                get { return new TransactionType(20, "505552", "OFS", "Normal Offline Sale"); }
            }

            public static TransactionType EnhanceRefundTransaction
            {
                get { return new TransactionType(21, "505552", "NER", "Enhance Refund"); }
            }

            public static TransactionType ReversalOfRefundTransaction
            {
                get { return new TransactionType(22, "505552", "NRR", "Reversal Refund"); }
            }

            public static TransactionType InstalmentSaleTransaction
            {
                get { return new TransactionType(23, "505552", "INS", "Instalment Sale"); }
            }

            public static TransactionType SpecialServicesTransaction
            {
                get { return new TransactionType(24, "505552", "SER", "Special Services"); }
            }

            public static TransactionType LogoffTransaction
            {
                get { return new TransactionType(25, "4C4F47", "LOF", "Log off"); }
            }

            public static TransactionType ReceiptReprintLastTransaction
            {
                get { return new TransactionType(26, "4C4F47", "LRP", "Receipt Reprint Last Transaction"); }
            }

            public static TransactionType ReceiptReprintTransactionByInvoiceNumber
            {
                get { return new TransactionType(27, "4C4F47", "IRP", "Receipt Reprint Transaction By InvoiceNumber"); }
            }

            public static TransactionType AuditReport
            {
                get { return new TransactionType(28, "4C4F47", "AUD", "Audit Report"); }
            }

            public static TransactionType SummaryReport
            {
                get { return new TransactionType(29, "4C4F47", "SUM", "Summary Report"); }
            }

            public static TransactionType Initialize
            {
                get { return new TransactionType(30, "4C4F47", "INT", "Initialize"); }
            }

            public static TransactionType VOID
            {
                get { return new TransactionType(31, "564F44", "VOD", "Void Transaction"); }
            }

            public static TransactionType BalanceInquiryTransaction
            {
                get { return new TransactionType(32, "42414C", "BAL", "Balance Inquiry Transaction"); }
            }

            /// <summary>
            /// Ids 33 to 36, this entry and the three after it, are listed only by
            /// GetTransactionStatuses.
            /// </summary>
            public static TransactionType TransactionCancelledbyUser
            {
                get { return new TransactionType(33, "554354", "UCT", "UCT"); }
            }

            public static TransactionType TransactionTimeOutOnPinEntry
            {
                get { return new TransactionType(34, "505354", "PST", "PST"); }
            }

            public static TransactionType TransactionDeclineByCard
            {
                get { return new TransactionType(35, "444243", "DBC", "DBC"); }
            }

            public static TransactionType TransactionDeclineByHost
            {
                get { return new TransactionType(36, "444248", "DBH", "DBH"); }
            }

            public static TransactionType Restart
            {
                get { return new TransactionType(37, "525354", "RST", "Restart Terminal"); }
            }

            public static TransactionType TransactionStatus
            {
                get { return new TransactionType(38, "848883", "TXS", "Transaction Status"); }
            }

            /// <summary>
            /// Private, so the static properties are the sole source of instances; all four fields
            /// are readonly.
            /// </summary>
            private TransactionType(int id, String hex, String ascii, String name)
            {
                this.hex = hex;
                this.ascii = ascii;
                this.name = name;
                this.id = id;
            }

            /// <summary>
            /// Full list searched by GetById. Each Id in it belongs to one property, so list order
            /// does not change which code GetById returns.
            /// </summary>
            public static List<TransactionType> GetAll()
            {
                var list = new List<TransactionType>();
                list.Add(Purchase);
                list.Add(Authorization);
                list.Add(Completion);
                list.Add(CashAdvanceTransaction);
                list.Add(Refund);
                list.Add(Logon);
                list.Add(CloseBatchTransaction);
                list.Add(ReturnTerminalSettings);
                list.Add(CardSwiped);
                list.Add(ChipCardInserted);
                list.Add(CardTimeout);
                list.Add(TerminalNotLogged);
                list.Add(NoPhoneLine);
                list.Add(TransactionTimeout);
                list.Add(Declined);
                list.Add(CardWaved);
                list.Add(NormalOfflineSaleTransaction);
                list.Add(EnhanceRefundTransaction);
                list.Add(ReversalOfRefundTransaction);
                list.Add(InstalmentSaleTransaction);
                list.Add(SpecialServicesTransaction);
                list.Add(CloseBatchTransaction);
                list.Add(ReturnTerminalSettings);
                list.Add(LogoffTransaction);
                list.Add(ReceiptReprintLastTransaction);
                list.Add(ReceiptReprintTransactionByInvoiceNumber);
                list.Add(LoyaltyBalanceInquiryTransaction);
                list.Add(LoyaltyRedemptionTransaction);
                list.Add(LoyaltyRefundRedemptionTransaction);
                list.Add(AuditReport);
                list.Add(SummaryReport);
                list.Add(Initialize);
                list.Add(VOID);
                list.Add(BalanceInquiryTransaction);
                list.Add(Restart);
                list.Add(TransactionStatus);
                return list;
            }

            /// <summary>
            /// Request codes searched, in this order, by CheckInitialResponse and
            /// CheckAuthorizationResponse. It is a wider set than the one CheckForIntialRequests
            /// checks, adding for example Logon, CloseBatchTransaction, AuditReport and Restart.
            /// </summary>
            public static List<TransactionType> GetIntialRequests()
            {
                var list = new List<TransactionType>();
                list.Add(Purchase);
                list.Add(Refund);
                list.Add(Logon);
                list.Add(Completion);
                list.Add(Authorization);
                list.Add(CashAdvanceTransaction);
                list.Add(NormalOfflineSaleTransaction);
                list.Add(EnhanceRefundTransaction);
                list.Add(ReversalOfRefundTransaction);
                list.Add(InstalmentSaleTransaction);
                list.Add(SpecialServicesTransaction);
                list.Add(CloseBatchTransaction);
                list.Add(LogoffTransaction);
                list.Add(ReceiptReprintLastTransaction);
                list.Add(ReceiptReprintTransactionByInvoiceNumber);
                list.Add(LoyaltyBalanceInquiryTransaction);
                list.Add(LoyaltyRedemptionTransaction);
                list.Add(LoyaltyRefundRedemptionTransaction);
                list.Add(ReturnTerminalSettings);
                list.Add(AuditReport);
                list.Add(SummaryReport);
                list.Add(Initialize);
                list.Add(VOID);
                list.Add(BalanceInquiryTransaction);
                list.Add(Restart);
                list.Add(TransactionStatus);
                return list;
            }

            /// <summary>
            /// Answers by Id whether the transaction is one of twelve types: purchase, refund,
            /// completion, authorization, cash advance, offline sale, enhance refund, reversal of
            /// refund, instalment, special services, and the two loyalty redemption types. Example:
            /// 1 (Purchase) gives true; 6 (Logon), 18 (LoyaltyBalanceInquiryTransaction) and any
            /// unknown Id give false. The list is rebuilt on every call.
            /// </summary>
            public static Boolean CheckForIntialRequests(Int32 TransactionId)
            {
                var list = new List<TransactionType>();
                list.Add(Purchase);
                list.Add(Refund);
                list.Add(Completion);
                list.Add(Authorization);
                list.Add(CashAdvanceTransaction);
                list.Add(NormalOfflineSaleTransaction);
                list.Add(EnhanceRefundTransaction);
                list.Add(ReversalOfRefundTransaction);
                list.Add(InstalmentSaleTransaction);
                list.Add(SpecialServicesTransaction);
                list.Add(LoyaltyRedemptionTransaction);
                list.Add(LoyaltyRefundRedemptionTransaction);

                if (list.Any(x => x.id == TransactionId))
                {
                    return true;
                }
                return false;
            }

            /// <summary>
            /// The three codes CheckCardResponse looks for: swiped, chip inserted and waved.
            /// </summary>
            public static List<TransactionType> GetCardStatuses()
            {
                var list = new List<TransactionType>();
                list.Add(CardSwiped);
                list.Add(ChipCardInserted);
                list.Add(CardWaved);
                return list;
            }

            /// <summary>
            /// The eight status codes CheckTransactionResponse looks for, including
            /// TransactionCancelledbyUser and the PIN timeout and card and host decline codes,
            /// which no other list here contains.
            /// </summary>
            public static List<TransactionType> GetTransactionStatuses()
            {
                var list = new List<TransactionType>();
                list.Add(NoPhoneLine);
                list.Add(TerminalNotLogged);
                list.Add(TransactionTimeout);
                list.Add(Declined);
                list.Add(TransactionCancelledbyUser);
                list.Add(TransactionTimeOutOnPinEntry);
                list.Add(TransactionDeclineByCard);
                list.Add(TransactionDeclineByHost);
                return list;
            }

            public static Int32 CheckInitialResponse(String response)
            {
                var FullTransactionResponses = GetIntialRequests();

                foreach (var item in FullTransactionResponses)
                {

                    if (response.Contains(item.ascii + "\u001C11"))
                    {
                        return item.Id;
                    }
                }
                // 0 is not the Id of any TransactionType, so it stands for no match.
                return 0;
            }
            public static bool CheckCardResponse(String response)
            {
                var FullTransactionResponses = GetCardStatuses();

                foreach (var item in FullTransactionResponses)
                {

                    if (response.Contains(item.ascii) && response.Contains("\u001C80"))
                    {
                        return true;
                    }
                }
                return false;
            }

            public static bool CheckTransactionResponse(String response)
            {
                var FullTransactionResponses = GetTransactionStatuses();

                foreach (var item in FullTransactionResponses)
                {

                    if (response.Contains(item.ascii) && response.Contains("\u001C90"))
                    {
                        return true;
                    }
                }
                return false;
            }

            public static bool CheckReturnSettingsResponse(String response)
            {
                if (response.Contains(ReturnTerminalSettings.ascii) && response.Contains("\u001C21"))
                {
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Like CheckInitialResponse, but the code must be directly followed by a field
            /// separator and "12". It returns only yes or no, not which request matched.
            /// </summary>
            public static bool CheckAuthorizationResponse(String response)
            {
                var FullTransactionResponses = GetIntialRequests();

                foreach (var item in FullTransactionResponses)
                {

                    if (response.Contains(item.ascii + "\u001C12"))
                    {
                        return true;
                    }
                }
                return false;
            }

            public static bool CheckReceiptDataResponse(String response)
            {
                if (response.Contains("\u0002") && response.Contains("R1") && response.Contains("\u001C"))
                {
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Same three-part test as CheckReceiptDataResponse, with "E1" in place of "R1"; a
            /// response holding both markers passes both checks.
            /// </summary>
            public static bool CheckEndOfECRCommunicationResponse(string response)
            {
                if (response.Contains("\u0002") && response.Contains("E1") && response.Contains("\u001C"))
                {
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Same three-part test, keyed on the text "IM".
            /// </summary>
            public static bool CheckIntermediateMessageResponse(string response)
            {
                if (response.Contains("\u0002") && response.Contains("IM") && response.Contains("\u001C"))
                {
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Maps an Id to its three-letter code by scanning GetAll, and returns the Logon code
            /// "LOG" when no entry has that Id. Example: 2 gives "REF"; 99 gives "LOG".
            /// </summary>
            public static string GetById(Int32 id)
            {
                var values = GetAll();

                foreach (var value in values)
                {
                    if (value.Id == id)
                        return value.ascii;
                }
                return Logon.ascii;
            }

        }
        #endregion

        #region Communication Control Enumeration
        /// <summary>
        /// ASCII control characters that frame and acknowledge messages. Value holds the character
        /// itself and Name a printable tag such as "&lt;FS&gt;".
        /// </summary>
        public sealed class CommunicationControl
        {
            private readonly Int32 id;
            private readonly String value;
            private readonly String name;
            public Int32 Id { get { return id; } }
            public String Value { get { return value; } }
            public String Name { get { return name; } }
            public static CommunicationControl StartOfText
            {
                get { return new CommunicationControl(1, "\u0002", "<STX>"); }
            }
            public static CommunicationControl EndOfText
            {
                get { return new CommunicationControl(2, "\u0003", "<ETX>"); }
            }
            public static CommunicationControl FieldSeparator
            {
                get { return new CommunicationControl(3, "\u001C", "<FS>"); }
            }
            public static CommunicationControl UnitSeparator
            {
                get { return new CommunicationControl(4, "\u001F", "<US>"); }
            }
            public static CommunicationControl PositiveAcknowledgement
            {
                get { return new CommunicationControl(5, "\u0006", "<ACK>"); }
            }
            public static CommunicationControl NegativeAcknowledgement
            {
                get { return new CommunicationControl(6, "\u0015", "<NAK>"); }
            }
            /// <summary>
            /// Holds the literal two-character text "13" rather than a control character.
            /// </summary>
            public static CommunicationControl Message13
            {
                get { return new CommunicationControl(4, "13", "13"); }
            }
            private CommunicationControl(int id, String value, String name)
            {
                this.value = value;
                this.name = name;
                this.id = id;
            }
            /// <summary>
            /// The six control characters; Message13 is not part of this list.
            /// </summary>
            public static List<CommunicationControl> GetAll()
            {
                var list = new List<CommunicationControl>();
                list.Add(StartOfText);
                list.Add(EndOfText);
                list.Add(FieldSeparator);
                list.Add(UnitSeparator);
                list.Add(PositiveAcknowledgement);
                list.Add(NegativeAcknowledgement);
                return list;
            }

            public static Boolean CheckForNegativeAcknowledgement(String response)
            {
                if (response.Contains(NegativeAcknowledgement.Value))
                {
                    return true;
                }
                return false;
            }
        }
        #endregion

        #region Error Types Enumeration
        /// <summary>
        /// Maps terminal error text to a message. Value is a comma-separated list of a phrase and a
        /// three-letter code, and finding either one in a response selects Message.
        /// </summary>
        public sealed class ErrorType
        {
            private readonly Int32 id;
            private readonly String value;
            private readonly String message;
            public Int32 Id { get { return id; } }
            public String Value { get { return value; } }
            public String Message { get { return message; } }
            public static ErrorType Cancelled
            {
                get { return new ErrorType(1, "USER CANCELLED", "Error: User cancelled transaction"); }
            }
            public static ErrorType AlreadyLogged
            {
                get { return new ErrorType(2, "ALREADY LOGGED", "Error: User is already logged on"); }
            }
            public static ErrorType Phoneline
            {
                // Example: a response containing either "PHONE LINE" or "NPL" selects this entry.
                get { return new ErrorType(3, "PHONE LINE,NPL", "Error: No Phone Line"); }
            }
            public static ErrorType CardTimeout
            {
                get { return new ErrorType(4, "CARD TIMEOUT,CTO", "Error: Card Timeout"); }
            }
            public static ErrorType TransactionTimeout
            {
                get { return new ErrorType(5, "TRANSACTION TIMEOUT,TTO", "Error: Transaction Timeout"); }
            }
            public static ErrorType Declined
            {
                get { return new ErrorType(6, "DECLINED,DCL", "Error: Card was declined"); }
            }
            public static ErrorType NotLogged
            {
                get { return new ErrorType(7, "NOT LOGGED,TNL", "Error: Not Logged On"); }
            }
            public static ErrorType SignatureCard
            {
                get { return new ErrorType(8, "SIGNATURE CARD,SCP", "Error: Not Logged On"); }
            }
            public static ErrorType TransactionNotFound
            {
                get { return new ErrorType(9, "TRANSACTION NOT FOUND,TNF", "Error: TRANS NOT FOUND"); }
            }
            public static ErrorType ReversalTransactionClear
            {
                get { return new ErrorType(10, "REVERSAL TRANSACTION CLEAR,RTC", "Error: REVERSAL"); }
            }

            public static ErrorType ReversalTransactionDecline
            {
                get { return new ErrorType(11, "REVERSAL TRANSACTION DECLINED,RTD", "Error: REVERSAL DECLINED"); }
            }

            public static ErrorType NoInvoiceToReprint
            {
                get { return new ErrorType(12, "NO INVOICE TO REPRINT,NIF", "Error: NO INVOICE FOUND"); }
            }

            /// <summary>
            /// In this and several later Values, a space sits before the comma, so after Split the
            /// phrase keeps a trailing space. "CANCELLED BY USER " only matches when a space
            /// follows it in the response; the code after the comma is unaffected.
            /// </summary>
            public static ErrorType TransactionCancelledByUser
            {
                get { return new ErrorType(13, "CANCELLED BY USER ,UCT", "Error: USER CANCELLED"); }
            }
            public static ErrorType TransactionTimeOutOnPinEntry
            {
                get { return new ErrorType(14, "PIN ENTRY TIMEOUT ,PST", "Error: PIN ENTRY TIMEOUT"); }
            }
            public static ErrorType TransactionTimeOutOnCardEntry
            {
                get { return new ErrorType(15, "CARD ENTRY TIMEOUT ,CST", "Error: CARD ENTRY TIMEOUT"); }
            }
            public static ErrorType CardReadError
            {
                get { return new ErrorType(16, "CARD READ ERROR ,CRE", "Error: CARD READ ERROR"); }
            }
            public static ErrorType TransactionDeclineByCard
            {
                get { return new ErrorType(17, "TRANSACTION DECLINE BY CARD ,DBC", "Error: TRANSACTION DECLINE BY CARD"); }
            }
            public static ErrorType TransactionDeclineByHost
            {
                get { return new ErrorType(18, "TRANSACTION DECLINE BY HOST ,DBH", "Error: TRANSACTION DECLINE BY HOST"); }
            }
            public static ErrorType NoBatchAvailable
            {
                get { return new ErrorType(19, "NO BATCH AVAILABLE ,NBT", "Error: NO BATCH AVAILABLE"); }
            }
            public static ErrorType TransactionNotEnable
            {
                get { return new ErrorType(20, "TRANSACTION NOT ENABLE ,TNE", "Error: TRANSACTION NOT ENABLE"); }
            }
            /// <summary>
            /// The phrase is mixed case and matching is case-sensitive, so "OUT OF PAPER" does not
            /// match the phrase, though "OOP" in the same response still selects this entry.
            /// </summary>
            public static ErrorType TerminalOutOfPaper
            {
                get { return new ErrorType(21, "Out of paper ,OOP", "Error: Termial Out of Paper"); }
            }
            public static ErrorType TerminalRestarted
            {
                get { return new ErrorType(22, "Terminal Restarted ,TRS", "Termial Restarted"); }
            }
            public static ErrorType TransactionApproved
            {
                get { return new ErrorType(22, "Transaction Approved ,TXA", "Transaction Approved"); }
            }
            public static ErrorType TransactionDecline
            {
                get { return new ErrorType(22, "Transaction Decline ,TXD", "Transaction Decline"); }
            }
            public static ErrorType TransactionWillReversed
            {
                get { return new ErrorType(22, "Transaction Will Reversed ,TWR", "Transaction Will Reversed"); }
            }
            private ErrorType(int id, String value, String message)
            {
                this.value = value;
                this.message = message;
                this.id = id;
            }
            /// <summary>
            /// The order of this list is the priority CheckForErrors uses: when a response contains
            /// text from several entries, the earlier entry wins.
            /// </summary>
            public static List<ErrorType> GetAll()
            {
                var list = new List<ErrorType>();
                list.Add(Cancelled);
                list.Add(AlreadyLogged);
                list.Add(Phoneline);
                list.Add(CardTimeout);
                list.Add(TransactionTimeout);
                list.Add(Declined);
                list.Add(NotLogged);
                list.Add(SignatureCard);
                list.Add(TransactionNotFound);
                list.Add(ReversalTransactionClear);
                list.Add(ReversalTransactionDecline);
                list.Add(NoInvoiceToReprint);
                list.Add(TransactionCancelledByUser);
                list.Add(TransactionTimeOutOnPinEntry);
                list.Add(TransactionTimeOutOnCardEntry);
                list.Add(CardReadError);
                list.Add(TransactionDeclineByCard);
                list.Add(TransactionDeclineByHost);
                list.Add(NoBatchAvailable);
                list.Add(TransactionNotEnable);
                list.Add(TerminalOutOfPaper);
                list.Add(TerminalRestarted);
                list.Add(TransactionApproved);
                list.Add(TransactionDecline);
                list.Add(TransactionWillReversed);
                return list;
            }

            /// <summary>
            /// Splits each Value on commas and returns the Message of the first entry whose phrase
            /// or code occurs anywhere in the response. Example: a response containing "TNL" passes
            /// the six earlier entries without a hit and returns "Error: Not Logged On".
            /// </summary>
            public static String CheckForErrors(String response)
            {
                var Errors = GetAll();

                foreach (var item in Errors)
                {
                    var responseCodes = item.Value.Split(',').ToList();

                    foreach (var responseCode in responseCodes)
                    {
                        if (response.Contains(responseCode))
                        {
                            return item.Message;
                        }
                    }
                }
                // With no match, the response itself is returned unchanged, so the result is
                // either a known message or the raw text.
                return response;
            }
        }
        #endregion
    }
}
#endregion
