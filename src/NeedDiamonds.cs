using UnityEngine.UI;

public class NeedDiamonds : PopupUI
{
    public static NeedDiamonds instance;
    public Text priceText;

    public int price;
    public VIDEOREWARD reward;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        priceText.text = price.ToString();
    }

    // The continue screen waits for the popup (its countdown is stopped): hand back to it.
    public override void Close()
    {
        base.Close();
        if (reward == VIDEOREWARD.CONTINUE)
            UIController.ui.continueui.GetComponent<ContinueUI>().EndWaitPay();
    }
}
