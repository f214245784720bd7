/// <summary>
/// Handles completed shop purchases: package 1 grants no-ads, and packages 2 to 5 add
/// packDiamonds[package - 2], e.g. package 4 adds 400.
/// </summary>
public class Shop : PopupUI
{
    public static Shop instance;

    // Diamonds of the packs 2..5 (as Configuration.AddExMoney grants them).
    static int[] packDiamonds = { 120, 250, 400, 800 };

    void Awake()
    {
        instance = this;
    }

    public static void CompletedPurchase(int package)
    {
        if (package == 1)
        {
            Configuration.instance.AddNoAds();
        }
        else
        {
            TopBar.instance.UpdateDiamond(packDiamonds[package - 2]);
        }
    }
}
