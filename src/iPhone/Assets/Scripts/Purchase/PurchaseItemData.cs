public class PurchaseItemData
{
    public string Id;
    public string Name;
    public int Index;
    public int Quantity;
    public float Price;
}
