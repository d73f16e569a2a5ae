/*
 * Callback signatures that pass strings to subscribers: debug text, display text, receipt data,
 * and an intermediate message made of a title and four lines.
 */
namespace Ideal.PointOfSale.Integration
{
    public delegate void DebugMessageReceived(string message);
    public delegate void DisplayMessageChanged(string message);
    public delegate void IntermediateMessageReceived(string title, string line1, string line2, string line3, string line4);
    public delegate void ReceiptDataReceived(string data);
}
