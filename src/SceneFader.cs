/*
 * Runs scene changes behind a black fade. It sets isAnimated so that only one change runs at a
 * time. At start it waits for RemoteFilesData to be ready, then opens the tutorial game or home.
 * FadeToGamePlay runs LoadSong. For a song that isn't local, LoadSong waits on RemoteFilesData's
 * copy or download with a progress bar, and stops with an error message if that fails. It then
 * loads the music and notes, each wait bounded by loadTimeout, before fading into GamePlay.
 * AbortDownload cancels that coroutine.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

// The loader: starts the game once the song list is ready, and gets a song ready (copied, downloaded,
// music and notes loaded) before it opens the game scene.
public class SceneFader : MonoBehaviour
{
    public static SceneFader instance;

    public Image fade;
    public float fadeTime = 0.3f;
    public GameObject loadingBar;
    public Image loadingFill;
    public Text loadingText;
    /// <summary>
    /// Seconds of unscaled time for each wait in LoadSong: one for the music to be ready, one for
    /// the notes.
    /// </summary>
    public float loadTimeout = 5f;

    [HideInInspector]
    public bool isAnimated;

    /// <summary>
    /// Holds the LoadSong coroutine so AbortDownload can stop it.
    /// </summary>
    Coroutine loading;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != null)
        {
            instance.Start(); // the Init scene again (DevInfo.ResetGame): start over
            Destroy(gameObject);
        }
    }

    void Start()
    {
        StartCoroutine(StartGame());
    }

    IEnumerator StartGame()
    {
        isAnimated = true;
        // isAnimated is already set, so no fade can start before the song list is ready.
        RemoteCfg.instance.EndLoad();
        while (!RemoteFilesData.instance.IsReady())
            yield return null;
        isAnimated = false;

        if (Configuration.IntroIsOn())
        {
            Configuration.instance.isTutorial = true;
            Configuration.instance.GameLoaded(true);
            Util.GoToGamePlay();
        }
        else
        {
            Configuration.instance.GameLoaded(false);
            Util.GoToHome();
        }
    }

    public void FadeToGamePlay()
    {
        if (isAnimated)
            return;
        loading = StartCoroutine(LoadSong());
    }

    public void FadeToHome()
    {
        if (isAnimated)
            return;
        StartCoroutine(LoadScene("Home"));
    }

    IEnumerator LoadSong()
    {
        isAnimated = true;
        RemoteFilesData data = RemoteFilesData.instance;
        Item song = CoreData.instance.GetCurrentSong();
        bool isLocal = data.IsLocalSong(song.path);
        // Local songs load from their own path; the others load from the copy named by
        // RemoteFilesData.LocalPath.
        string path = isLocal ? song.path : RemoteFilesData.LocalPath(song.path);

        if (!isLocal)
        {
            // IsNewData starts the copy of a bundled song, or says the song must be downloaded
            // (in the content tool always, and it leaves the last song's status as it was)
            data.currentFileStatus = FILE_DATA_STATUS.NONE;
            // The loading bar appears only when IsNewData starts a transfer.
            if (data.IsNewData(song.path))
            {
                loadingBar.SetActive(true);
                data.PrepareRemoteData(song.path);
            }
            while (data.currentFileStatus != FILE_DATA_STATUS.READY && data.currentFileStatus != FILE_DATA_STATUS.ERROR)
            {
                // Progress is a 0 to 1 fraction, e.g. 0.456 shows "46%".
                float progress = data.GetProgress();
                loadingFill.fillAmount = progress;
                loadingText.text = Mathf.RoundToInt(progress * 100) + "%";
                yield return null;
            }
            loadingBar.SetActive(false);

            if (data.currentFileStatus == FILE_DATA_STATUS.ERROR)
            {
                string error = data.GetError();
                // The error text follows the localized DOWNLOAD_FAILED when GetError returns one;
                // otherwise CANT_LOAD_SONG is shown alone.
                SetError(error != null ? LocalizationManager.instance.GetLocalizedValue("DOWNLOAD_FAILED") + " " + error
                    : LocalizationManager.instance.GetLocalizedValue("CANT_LOAD_SONG"));
                // Clearing the flag lets the player try again.
                isAnimated = false;
                yield break;
            }
        }

        // a song's MIDI follows its mp3 a frame later: the wait for the music covers it
        SuperpoweredSDK.instance.LoadMusic(path);
        float waited = 0;
        // The do-while waits at least one frame, and unscaled time keeps counting while
        // Time.timeScale is 0.
        do
        {
            yield return null;
            waited += Time.unscaledDeltaTime;
        }
        while (!SuperpoweredSDK.instance.IsReady() && waited < loadTimeout);
        // The music length is read even when the wait ran out.
        SuperpoweredSDK.instance.UpdateMusicLength();
        data.LoadCurrentNoteData();
        float wait = 0;
        // Waits for notes only if a .mid file lies beside the song; without one the game starts
        // with no notes, and Ball then takes its speed from Tile_Span.
        while (data.noteDatas.Count == 0 && File.Exists(Util.SongToMidi(path)) && wait < loadTimeout)
        {
            yield return null;
            wait += Time.unscaledDeltaTime;
        }

        // isAnimated stays true until LoadScene ends.
        yield return LoadScene("GamePlay");
    }

    IEnumerator LoadScene(string scene)
    {
        isAnimated = true;
        yield return Fade(0, 1);
        SceneManager.LoadScene(scene);
        // SceneManager.LoadScene finishes on the next frame, so the fade-out starts over the new
        // scene.
        yield return null;
        yield return Fade(1, 0);
        isAnimated = false;
    }

    IEnumerator Fade(float from, float to)
    {
        fade.gameObject.SetActive(true);
        // Unscaled time lets fades run while the game is paused; with fadeTime 0.3, a frame at t
        // 0.15 draws alpha 0.5 on a 0 to 1 fade.
        for (float t = 0; t < fadeTime; t += Time.unscaledDeltaTime)
        {
            fade.color = new Color(0, 0, 0, Mathf.Lerp(from, to, t / fadeTime));
            yield return null;
        }
        fade.color = new Color(0, 0, 0, to);
        // The fade image is left active only if it ends opaque.
        fade.gameObject.SetActive(to > 0);
    }

    public void AbortDownload()
    {
        // Stops LoadSong and every coroutine running on RemoteFilesData.
        StopCoroutine(loading);
        RemoteFilesData.instance.StopAllCoroutines();
        loadingBar.SetActive(false);
        isAnimated = false;
    }

    public void SetError(string error)
    {
        Util.ShowMessage(error);
    }
}
