/*
 * Numeric result codes, with 0 for success and each failure given an explicit, fixed number. The
 * values run from 0 to 27 without a gap; 28 and 29 are left unassigned, and the last two members
 * use 30 and 31. Several names end in the three-letter codes used by Enumerations, such as TTO,
 * TNL, NPL and DCL.
 */
namespace Ideal.PointOfSale.Integration.Helpers
{
    public enum ErrorCode
    {
        OK = 0,
        ERROR_INVALID_PARAMETER = 1,
        ERROR_TTO = 2,
        ERROR_TNL = 3,
        ERROR_NPL = 4,
        ERROR_DCL = 5,
        ERROR_PORT_CONNECTION = 6,
        ERROR_CTO = 7,
        ERROR_SCP = 8,
        ERROR_TNF = 9,
        ERROR_RTC = 10,
        ERROR_RTD = 11,
        ERROR_NIF = 12,
        ERROR_TXN_CANCELLED_BY_USER = 13,
        ERROR_CARD_READ_FAIL = 14,
        ERROR_NOBATCH_AVAILABLE = 15,
        ERROR_TXN_NOT_ENABLE = 16,
        ERROR_TIMEOUT_CARDENTRY = 17,
        ERROR_TIMEOUT_PINENTRY = 18,
        ERROR_TXN_DCCLINE_BY_HOST = 19,
        ERROR_TXN_DCCLINE_BY_CARD = 20,
        ERROR_TIMEOUT_DCCENTRY = 21,
        ERROR_OUT_OF_PAPER = 22,
        ERROR_TERMINAL_RESTARTED = 23,
        ERROR_TXN_APPROVED = 24,
        ERROR_TXN_DECLINE = 25,
        ERROR_TXN_WILL_REVERSED = 26,
        ERROR_TIME_TO_RESTART_TERMINAL = 27,

        ERROR_DEFUALT = 30,
        ERROR_DLL_TIME_OUT = 31,
    }
}
