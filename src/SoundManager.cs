/*
 * Persistent singleton that preloads a fixed set of named sound effects through AudioPlayer and
 * plays them, when sound is on, across four channels in rotation. Effects are pitched at one of
 * two volumes, and all audio is paused or resumed together with the application.
 */
using UnityEngine;
using System;

public class SoundManager : MonoBehaviour
{


    /// <summary>
    /// Cycles through 0–3, so up to four effects can overlap before a channel is reused.
    /// </summary>
    int channel;
    public static SoundManager instance;

	/// <summary>
	/// Each of these names is passed both to AudioPlayer.Load and to Play, so they must match.
	/// </summary>
	string gameButton = "click";
	public string gameCompleted = "gameCompleted";
	public string star = "star";
	public string die = "die";
    public string select = "select";
    public string coins = "coins";
	public string impactExtend = "impactExtend";
	public string buy = "buy";
	public string checkPoint = "checkPoint";
	public string diamond = "diamond";
	/// <summary>
	/// Overwritten on every play, so a value set from outside does not persist.
	/// </summary>
	public float soundVolume = 0.2f;

    // Use this for initialization

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != null)
        {
            Destroy(gameObject);
        }
    }
    void Start()
    {
        // EndLoad is called after every Load. Any exception is only logged, which leaves sounds
        // unloaded without stopping the game.
        try
        {
            AudioPlayer.Load(gameButton);
            AudioPlayer.Load(gameCompleted);
            AudioPlayer.Load(star);
            AudioPlayer.Load(die);
            AudioPlayer.Load(select);
            AudioPlayer.Load(coins);
            AudioPlayer.Load(impactExtend);
            AudioPlayer.Load(buy);
            AudioPlayer.Load(checkPoint);
            AudioPlayer.Load(diamond);
            AudioPlayer.EndLoad();
        }
        catch(Exception ex)
        {
            Debug.Log(ex.ToString());
        }
 
    }
    /// <summary>
    /// Coins play at 0.35 and everything else at 0.2. Example: after playing on channel 3, the
    /// counter wraps back to 0.
    /// </summary>
    public void PlaySingleSound(string type) {

        if (Configuration.instance.SoundIsOn())
        {
            if (type == coins)
            {
                soundVolume = 0.35f;
            }
            else
            {
                soundVolume = 0.2f;
            }
            
            AudioPlayer.Play(channel, type, soundVolume, false);
            channel++;
            if (channel == 4)
			{
                channel = 0;
			}
        }
    }
    public void PlayGameButton()
	{
		PlaySingleSound(gameButton);
	}

	public void PlaySelect(){

		PlaySingleSound(select);
	}
	
	public void PlayGameCompleted()
	{
		PlaySingleSound(gameCompleted);
	}

	public void PlayDie()
	{
		PlaySingleSound(die);
	}

	public void PlayStar()
	{
		PlaySingleSound(star);
	}
	
	public void PlayCheckPoint()
	{
		PlaySingleSound(checkPoint);
	}
	
	public void PlayCollect()
	{
		PlaySingleSound(coins);
	}

	public void PlayCoins(){

		PlaySingleSound(coins);
	}
	
	public void PlayImpactExtend()
	{
		PlaySingleSound(impactExtend);
	}
	
	public void PlayBuy()
	{
		PlaySingleSound(buy);
	}
	
	public void PlayDiamond()
	{
		PlaySingleSound(diamond);
	}

/// <summary>
/// Pausing the app pauses all AudioPlayer output, and resuming restarts it.
/// </summary>
void OnApplicationPause(bool pauseStatus)
    {

        if (pauseStatus)
        {
            AudioPlayer.Pause();

        }
        else
        {
            AudioPlayer.Resume();
        }
    }
}
