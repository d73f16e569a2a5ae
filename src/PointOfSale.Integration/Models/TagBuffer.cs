/*
 * Defines plain data holders for terminal messages and commands, and SetDefaultValues is the only
 * logic among them. TagBuffer keeps one string per response tag, IntermediateMessageModel holds a
 * title with four lines of text, and BankModel holds a flattened result with a Success flag.
 * CommandModel carries request fields as strings, and SetDefaultValues fills any blank ones before
 * the command is used. Nothing here parses or formats these values, so their widths and formats
 * are not checked here.
 */
using System;
using System.Linq;
using Ideal.PointOfSale.Integration.Helpers;

namespace Ideal.PointOfSale.Integration.Models
{
    /// <summary>
    /// Every property is a string that stays null until set, including numeric, date and flag
    /// values such as TAG_RESULT and TAG_TRANSACTION_VERIFIED_BY_PIN, so readers must parse them
    /// and check for null.
    /// </summary>
    public class TagBuffer
    {
        public String TAG_RESULT { get; set; }//Contains txn status: 0= approved; 1=declined; 2=connection error; 3=system error
		public String TAG_HOST_RSP_CODE { get; set; } //Host rspcode
        public String TAG_AUTHORIZATION_NO { get; set; }//Authorization number
		public String TAG_ECR_NUMBER { get; set; }//From application
        public String TAG_AMOUNT { get; set; }//Amount as inav12 format (OMR)
        public String TAG_PAN { get; set; }//Card pan
        public String TAG_EXPIRATION_DATE { get; set; }//Card expiry
        public String TAG_ISSUER_NAME { get; set; }//Issuer name
        public String TAG_TID { get; set; }//Virtual terminal id
        public String TAG_DATE { get; set; }//Transaction date DDMMYY
        public String TAG_TIME { get; set; }//Transaction time hhmmss
        public String TAG_TXN_SEQ_NO { get; set; }//Unique seq number
        public String TAG_CURRENCY_ID { get; set; }//3-character currency code as specified in ISO 4217. 
		public String TAG_TRANSACTION_VERIFIED_BY_PIN { get; set; }//1=PIN verified, 0=PIN not verified
        public String TAG_CARD_READING_METHOD { get; set; }//Msr report or emv iccsn
        public String TAG_INVOICE_NUMBER { get; set; }//OMNET Transaction number
        public String TAG_RETRY_COUNTER { get; set; }//To track ECR Retry attempts
        public String TAG_ECR_UNIQUE_TXN_ID { get; set; }//De124. From application
        public String TAG_HOST_TRACE_NUMBER { get; set; }//Trace number
        public String TAG_SUPERVISOR_PASSWORD { get; set; }//Received from application
        public String TAG_ORG_TXN_DATE { get; set; }//De15,13. From application
        public String TAG_ORG_TXN_TIME { get; set; }//De15,14. From application
        //Loyalty tags
        public String TAG_TXN_POINTS { get; set; }//LoyaltyPlus txn points
        public String TAG_REMAINING_POINT { get; set; }//N.balance points
        public String TAG_QAR_EQUIVALENT_POINT { get; set; }
        public String TAG_LOY_REFERENCE_NUMBER { get; set; }//Seq number from omnet
        //DCC offer tags
        public String TAG_DCC_FX_ISO_CURR_CODE { get; set; }//De124.09
        public String TAG_DCC_FX_AMT { get; set; }//De124.02
        public String TAG_DCC_DECIMAL_FX_AMT { get; set; }//De124.18
        public String TAG_DCC_EXCHANGE_RATE { get; set; }//De124.14
        public String TAG_DCC_COMMISSION_RATE { get; set; }//De124.15
        public String TAG_DCC_MARKUP_VALUE { get; set; }//De124.27
        public String TAG_DCC_OPT { get; set; }//De124.29
        //EMV data tags
        public String TAG_ICC_TVR { get; set; }//De55, tag 95
        public String TAG_ICC_CID { get; set; }//De55, tag 9f27
        public String TAG_ICC_AC { get; set; }//De55, tag 9f26
        public String TAG_ICC_AID { get; set; }//De55, tag4f
        public String TAG_ACQUIRER_TID { get; set; }//De41
        //Status parameters
        public String TAG_POS_TERMINAL_MODEL { get; set; }
        public String TAG_TERMINAL_SERIAL_NUMBER { get; set; }
        public String TAG_POS_APPLICATION_VERSION { get; set; }
        public String TAG_LAST_TXN_SEQ_NO { get; set; }
        public String TAG_LAST_TXN_STATUS { get; set; }
        public String TAG_EXTERNAL_PINPAD { get; set; }
        public String TAG_PRE_DIAL_ENABLED { get; set; }
        public String TAG_PROFILE_VERSION { get; set; }
        public String TAG_BATCH_EMPTY { get; set; }
        public String TAG_CONNECTION_TYPE { get; set; }
        public String TAG_LOYALTY_ENABLED { get; set; }
        public String TAG_INST_TENOR { get; set; }//De63
        public String TAG_INST_AMOUNT { get; set; }//De63
        public String TAG_SVC_REF { get; set; }//De132
        public String TAG_LOGGED_ON_STATUS { get; set; }
        public String TAG_MERCHANT_ID { get; set; }//De42

        public String TAG_VERIFIED_BY_SIGNATURE { get; set; }//1=Signature verified, 0= Signature not verified
        public String TAG_HOST_TEXT { get; set; }//De48 response
        public String TAG_TXN_TYPE { get; set; }
    }
    /// <summary>
    /// A title plus four text lines, all strings with no length limits enforced here.
    /// </summary>
    public class IntermediateMessageModel
    {
        public String Title { get; set; }
        public String Line1 { get; set; }
        public String Line2 { get; set; }
        public String Line3 { get; set; }
        public String Line4 { get; set; }
    }
    /// <summary>
    /// A result summary in which every field except Success is a string, so amounts and dates keep
    /// whatever text was stored in them.
    /// </summary>
    public class BankModel
    {
        public string Message { get; set; }
        public string TransactionDate { get; set; }
        public string TransactionType { get; set; }
        public string Amount { get; set; }
        public string CardNumber { get; set; }
        public string SequenceNumber { get; set; }
        public string AuthorizationNumber { get; set; }
        public string TerminalID { get; set; }
        /// <summary>
        /// The only typed flag in this model; all other fields are free text.
        /// </summary>
        public bool Success { get; set; }
    }
    /// <summary>
    /// Request fields set by a caller; text fields left null or empty can be filled with fixed
    /// defaults by SetDefaultValues.
    /// </summary>
    public class CommandModel
    {
        public int TransactionTypeId { get; set; }
        public string CurrencyCode { get; set; }
        public string MessageType { get; set; }
        public string Amount { get; set; }
        public string AuthorizationNumber { get; set; }
        public string ECRNumber { get; set; }
        public string CardNumber { get; set; }
        public string CardExpiryDate { get; set; }
        public string SpareField { get; set; }
        public string AdditionalDataBitmap { get; set; }
        public string AdditionalDataField { get; set; }
        public string OriginalSequenceNumber { get; set; }
        public string OriginalAmount { get; set; }
        public string OriginalDate { get; set; }
        public string InstallmentAndServices { get; set; }
        /// <summary>
        /// Nullable and never touched by SetDefaultValues, so it stays null unless the caller sets
        /// it.
        /// </summary>
        public float? WaitTime { get; set; }
        /// <summary>
        /// Changes the given instance in place and returns that same object, so the caller's
        /// reference and the return value are the same; a null argument throws. Each check fills a
        /// field only when it is null or empty (or, for the id, zero or negative), so values the
        /// caller set are never overwritten.
        /// </summary>
        public static CommandModel SetDefaultValues(CommandModel commandModel)
        {
            // Zero is the int default, so a model that never set an id becomes a logon command.
            if (commandModel.TransactionTypeId <= 0)
                commandModel.TransactionTypeId = Enumerations.TransactionType.Logon.Id;
            if (String.IsNullOrEmpty(commandModel.CurrencyCode))
                commandModel.CurrencyCode = "634";
            if (String.IsNullOrEmpty(commandModel.MessageType))
                commandModel.MessageType = "10";
            // This only turns null into an empty string; an empty amount stays empty.
            if (String.IsNullOrEmpty(commandModel.Amount))
                commandModel.Amount = "";
            // Card number and expiry get fixed filler values rather than spaces.
            if (String.IsNullOrEmpty(commandModel.CardNumber))
                commandModel.CardNumber = "FFFFFFFFFFFFFFFFFFFFF";
            if (String.IsNullOrEmpty(commandModel.CardExpiryDate))
                commandModel.CardExpiryDate = "0000";
            // Several blank fields get all-space strings rather than empty ones, and the original
            // sequence number, amount, date and installment fields below do the same.
            if (String.IsNullOrEmpty(commandModel.AuthorizationNumber))
                commandModel.AuthorizationNumber = "      ";
            if (String.IsNullOrEmpty(commandModel.SpareField))
                commandModel.SpareField = "   ";
            if (String.IsNullOrEmpty(commandModel.AdditionalDataBitmap))
                commandModel.AdditionalDataBitmap = "18";
            if (String.IsNullOrEmpty(commandModel.AdditionalDataField))
                commandModel.AdditionalDataField = "UNIQETXNID1";
            if (String.IsNullOrEmpty(commandModel.OriginalSequenceNumber))
                commandModel.OriginalSequenceNumber = "          ";
            if (String.IsNullOrEmpty(commandModel.OriginalAmount))
                commandModel.OriginalAmount = "            ";
            if (String.IsNullOrEmpty(commandModel.OriginalDate))
                commandModel.OriginalDate = "      ";
            if (String.IsNullOrEmpty(commandModel.InstallmentAndServices))
                commandModel.InstallmentAndServices = "  ";
            // Each check touches one field only, so the order of these checks does not change the
            // result.
            if (String.IsNullOrEmpty(commandModel.ECRNumber))
                commandModel.ECRNumber = "99";

            return commandModel;
        }
    }
}
