/*
 * Interface with one method that returns a receipt as a Base64-encoded string.
 */
namespace Swrve.IAP
{
    public interface IapReceipt
    {
        string GetBase64EncodedReceipt();
    }
}
