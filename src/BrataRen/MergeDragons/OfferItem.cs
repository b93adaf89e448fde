/*
 * Plain data for one offered entry: item id, item type and amount. The parameterless constructor
 * leaves a null id and an amount of 0.
 */
namespace BrataRen.MergeDragons
{
    public class OfferItem
    {
        public string ItemId;
        public OfferItemType Type;
        public int Amount;

        public OfferItem()
        {
        }

        public OfferItem(string i_bundleItemID, OfferItemType i_type, int i_amount = 0)
        {
            this.ItemId = i_bundleItemID;
            this.Type = i_type;
            this.Amount = i_amount;
        }
    }
}
