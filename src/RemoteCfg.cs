/*
 * Keeps one persistent store of tunable game values, keyed by the Key enum, that starts from
 * built-in defaults and overrides them with values saved in PlayerPrefs. LoadRemoteConfig fetches
 * from Firebase Remote Config. When the fetch reports success, the fetched values are merged over
 * the store and saved back to PlayerPrefs. Whatever the fetch outcome, EndLoad then runs once to
 * apply the values to song data and ads. Other code reads values through the static Get helpers,
 * which cast to the type of the stored default.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using UnityEngine;
using Firebase.RemoteConfig;
using Facebook.MiniJSON;

public class RemoteCfg : MonoBehaviour
{
	/// <summary>
	/// Enum names are used as text in three places: to match Remote Config keys by Enum.Parse, to
	/// build PlayerPrefs keys, and to join a "Settings" prefix with JSON field names. Renaming a
	/// member breaks its remote matching and orphans its saved value.
	/// </summary>
	public enum Key
	{
		RootPath,
		BallSpeed,
		FingerSensitivity,
		FingerSpeed,
		CammeraFollowSpeed,
		JumpHeight,
		FixLatency,
		UpSpeedMax,
		PushNewSongDate,
		UpSpeedScore,
		Video_LocalSong,
		RateAtPlayCount,
		RateAtScore,
		Unlock_NewChallenge,
		Tutorial_AdsStar,
		Distance_Interval,
		Distance_MinMax1,
		Distance_MinMax2,
		Distance_MinMax3,
		Distance_MinMax4,
		DataVersion,
		LanguageVersion,
		Price_Ball,
		Price_Upload_Song,
		Diamond_Init,
		Diamond_StarBonus,
		Diamond_Video_1st,
		Diamond_Video_Step,
		Diamond_Video_Max,
		Diamond_SpawnRate,
		Diamond_LOGIN_1ST,
		Diamond_SCORE_100,
		Diamond_SCORE_250,
		Diamond_SCORE_500,
		Diamond_SCORE_1000,
		Diamond_STARS_1,
		Diamond_STARS_10,
		Diamond_STARS_ALL,
		Diamond_UNLOCK_SONG_5,
		Diamond_UNLOCK_SONG_10,
		Diamond_UNLOCK_SONG_ALL,
		Diamond_PERFECT_10,
		Diamond_UNLOCK_BALL_5,
		Diamond_UNLOCK_BALL_10,
		Diamond_UNLOCK_BALL_ALL,
		Diamond_RETRY_50,
		Diamond_RETRY_100,
		Diamond_REVIVE_20,
		Diamond_REVIVE_50,
		Diamond_HIGHEST_SCORE,
		Diamond_FB_SHARE,
		Diamond_TWITTER_SHARE,
		DailyGift_Day1,
		DailyGift_Day2,
		DailyGift_Day3,
		DailyGift_Day4,
		DailyGift_Day5,
		Enable_NeonTiles ,
		Enable_Superpowered,
		Enable_MIDI,
		Enable_NoelEvent,
		Noel_Songs,
		Songs_MIDI,
		Songs_BPM,
		Songs_MIDI_Path,
		Songs_BPM_Path,
		Ad_DelayBeforeFirstFS,
		Ad_DelayBetweenFS,
		Ad_MaxGamesBetweenFS,
		Ad_DelayBetweenRVAndFS,
		Ad_Enable_TutorialAd,
		Default_BallID,
		Modify_MidiTime,
		Tile_DeltaSize,
		Tile_Span,
		Tile_PerfectSize,
		Tile_Size,
		Tile_MaxSize,
		Tile_MinSize,
		Tile_Sag,
		Tile_MovingTime,
		Tile_MovingFrequency,
		Tile_MovingMaxNumber,
		Tile_Total,
		Tile_PerfectTrigger,
		Tile_BadTrigger,
		Tile_Enable_MovingNewRule,
		Tile_Enable_SwapFakeTiles,
		Tile_Enable_MovingNewType,
		Tile_Enable_MovingTutorial,
		Tile_EndlessMovingOnly,
		Tile_Segment,
		VideoDiamondAtHome_Enable,
		VideoDiamondAtHome_Segment,
		X2Diamond_Popup,
		X2Diamond_Condition,
		X2Diamond_Segment,
		LuckySpin_Enable,
		LuckySpin_Alway3Stars,
		LuckySpin_MaxSpin,
		LuckySpin_DecreaseProbability,
		LuckySpin_Item1,
		LuckySpin_Item2,
		LuckySpin_Item3,
		LuckySpin_Item4,
		LuckySpin_Segment,
		Reborn_Options,
		Reborn_Price,
		Reborn_MaxReborn,
		Reborn_MinScore,
		Reborn_Segment,
		Reborn_UIStyle,
		Reborn_CountDownTime,
		BannerAd_Enable,
		BannerAd_ExcludeScreen,
		BannerAd_Segment,
		IronSourceSegment,
		NewUserParams,
		Enable_SaleOffIAP,
		Enable_SongInfo

	}

	public static string DataVersion_Local = "4.0";
	public static string LanguageVersion_Local = "2.0";
	public static int ThemePrice = 100;

	/// <summary>
	/// Set by EndLoad after its first full run and checked there, so that the song and ads setup
	/// happens only once.
	/// </summary>
	public static bool loaded = false;
	public static RemoteCfg instance;

	/// <summary>
	/// The runtime type of each default (string, float or int) fixes how that key is saved, loaded
	/// and parsed from remote data. A key missing from this dictionary cannot be merged or read.
	/// </summary>
	public Dictionary<Key, object> RemoteDict;

	/// <summary>
	/// Prepended to every enum name in PlayerPrefs, so BallSpeed is stored as "rc_BallSpeed".
	/// </summary>
	string prefix = "rc_";
	/// <summary>
	/// Set only when a fetched Songs_MIDI_Path differs from the current value. EndLoad reads it to
	/// decide whether to clear cached song data.
	/// </summary>
	bool songPathDataChange = false;

	/// <summary>
	/// Keeps the first instance alive across scenes and destroys any later copies. Because of this,
	/// the static getters always read the first instance's dictionary.
	/// </summary>
	void Awake()
	{
		if (instance == null)
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
			InitRemoteConfig();
		}
		else if (instance != null)
		{
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Rebuilds the defaults and then overlays saved values, so values from the last successful
	/// fetch apply even before a new fetch or without a network connection.
	/// </summary>
	public void InitRemoteConfig()
	{
		RemoteDict = new Dictionary<Key, object>()
		{
			{ Key.RootPath, "http://content.example/" },
			{ Key.BallSpeed, 15f },
			{ Key.FingerSensitivity, 4.1f },
			{ Key.FingerSpeed, 28.5f },
			{ Key.CammeraFollowSpeed, 0.05f },
			{ Key.JumpHeight, 5.3f },
			{ Key.UpSpeedMax, 1.3f },
			{ Key.PushNewSongDate, 2f },
			{ Key.FixLatency, 0f},
			{ Key.Tile_Span, 9f},
			{ Key.Tile_Segment, string.Empty},
			{ Key.Tile_Size, 4.3f},
			{ Key.Tile_MaxSize, 5f},
			{ Key.Tile_MinSize, 2f},
			{ Key.Tile_Sag, 1f},
			{ Key.Tile_MovingTime, 1.2f},
			{ Key.Tile_Total, 6},
			{ Key.Tile_EndlessMovingOnly, 0},
			{ Key.Tile_DeltaSize, 0.2f},
			{ Key.Tile_PerfectSize, 0.45f},
			{ Key.Tile_PerfectTrigger, 6},
			{ Key.Tile_BadTrigger, 6},
			{ Key.Tile_Enable_MovingNewRule, 0},
			{ Key.Tile_Enable_MovingNewType, 0},
			{ Key.Tile_Enable_MovingTutorial, 0},
			{ Key.Tile_Enable_SwapFakeTiles, 0},
			{ Key.Tile_MovingMaxNumber, 10},
			{ Key.Tile_MovingFrequency, 15},
			{ Key.UpSpeedScore, 30},
			{ Key.Video_LocalSong, 1},
			{ Key.Price_Ball, 50 },
			{ Key.Price_Upload_Song, 50 },
			{ Key.Diamond_StarBonus, 1 },
			{ Key.RateAtPlayCount, 5 },
			{ Key.RateAtScore, 200 },
			{ Key.Unlock_NewChallenge, 5 },
			{ Key.Tutorial_AdsStar, 3 },
			{ Key.Distance_Interval, 30},
			{ Key.Distance_MinMax1, "1:2"},
			{ Key.Distance_MinMax2, "1:3"},
			{ Key.Distance_MinMax3, "1:4"},
			{ Key.Distance_MinMax4, "1:5"},
			{ Key.DataVersion, "4.0"},
			{ Key.LanguageVersion, "2.0" },
			{ Key.Diamond_SpawnRate,20},
			{ Key.Diamond_Init, 15},
			{ Key.Diamond_Video_1st, 20},
			{ Key.Diamond_Video_Step, 5},
			{ Key.Diamond_Video_Max, 40},
			{ Key.Diamond_LOGIN_1ST, 20},
			{ Key.Diamond_SCORE_100, 20},
			{ Key.Diamond_SCORE_250, 30},
			{ Key.Diamond_SCORE_500, 40},
			{ Key.Diamond_SCORE_1000, 50},
			{ Key.Diamond_STARS_1, 10},
			{ Key.Diamond_STARS_10, 20},
			{ Key.Diamond_STARS_ALL, 50},
			{ Key.Diamond_UNLOCK_SONG_5, 10},
			{ Key.Diamond_UNLOCK_SONG_10, 20},
			{ Key.Diamond_UNLOCK_SONG_ALL, 50},
			{ Key.Diamond_PERFECT_10, 50},
			{ Key.Diamond_UNLOCK_BALL_5, 10},
			{ Key.Diamond_UNLOCK_BALL_10, 20},
			{ Key.Diamond_UNLOCK_BALL_ALL, 50},
			{ Key.Diamond_RETRY_50, 20},
			{ Key.Diamond_RETRY_100, 50},
			{ Key.Diamond_REVIVE_20, 20},
			{ Key.Diamond_REVIVE_50, 50},
			{ Key.Diamond_HIGHEST_SCORE, 100},
			{ Key.Diamond_FB_SHARE, 20},
			{ Key.Diamond_TWITTER_SHARE, 20},
			{ Key.DailyGift_Day1, "20"},
			{ Key.DailyGift_Day2, "40" },
			{ Key.DailyGift_Day3, "60" },
			{ Key.DailyGift_Day4, "100" },
			{ Key.DailyGift_Day5, "S" },
			{ Key.Ad_Enable_TutorialAd, 1},
			{ Key.Enable_NeonTiles, 1 },
			{ Key.Enable_Superpowered, 1 },
			{ Key.Enable_MIDI, 1 },
			{ Key.Enable_NoelEvent, 1},
			{ Key.Noel_Songs, "TrapHipHop.mp3,ChristmasAdventure_Composer.mp3"},
			{ Key.Ad_DelayBeforeFirstFS, 30},
			{ Key.Ad_DelayBetweenFS, 30},
			{ Key.Ad_MaxGamesBetweenFS, 3},
			{ Key.Ad_DelayBetweenRVAndFS, 15},
			{ Key.BannerAd_Enable, 0},
			{ Key.BannerAd_ExcludeScreen, "LOADING_GAME"},
			{ Key.BannerAd_Segment, string.Empty},
			{ Key.Modify_MidiTime, -0.03f},
			{ Key.Reborn_Options, string.Empty},
			{ Key.Reborn_Segment, string.Empty},
			{ Key.Reborn_Price, "50,50,50,50,50"},
			{ Key.Reborn_MaxReborn, 5},
			{ Key.Reborn_MinScore, 10},
			{ Key.Reborn_UIStyle, 1},
			{ Key.Reborn_CountDownTime, 3},
			{ Key.X2Diamond_Popup, 0},
			{ Key.X2Diamond_Condition, 10},
			{ Key.X2Diamond_Segment, string.Empty},
			{ Key.VideoDiamondAtHome_Enable, 0},
			{ Key.VideoDiamondAtHome_Segment, string.Empty},
			{ Key.LuckySpin_Enable, 0},
			{ Key.LuckySpin_Segment, string.Empty},
			{ Key.LuckySpin_Alway3Stars, 1},
			{ Key.LuckySpin_DecreaseProbability, 1},
			{ Key.LuckySpin_MaxSpin, 4},
			{ Key.LuckySpin_Item1, 5},
			{ Key.LuckySpin_Item2, 10},
			{ Key.LuckySpin_Item3, 15},
			{ Key.LuckySpin_Item4, string.Empty},
			{ Key.Default_BallID, 2},
			{ Key.IronSourceSegment, string.Empty},
			{ Key.NewUserParams, string.Empty },
			{ Key.Enable_SaleOffIAP, 0},
			{ Key.Enable_SongInfo, 1},
			{ Key.Songs_MIDI, string.Empty },
			{ Key.Songs_BPM, string.Empty},
			{ Key.Songs_BPM_Path, "{\"1\":\"http://songs.example/Musicjump/Song/\",\"2\":\"http://storage.example/bucket-a/Musicjump/Song/\",\"3\":\"https://storage.example/bucket-a/Musicjump/Song/\"}" },
			{ Key.Songs_MIDI_Path, "{\"1\":\"http://content.example/Songs/MIDI/\",\"2\":\"http://storage.example/bucket-b/prototype0000/Songs/MIDI/\",\"3\":\"https://storage.example/bucket-b/prototype0000/Songs/MIDI/\"}" },
		};

		LoadFromPrefs();
	}

	public void LoadRemoteConfig()
	{
		FetchDataAsync();
	}

	/// <summary>
	/// Runs after every fetch attempt, whether it succeeded or failed. Later calls return at once
	/// because of the loaded flag.
	/// </summary>
	public void EndLoad()
	{
		if(loaded) return;

		// With Superpowered disabled, latency compensation is forced to 0.125, replacing the
		// default and any remote FixLatency.
		if (GetBool(Key.Enable_Superpowered) == false)
		{
			RemoteDict[Key.FixLatency] = 0.125f;
		}

		// Remote song data
		if(!Configuration.instance.isContentTool)
		{
			// MIDI - BPM
			var songs = new Dictionary<string,Item>();
			// A decode exception is only logged, which leaves the empty dictionary in place. An
			// empty result, whether from a failure or from empty JSON, makes RemoteFilesData load
			// its own song config instead.
			try
			{
				if(GetBool(Key.Enable_MIDI)) songs = ItemContainer.JsonDecode(GetString(Key.Songs_MIDI));
				else 						 songs = ItemContainer.JsonDecode(GetString(Key.Songs_BPM));
			}
			catch(Exception ex)
			{
				Debug.Log(ex.ToString());
			}

			if (songs.Count > 0) RemoteFilesData.instance.songList = songs;
			else                 RemoteFilesData.instance.LoadSongConfig();

		}
		else
		{
			RemoteFilesData.instance.LoadSongWithContentTool();
		}

		// Cached song data is cleared only when MIDI is enabled, the MIDI path actually changed in
		// this fetch, and the intro is not on.
		if(GetBool(Key.Enable_MIDI) && songPathDataChange && !Configuration.IntroIsOn())
		{
			RemoteFilesData.instance.ClearSongData();
		}

		RemoteFilesData.instance.TriggerEvent();

		// Options
		AdsManager.instance.allowBanner = GetInt(Key.BannerAd_Enable) == 1;
		AdsManager.instance.Init();

		loaded = true;
	}

	/// <summary>
	/// TimeSpan.Zero gives a zero cache expiry, so the fetch asks for fresh values. The
	/// continuation is scheduled on the calling synchronization context, which makes FetchComplete,
	/// PlayerPrefs writes and EndLoad run on that context.
	/// </summary>
	private Task FetchDataAsync()
	{
		Debug.Log("Fetching data...");
		System.Threading.Tasks.Task fetchTask = FirebaseRemoteConfig.FetchAsync(TimeSpan.Zero);
		return fetchTask.ContinueWith(FetchComplete, TaskScheduler.FromCurrentSynchronizationContext());
	}

	void FetchComplete(Task fetchTask) {
		if (fetchTask.IsCanceled) {
			Debug.Log("Fetch canceled.");
		} else if (fetchTask.IsFaulted) {
			Debug.Log("Fetch encountered an error.");
		} else if (fetchTask.IsCompleted) {
			Debug.Log("Fetch completed successfully!");
		}

		// Only LastFetchStatus.Success activates and merges the fetched values. Failure and
		// Pending are just logged and fall through to EndLoad, so the game runs on the defaults
		// and saved values.
		var info = FirebaseRemoteConfig.Info;
		switch (info.LastFetchStatus) {
		case LastFetchStatus.Success:
			FirebaseRemoteConfig.ActivateFetched();
			MergeAllKeys();
			SaveToPrefs();
			Debug.Log(String.Format("Remote data loaded and ready (last fetch time {0}).", info.FetchTime));
			break;
		case LastFetchStatus.Failure:
			switch (info.LastFetchFailureReason) {
			case FetchFailureReason.Error:
				Debug.Log("Fetch failed for unknown reason");
				break;
			case FetchFailureReason.Throttled:
				Debug.Log("Fetch throttled until " + info.ThrottledEndTime);
				break;
			}
			break;
		case LastFetchStatus.Pending:
			Debug.Log("Latest Fetch call still pending.");
			break;
		}

		EndLoad();
	}

	/// <summary>
	/// Each entry is written with the PlayerPrefs setter that matches its current runtime type.
	/// Values of any other type are not saved.
	/// </summary>
	void SaveToPrefs()
	{
		foreach (var kvp in RemoteDict)
		{
			if (kvp.Value is string) PlayerPrefs.SetString(prefix + kvp.Key.ToString(), kvp.Value.ToString());
			else if (kvp.Value is float) PlayerPrefs.SetFloat(prefix + kvp.Key.ToString(), (float)kvp.Value);
			else if (kvp.Value is int) PlayerPrefs.SetInt(prefix + kvp.Key.ToString(), (int)kvp.Value);
		}
		PlayerPrefs.Save();
	}

	void LoadFromPrefs()
	{
        // The keys are copied to a list first, because assigning through the indexer while
        // enumerating RemoteDict.Keys would invalidate the enumerator.
        var keys = new List<Key>(RemoteDict.Keys);
		foreach (var key in keys)
		{
			// Each saved value is read with the stored default as its fallback. A key that was
			// never saved keeps its built-in value.
			if (RemoteDict[key] is string) RemoteDict[key] = PlayerPrefs.GetString(prefix + key.ToString(), RemoteDict[key] as string);
			else if (RemoteDict[key] is float) RemoteDict[key] = PlayerPrefs.GetFloat(prefix + key.ToString(), (float)RemoteDict[key]);
			else if (RemoteDict[key] is int) RemoteDict[key] = PlayerPrefs.GetInt(prefix + key.ToString(), (int)RemoteDict[key]);
		}
	}

	/// <summary>
	/// NewUserParams is merged in its own first pass, because IsSkipUpdate reads it during the
	/// second pass. Merging it first makes the fresh remote list take effect within this same
	/// merge.
	/// </summary>
	public void MergeAllKeys()
	{
		var keys = FirebaseRemoteConfig.Keys;

		// independent key first
		foreach (string key in keys)
		{
			if(key == Key.NewUserParams.ToString())
			{
				RemoteDict[Key.NewUserParams] = FirebaseRemoteConfig.GetValue(key).StringValue;
			}
		}

		foreach (string key in keys)
		{
			if(IsSkipUpdate(key)) continue;

			// The path is replaced only when the text differs, and the songPathDataChange flag
			// records that difference.
			if(key == Key.Songs_MIDI_Path.ToString())
			{
				string pathData = FirebaseRemoteConfig.GetValue(key).StringValue;
				if(!string.Equals(GetString(Key.Songs_MIDI_Path), pathData))
				{
					songPathDataChange = true;
					RemoteDict[Key.Songs_MIDI_Path] = pathData;
				}
			}
			else if(key.Contains("Settings"))
			{
				// A key containing "Settings" holds a JSON object whose fields are merged under
				// the key name with "Settings" removed. For example, "Tile_Settings" with
				// {"Span":9} updates Tile_Span.
				Dictionary<string, object> dict = (Dictionary<string, object>)Json.Deserialize(FirebaseRemoteConfig.GetValue(key).StringValue);
				MergePreKeys(dict, key.Replace("Settings", string.Empty));
			}
			else
			{
				try
				{
					// An unknown enum name, a name missing from RemoteDict, or an incompatible
					// value throws here and is logged as "Invalid key". Other keys are unaffected.
					Key itemKey = (Key)Enum.Parse(typeof(Key), key);
					if (RemoteDict[itemKey] is string) 	RemoteDict[itemKey] = FirebaseRemoteConfig.GetValue(key).StringValue;
					else if (RemoteDict[itemKey] is float) RemoteDict[itemKey] = (float)FirebaseRemoteConfig.GetValue(key).DoubleValue;
					else if (RemoteDict[itemKey] is int) RemoteDict[itemKey] = (int)FirebaseRemoteConfig.GetValue(key).LongValue;
				}
				catch (Exception)
				{
					Debug.Log("Invalid key: " + key);
				}
			}
		}
	}

	/// <summary>
	/// For users who are neither admin nor in the tutorial, a key is skipped when its name appears
	/// as a substring of NewUserParams. For example, "BallSpeed,JumpHeight" keeps those two keys at
	/// their current values.
	/// </summary>
	bool IsSkipUpdate(string key) { return !Configuration.isAdmin() && !Configuration.instance.isTutorial && GetString(Key.NewUserParams) != null && GetString(Key.NewUserParams).Contains(key); }

	/// <summary>
	/// Each JSON field is prefixed with pre to form an enum name. Its value is converted by
	/// ToString and then parsed according to the stored default's type, so a field like "4.3" is
	/// accepted for a float key.
	/// </summary>
	public void MergePreKeys(Dictionary<string,object> jsonDict, string pre)
	{
		foreach (var kvp in jsonDict)
		{
			if(IsSkipUpdate(pre + kvp.Key)) continue;
			try
			{
				Key key = (Key)Enum.Parse(typeof(Key), pre + kvp.Key);
				if (RemoteDict[key] is string) 	 RemoteDict[key] = kvp.Value.ToString();
				else if (RemoteDict[key] is float) RemoteDict[key] = float.Parse(kvp.Value.ToString());
				else if (RemoteDict[key] is int) RemoteDict[key] = int.Parse(kvp.Value.ToString());
			}
			catch (Exception e)
			{
				Debug.Log("Invalid key: "+pre + kvp.Key);
				Debug.Log("ex: "+e.ToString());
			}
		}
	}

	/// <summary>
	/// Cast to the default's type, so requesting a float for an int key throws an
	/// InvalidCastException. GetString returns null for non-string values.
	/// </summary>
	public static string GetString(Key key) 	 { return instance.RemoteDict[key] as string; }
	public static float  GetFloat (Key key) 	 { return (float) instance.RemoteDict[key]; }
	public static int    GetInt   (Key key) 	 { return (int)   instance.RemoteDict[key]; }
	/// <summary>
	/// Works only for int-valued keys, where 1 means true and any other number means false.
	/// </summary>
	public static bool   GetBool  (Key key) 	 { return (int)instance.RemoteDict[key] == 1; }

	/// <summary>
	/// Splits the string value and parses every part. For example, Reborn_Price "50,50,50,50,50"
	/// becomes five 50s. An empty string splits to one empty part, which fails to parse, so def is
	/// returned.
	/// </summary>
	public static int[] GetIntArray(Key key, char separator = ',', int[] def = null)
	{
		try{
			var strArr = GetString(key).Split(separator);
			var arrInt = new int[strArr.Length];
			for (var i=0; i<strArr.Length; i++) 
			{
				arrInt[i] = int.Parse(strArr[i]);
			}
			return arrInt;
		}
		catch(Exception ex)
		{
			Debug.Log("ex: "+ex.ToString());
			return def;
		}
	}

	/// <summary>
	/// Follows the same splitting and fallback rules as GetIntArray. float.Parse uses the current
	/// culture's decimal separator.
	/// </summary>
	public static float[] GetFloatArray(Key key, char separator = ',', float[] def = null)
	{
		try{
			var strArr = GetString(key).Split(separator);
			var arrFloat = new float[strArr.Length];
			for (var i=0; i<strArr.Length; i++) 
			{
				arrFloat[i] = float.Parse(strArr[i]);
			}
			return arrFloat;
		}
		catch(Exception ex)
		{
			Debug.Log("ex: "+ex.ToString());
			return def;
		}
	}

	/// <summary>
	/// Expects the value to be a JSON object and returns its values in the dictionary's enumeration
	/// order. For example, Songs_BPM_Path yields three URL strings. Unlike the numeric helpers, it
	/// catches no exceptions.
	/// </summary>
	public static string[] GetStringArray(Key key)
	{
		var keyVal = GetString(key);
		var dict = (Dictionary<string,object>)Json.Deserialize(keyVal);
		var arr = new string[dict.Count];
		int i = 0;
		foreach (var kvp in dict)
		{
			arr[i] = kvp.Value.ToString();
			i++;
		}
		return arr;
	}
}
