// Plain stand-in of the Unibill billing SDK: a product the game offers, as given to Initialise.
namespace Unibill
{
    public class ProductDefinition
    {
        public string PlatformSpecificId { get; private set; }

        public ProductDefinition(string platformSpecificId, PurchaseType type)
        {
            PlatformSpecificId = platformSpecificId;
        }
    }
}
