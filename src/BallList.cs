/*
 * Drives the ball selection screen, where each child of ballContainer is one ball and its child
 * index is its id. When the screen is shown, selection and lock icons are painted from CoreData.
 * Taps go through Click, which stores the tapped id in selectedid, and the unlock actions then
 * work on that last tapped ball. Tapping the already selected ball again starts gameplay.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BallList : MonoBehaviour
{

	public Sprite selected, normal;
	public Sprite lockVideo, lockNormal;
	public GameObject[] balls;
	public GameObject ballContainer;
	
	public GameObject videoBtn, purchaseBtn;
    public GameObject selectedBtn;

    public Text priceText;
    public static BallList instance;

    private int selectedid;

    /// <summary>
    /// Ball indices that unlock through a rewarded video instead of a diamond purchase; they get
    /// the video lock icon and the video button.
    /// </summary>
    public static List<int> videoItems = new List<int> { 6, 7, 10, 15, 20 };
    void Awake() {
		instance = this; 

        // Child order defines the ball ids, so reordering children under ballContainer changes
        // which ball each saved id refers to.
        balls = new GameObject[ballContainer.transform.childCount];
        for (int i = 0; i < ballContainer.transform.childCount; ++i)
        {
            balls[i] = ballContainer.transform.GetChild(i).gameObject;
        }
    }

    void Start() {
        priceText.text = RemoteCfg.GetInt(RemoteCfg.Key.Price_Ball).ToString();
    }

    void OnEnable()
	{
        // Resets the previously highlighted ball before the saved selection is read, so only one
        // ball shows the selected sprite after re-enabling.
        balls[selectedid].GetComponent<Image>().sprite = normal;
        selectedid = CoreData.GetSelectedBall();

        for (int i = 0; i < balls.Length; ++i) {
            if (CoreData.IsOpenBall(i))
            {
                balls[i].transform.Find("Lock").gameObject.SetActive(false);
                if (selectedid == i)
                {
                    balls[i].GetComponent<Image>().sprite = selected;
                }
            }
            else if (videoItems.Contains(i)) {
                balls[i].transform.Find("Lock").GetComponent<Image>().sprite = lockVideo;
            }

            // In admin mode each ball shows its index in its "ID" label.
            if (Configuration.isAdmin())
            {
                balls[i].transform.Find("ID").gameObject.SetActive(true);
                balls[i].transform.Find("ID").GetComponent<Text>().text = i.ToString();
            }
        }
    }


    public void Close() {
        SoundManager.instance.PlayGameButton();
        gameObject.SetActive(false);
        HomeManager.instance.ShowHome();
    }

	/// <summary>
	/// A locked ball shows the video or purchase button. An open ball that is not yet selected
	/// becomes the saved selection. The already selected ball, tapped again, starts gameplay.
	/// </summary>
	public void Click(int id)
	{
        SoundManager.instance.PlaySelect();
        balls[selectedid].GetComponent<Image>().sprite = normal;
        balls[id].GetComponent<Image>().sprite = selected;

        if (!CoreData.IsOpenBall(id))
        {
            selectedBtn.SetActive(false);
            if (videoItems.Contains(id))
            {
                videoBtn.SetActive(true);
                purchaseBtn.SetActive(false);
            }
            else
            {
                videoBtn.SetActive(false);
                purchaseBtn.SetActive(true);
            }
        }
        else if(selectedid != id)
        {
            selectedBtn.SetActive(true);
            videoBtn.SetActive(false);
            purchaseBtn.SetActive(false);
            CoreData.SetSelectedBall(id);
        }
        else
        {
            Util.GoToGamePlay(null);
        }
        // Stored for locked balls too, so UnlockBall and PayDiamonds act on the ball the player
        // tapped last.
        selectedid = id;
    }

    /// <summary>
    /// price goes to CoreData.SetOpenBall; the default 0 applies when no cost is given.
    /// </summary>
    public void UnlockBall(int price = 0)
	{
        balls[selectedid].transform.Find("Lock").gameObject.SetActive(false);
        CoreData.SetOpenBall(selectedid, price, true);
        videoBtn.SetActive(false);
        purchaseBtn.SetActive(false);
        Util.GoToGamePlay(null);
    }

    public void PayDiamonds() {
        if (CoreData.instance.GetDiamonds() >= RemoteCfg.GetInt(RemoteCfg.Key.Price_Ball))
        {
            UnlockBall(RemoteCfg.GetInt(RemoteCfg.Key.Price_Ball));
        }
        else
        {
            Util.ShowNeedMore(RemoteCfg.GetInt(RemoteCfg.Key.Price_Ball), VIDEOREWARD.UNLOCKBALL, null);
        }

    }
    public void PlayVideo() {
        SoundManager.instance.PlayGameButton();
        AdsManager.instance.ShowRewardAds(VIDEOREWARD.UNLOCKBALL, null, null, true);
    }
}
