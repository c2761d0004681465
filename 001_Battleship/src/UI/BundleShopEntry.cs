/*
 * Concrete bundle entry type; the deals tabs match entries by this exact type.
 */
namespace Battleship.UI
{
    public class BundleShopEntry : BestDealsShopEntry
    {
        public BundleShopEntry() 
        {

        }

    }
}
