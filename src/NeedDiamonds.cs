using UnityEngine.UI;

public class NeedDiamonds : PopupUI
{
    public static NeedDiamonds instance;
    public Text priceText;

    public int price;
    public VIDEOREWARD reward;
    public string itemName;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        priceText.text = price.ToString();
    }

    public void Video_Click()
    {
        SoundManager.instance.PlayGameButton();
        AdsManager.instance.ShowRewardAds(reward, itemName, null, true);
        base.Close();
    }

    // The continue screen waits for the popup (its countdown is stopped): hand back to it.
    public override void Close()
    {
        base.Close();
        if (reward == VIDEOREWARD.CONTINUE)
            UIController.ui.continueui.GetComponent<ContinueUI>().EndWaitPay();
    }
}
