/// <summary>
/// Shop state: the charm discount (percent of the price paid at a charm level above 0) and the
/// trial card (item 900005) with its expiry date, as the backpack reports it.
/// </summary>
public class ShopManager : StateManager<ShopManager>
{
    public int charmLevel;
    public int charmDiscount = 100;
    public bool experience;
    public string expiryDate = string.Empty;
}
