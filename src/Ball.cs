/*
 * Moves the ball along the track in parabolic hops and scores each landing. EnableBall places the
 * ball and waits; RunBall starts hopping from Spawner's first block. Each Update advances
 * jumpElapsed by scaled frame time and places the ball on the arc. When a hop ends, Land finds the
 * platform under the ball, counts perfect or normal hits and grows or shrinks the blocks through
 * Spawner, or calls Fall, which stops the game. Streak counts and timeScale reset only when
 * GameController.replayCount is 0.
 */
using UnityEngine;

public class Ball : MonoBehaviour
{
    public static Ball b;
    public MeshRenderer mr;
    public float forwardSpeed = 10;
    [HideInInspector] public Transform transCache;
    /// <summary>
    /// Multiplies both the hop clock in Update and the music speed passed to
    /// SuperpoweredSDK.SetSpeed.
    /// </summary>
    [HideInInspector] public float timeScale = 1;
    [HideInInspector] public int endlessMode;
    [HideInInspector] public int perfectCount;

    bool running;
    int badCount;
    float jumpTime, jumpElapsed, jumpLength;
    Vector3 jumpStart;
    Platform lastTile;
    /// <summary>
    /// The music position at the last successful landing; Fall hands it to Spawner.
    /// </summary>
    float landMusicTime;

    void Awake()
    {
        b = this;
        transCache = transform;
        mr.sharedMaterial = Util.GetBallMaterial(CoreData.GetSelectedBall());
    }

    /// <summary>
    /// With note data loaded the speed comes straight from BallSpeed; without it one hop spans
    /// Tile_Span, e.g. span 4 and Spawner jumpTime 0.5 give 8 units a second.
    /// </summary>
    public float GetBalLSpeed()
    {
        if (RemoteFilesData.instance.noteDatas.Count > 0)
        {
            return RemoteCfg.GetFloat(RemoteCfg.Key.BallSpeed);
        }
        return RemoteCfg.GetFloat(RemoteCfg.Key.Tile_Span) / Spawner.s.jumpTime;
    }

    public void EnableBall(float z)
    {
        gameObject.SetActive(true);
        running = false;
        // A replay keeps the speed, endless level and streaks of the run being continued.
        if (GameController.controller.replayCount == 0)
        {
            timeScale = 1;
            endlessMode = 0;
            perfectCount = 0;
            badCount = 0;
            GameController.controller.perfectCountMax = 0;
        }
        SuperpoweredSDK.instance.SetSpeed(timeScale);
        transCache.position = new Vector3(0, Spawner.s.blockPosition.y, z);
    }

    public void RunBall()
    {
        running = true;
        lastTile = Spawner.s.blockList[0];
        landMusicTime = SuperpoweredSDK.instance.GetPosition();
        jumpElapsed = 0;
        StartJump();
    }

    public void DeactiveBall()
    {
        running = false;
        gameObject.SetActive(false);
    }

    public void UpSpeed()
    {
        timeScale = RemoteCfg.GetFloat(RemoteCfg.Key.UpSpeedMax);
        SuperpoweredSDK.instance.SetSpeed(timeScale);
    }

    public void SetEndlessMode()
    {
        endlessMode++;
        SuperpoweredSDK.instance.SetPosition(RemoteFilesData.instance.noteDatas[0].timeAppear + RemoteCfg.GetFloat(RemoteCfg.Key.FixLatency));
        SuperpoweredSDK.instance.PlayMusic();
    }

    void StartJump()
    {
        jumpStart = transCache.position;
        jumpTime = Spawner.s.GetCurrentJumpTime();
        jumpLength = GetBalLSpeed() * jumpTime;
    }

    void Update()
    {
        if (!running)
        {
            // While idle the ball follows the first block's z, so RunBall starts from that block.
            transCache.position = transCache.position.SetPositionZ(Spawner.s.blockList[0].transform.position.z);
            return;
        }
        jumpElapsed += Time.deltaTime * timeScale;
        if (jumpElapsed >= jumpTime)
        {
            // Subtracting keeps the overshoot in the next hop, e.g. jumpTime 0.5 and elapsed 0.52
            // start the next hop at 0.02.
            jumpElapsed -= jumpTime;
            // Snaps the ball to the end of the arc so Land checks the exact landing point.
            Place(1);
            Land();
            // Land may have called Fall, which clears running.
            if (!running)
            {
                return;
            }
            StartJump();
        }
        Place(jumpElapsed / jumpTime);
    }

    void Place(float p)
    {
        Vector3 pos = transCache.position;
        // 4p(1-p) is 0 at both ends and 1 at p = 0.5, so the peak equals JumpHeight; with
        // JumpHeight 2 and p 0.25 the ball is 1.5 above jumpStart.
        pos.y = jumpStart.y + RemoteCfg.GetFloat(RemoteCfg.Key.JumpHeight) * 4 * p * (1 - p);
        pos.z = jumpStart.z + jumpLength * p;
        // In autoplay x slides from the hop's start toward the next queued block.
        if (Configuration.instance.isAutoPlay && Spawner.s.blockQueue.Count > 0)
        {
            pos.x = Mathf.Lerp(jumpStart.x, Spawner.s.blockQueue.Peek().position.x, p);
        }
        transCache.position = pos;
    }

    /// <summary>
    /// Scans every Platform and keeps the one whose world-size collider footprint holds the ball's
    /// x and z, nearest in x; returns null if none does.
    /// </summary>
    Platform TileUnder()
    {
        Vector3 pos = transCache.position;
        Platform tile = null;
        float best = float.MaxValue;
        foreach (Platform p in FindObjectsOfType<Platform>())
        {
            BoxCollider box = p.sq.GetComponent<BoxCollider>();
            // The collider size times the lossy scale gives its size in world units.
            Vector3 size = Vector3.Scale(box.size, p.sq.transform.lossyScale);
            float dx = Mathf.Abs(pos.x - p.transform.position.x);
            if (Mathf.Abs(pos.z - p.transform.position.z) <= size.z / 2 && dx <= size.x / 2 && dx < best)
            {
                tile = p;
                best = dx;
            }
        }
        return tile;
    }

    void Land()
    {
        Platform tile = TileUnder();
        // A tile tagged BlockClone counts the same as no tile.
        if (tile == null || tile.sq.CompareTag("BlockClone"))
        {
            Fall();
            return;
        }

        // Perfect when the ball lands within Tile_PerfectSize of the tile's centre in x.
        if (Mathf.Abs(transCache.position.x - tile.transform.position.x) <= RemoteCfg.GetFloat(RemoteCfg.Key.Tile_PerfectSize))
        {
            perfectCount++;
            badCount = 0;
            if (perfectCount > GameController.controller.perfectCountMax)
            {
                GameController.controller.perfectCountMax = perfectCount;
            }
            // Every Tile_PerfectTrigger-th perfect in a row grows the blocks, e.g. with 5 at
            // perfects 5, 10, 15.
            if (perfectCount % RemoteCfg.GetInt(RemoteCfg.Key.Tile_PerfectTrigger) == 0)
            {
                Spawner.s.ChangeBlockSize(1);
                SoundManager.instance.PlayImpactExtend();
            }
        }
        else
        {
            perfectCount = 0;
            badCount++;
            // Tile_BadTrigger non-perfect landings in a row shrink the blocks once and restart the
            // count.
            if (badCount >= RemoteCfg.GetInt(RemoteCfg.Key.Tile_BadTrigger))
            {
                badCount = 0;
                Spawner.s.ChangeBlockSize(-1);
            }
        }

        GameController.controller.score++;
        tile.Hit(perfectCount);
        if (Configuration.instance.isAutoPlay && Spawner.s.blockQueue.Count > 0)
        {
            Spawner.s.blockQueue.Dequeue();
        }
        // Reports the tile of the previous landing, before lastTile moves on to this one.
        Spawner.s.HitByColector(lastTile.gameObject.name);
        lastTile = tile;
        landMusicTime = SuperpoweredSDK.instance.GetPosition();
    }

    void Fall()
    {
        running = false;
        // Keeps the music time of the last good landing, not of the fall itself.
        Spawner.s.savedMusicTime = landMusicTime;
        SoundManager.instance.PlayDie();
        GameItems.instance.brokenEffect.transform.position = transCache.position;
        GameItems.instance.brokenEffect.Play();
        GameController.controller.GameStop();
    }
}
