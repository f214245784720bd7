/*
 * Runs the continue offer after a failed song. When enabled, it prices the continue from remote
 * config and the replay count, chooses the video and diamond buttons from the Reborn_Options
 * setting, and starts a countdown coroutine kept in ie. Paying diamonds resumes the game through
 * GameController and hides the panel. Running out of time, or tapping the overlay enough, calls
 * Cancel, which shows the game-over panel. Each choice path stops ie, so the countdown cannot
 * cancel after the player has already chosen.
 */
using Facebook.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ContinueUI : MonoBehaviour
{
    public GameObject continueVideoButton;
    public GameObject continueButtonDiamond;
    public GameObject continueButtonDiamond2;
    public Text[] priceText;

    /// <summary>
    /// Recomputed by GetContinuePrice on every enable; the initial 20 only matters before the first
    /// enable.
    /// </summary>
    int continuePrice = 20;
    public Text countDownText;
    float countDownTime = 3;
    public Image countDownImg;
    /// <summary>
    /// Holds the running CountDown, so button handlers, Cancel and a re-enable can all stop it.
    /// </summary>
    public IEnumerator ie;
    public Text continueText;
    /// <summary>
    /// Captured in Awake so the diamond button can be moved back after the "1:0" layout has put it
    /// at the video button's position.
    /// </summary>
    Vector3 continueButtonDiamondPos;
    public GameObject effectRunning;

    /// <summary>
    /// Lets the "1:3" option offer diamonds only until one diamond continue has been bought; it is
    /// cleared only when replayCount is 0.
    /// </summary>
    bool alreadyUseDiamond;

    void Awake()
    {
        if(continueButtonDiamond != null)
            continueButtonDiamondPos = continueButtonDiamond.transform.localPosition;
    }

    public void ButtonVideo_Click()
    {
        AdsManager.instance.ShowRewardAds(VIDEOREWARD.CONTINUE, Spawner.s.song.name, null, true);
        AnalyticHelper.FireEvent(FIRE_EVENT.EVENT_SONG_CONTINUE, new Dictionary<string, object> { { "Type", "Video" } });
        if (ie != null)
            StopCoroutine(ie);
    }

    /// <summary>
    /// Uses whichever offer is visible: diamonds when the diamond button is active, otherwise the
    /// rewarded video.
    /// </summary>
    public void ContinueButton_Click()
    {
        if (continueButtonDiamond.activeSelf)
        {
            ButtonDiamond_Click();
        }
        else
        {
            ButtonVideo_Click();
        }
    }

    public void ButtonDiamond_Click()
    {
        // On success the cost is taken through TopBar.UpdateDiamond with a negative amount. When
        // diamonds are short, the need-more prompt opens, and the countdown stops in both cases.
        if (CoreData.instance.GetDiamonds() >= continuePrice)
        {
            GameController.controller.GameContinue(SONG_PLAY_COST.Diamonds);
            TopBar.instance.UpdateDiamond(-continuePrice, Income_Type.NONE);
            alreadyUseDiamond = true;
            AnalyticHelper.FireEvent(FIRE_EVENT.EVENT_SONG_CONTINUE, new Dictionary<string, object> { { "Type", "Diamond" } });
            UIController.ui.continueui.SetActive(false);
        }
        else
        {
            Util.ShowNeedMore(continuePrice, VIDEOREWARD.CONTINUE, null);
        }

        
        if (ie != null)
            StopCoroutine(ie);
    }

    /// <summary>
    /// Same purchase as ButtonDiamond_Click, but when diamonds are short it goes straight to Cancel
    /// instead of prompting.
    /// </summary>
    public void EndWaitPay()
    {
        if (CoreData.instance.GetDiamonds() >= continuePrice)
        {
            GameController.controller.GameContinue(SONG_PLAY_COST.Diamonds);
            TopBar.instance.UpdateDiamond(-continuePrice, Income_Type.NONE);
            alreadyUseDiamond = true;
            AnalyticHelper.FireEvent(FIRE_EVENT.EVENT_SONG_CONTINUE, new Dictionary<string, object> { { "Type", "Diamond" } });
            UIController.ui.continueui.SetActive(false);
        }
        else
        {
            Cancel();
        }

    }

    void OnEnable()
    {
        AnalyticHelper.instance.SetCurrentLocation(LOCATION_NAME.CONTINUE_GAME, false);

        TopBar.instance.ToggleScore(false);

        if (GameController.controller.replayCount == 0)
            alreadyUseDiamond = false;

        continuePrice = GetContinuePrice();
        // Both price labels are optional, and the second mirrors the first; for example, a price
        // of 30 shows "-30" on both.
        if (priceText.Length > 0) {
            priceText[0].text = "-" + continuePrice;
        }
        if (priceText.Length > 1) {
            priceText[1].text = priceText[0].text;
        }

        // Without a second diamond button, this puts the first one back at its original position
        // in case an earlier showing moved it.
        if (continueButtonDiamond2 == null)
        {
            continueButtonDiamond.transform.localPosition = continueButtonDiamondPos;
        }
        else {
            continueButtonDiamond2.SetActive(false);
        }

        if (Configuration.instance.isNoAds)
            RemoteCfg.instance.RemoteDict[RemoteCfg.Key.Reborn_Options] = "1:0";//nếu không có ads thì mặc định là 1:0

        string option = RemoteCfg.GetString(RemoteCfg.Key.Reborn_Options);
        // "1:1" shows video and diamonds. "0:1" shows video only. "1:0" shows diamonds alone when
        // affordable and otherwise video only. "1:3" acts like "1:1" until a diamond continue has
        // been used. Any other value always shows video and adds diamonds only when affordable.
        switch (option)
        {
            case "1:1":
                continueVideoButton.SetActive(true);
                if (continueButtonDiamond2 != null)
                {
                    continueButtonDiamond.SetActive(false);
                    continueButtonDiamond2.SetActive(true);
                }
                else
                    continueButtonDiamond.SetActive(true);
                break;

            case "0:1":
                continueVideoButton.SetActive(true);
                continueButtonDiamond.SetActive(false);
                break;

            case "1:0":
                if (CoreData.instance.GetDiamonds() >= continuePrice)
                {
                    continueVideoButton.SetActive(false);
                    continueButtonDiamond.SetActive(true);
                    if (continueButtonDiamond2 == null)
                    {
                        continueButtonDiamond.transform.localPosition = continueVideoButton.transform.localPosition;
                    }
                }
                else
                {
                    continueVideoButton.SetActive(true);
                    continueButtonDiamond.SetActive(false);
                }
                break;

            case "1:3":
                if (!alreadyUseDiamond) {
                    continueVideoButton.SetActive(true);
                    if (continueButtonDiamond2 != null)
                    {
                        continueButtonDiamond.SetActive(false);
                        continueButtonDiamond2.SetActive(true);
                    }
                    else
                        continueButtonDiamond.SetActive(true);
                }
                else
                {
                    continueVideoButton.SetActive(true);
                    continueButtonDiamond.SetActive(false);
                }
                break;

            default:
                if (CoreData.instance.GetDiamonds() >= continuePrice)
                {
                    continueVideoButton.SetActive(true);
                    if (continueButtonDiamond2 != null)
                    {
                        continueButtonDiamond.SetActive(false);
                        continueButtonDiamond2.SetActive(true);
                    }
                    else
                        continueButtonDiamond.SetActive(true);
                }
                else
                {
                    continueVideoButton.SetActive(true);
                    continueButtonDiamond.SetActive(false);
                }
                break;
        }

        // Stops a countdown left from the previous showing before starting a fresh one.
        if (ie != null)
            StopCoroutine(ie);

        ie = CountDown();
        StartCoroutine(ie);

        if (continueText != null)
        {
            int bestScore = CoreData.GetBestScore(CoreData.instance.GetCurrentSong().path);
            // Below the song's best score, the text shows the gap; for example, a best of 500 and
            // a score of 420 put a highlighted 80 into the "{0}" slot.
            if (bestScore > GameController.controller.score)
            {
                int needMoreScore = bestScore - GameController.controller.score;
                continueText.text = LocalizationManager.instance.GetLocalizedValue("NEED_MORE_SCORE").Replace("{0}", "<size=42><color='#00E031'> " + needMoreScore.ToString() + " </color></size>");
            }
            else
            {
                continueText.text = LocalizationManager.instance.GetLocalizedValue("CONTINUE_TEXT");
            }
        }

        if (countDownImg != null)
        {
            countDownImg.fillAmount = 0;
        }
        if (effectRunning != null)
        {
            effectRunning.transform.localEulerAngles = Vector3.zero;
        }
    }

    /// <summary>
    /// Counts down Reborn_CountDownTime seconds using frame time. With 3 seconds, at 1.5 remaining
    /// the fill is 0.5, the effect is turned 180 degrees about -Z, and the text reads 2. At zero it
    /// shows "0", waits one frame so that text renders, then cancels.
    /// </summary>
    IEnumerator CountDown()
    {
        countDownTime = RemoteCfg.GetInt(RemoteCfg.Key.Reborn_CountDownTime);
        float timeOrigin = countDownTime;
        while (countDownTime >= 0)
        {
            float percent = 1 - countDownTime / timeOrigin;
            if (countDownImg != null)
                countDownImg.fillAmount = 1 - percent;
            if (effectRunning != null)
                effectRunning.transform.localEulerAngles = Vector3.back * percent * 360;
            if (countDownText != null)
                countDownText.text = Mathf.Ceil(countDownTime).ToString();

            countDownTime = countDownTime - Time.deltaTime;

            if (countDownTime <= 0)
            {
                if (countDownText != null)
                    countDownText.text = "0";

                yield return null;

                Cancel();
            }
            yield return null;
        }
    }


    public void Cancel()
    {
        if (ie != null)
            StopCoroutine(ie);

        gameObject.SetActive(false);

        if (Configuration.isAdAvailable())
            Configuration.SetTutorialAdOn();

        UIController.ui.gameover.SetActive(true);

    }

    /// <summary>
    /// Each overlay tap takes one second off the countDownTime shared with CountDown, so the
    /// running countdown shortens too; once the time drops below zero it cancels at once.
    /// </summary>
    public void OverlayCancel()
    {
        countDownTime -= 1;
        if (countDownTime < 0)
        {
            Cancel();
        }
    }


    /// <summary>
    /// No-ads players always pay 20. Otherwise Reborn_Price lists prices by replay count; for
    /// example, "10,20,40" gives 10, then 20, then 40 for every later continue. Without that list
    /// the price is 50.
    /// </summary>
    public int GetContinuePrice()
    {
        if (Configuration.instance.isNoAds)
            return 20;

        int price = 50;
        int[] reborn_prices = RemoteCfg.GetIntArray(RemoteCfg.Key.Reborn_Price, ',', null);
        if (reborn_prices != null)
        {
            if (reborn_prices.Length > GameController.controller.replayCount)
            {
                price = reborn_prices[GameController.controller.replayCount];

            }
            else
            {
                price = reborn_prices[reborn_prices.Length - 1];
            }

        }
        return price;
    }
}
