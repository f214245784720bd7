/*
 * Builds and recycles the row of platforms the ball jumps along, timed to the current song. Awake
 * reads remote settings and the song's note times, trims and pads those notes, and creates a fixed
 * pool of real blocks plus, when the challenge is on, a pool of decoy clones. Each round
 * gamePrepare resets triggers and skins, then ResetGame calls generate, which passes every block
 * through Spawn; later HitByColector sends a passed block back through Spawn so it reappears
 * further ahead. onGame switches between the normal, two-lane and three-lane layouts and starts
 * background fades, while PlayMusic and GetMusicTime offset SuperpoweredSDK playback by the same
 * FixLatency value.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Awake stores this instance in s, so other code reaches the spawner through Spawner.s.
/// </summary>
public class Spawner : MonoBehaviour, GameSubscriber
{
    public GameObject trees;
    public GameObject followCamera;
    /// <summary>
    /// Last Spawner to run Awake; SwitchPosition also reads blockList through it.
    /// </summary>
    public static Spawner s;

    [HideInInspector]
    public int spawnCount = -1;
    [HideInInspector]
    public float bmp;
    [HideInInspector]
    public float jumpTime;

    /// <summary>
    /// Awake replaces only x and y: x becomes the largest distance_MinMax4 value plus the block
    /// width, and UpdateBlockSize leaves any block at or beyond that width unchanged.
    /// </summary>
    Vector3 scaleTextSize = new Vector3(16f, 0.6f, 4f);

    /// <summary>
    /// Song time of the first tile: starts as song.startTime and becomes the first note time when
    /// notes exist. Spawn subtracts it from note times, so tile 0 sits at z = ball speed ×
    /// firstJumpTime.
    /// </summary>
    float delayTime;
    /// <summary>
    /// Size of the decoy pool: two clones per real block, since a three-lane row places two, plus
    /// two more, or 0 when the challenge is off.
    /// </summary>
    int cloneTotal;
    /// <summary>
    /// Real tiles, reused in a loop: generate spawns them in list order and HitByColector respawns
    /// one by name.
    /// </summary>
    public List<Platform> blockList;
    /// <summary>
    /// Decoy tiles for the lane layouts; Spawn takes the first inactive one for each lane it fills.
    /// </summary>
    List<Platform> cloneList;
    /// <summary>
    /// x of the previous spawned tile, used by Spawn to push the next tile to the other side.
    /// </summary>
    float prevPosX;

    [HideInInspector]
    public float fullTime;

    [HideInInspector]
    public Vector3 blockPosition;
    /// <summary>
    /// Base tile scale: width set to Tile_Size, depth scaled to keep the prefab's depth-to-width
    /// ratio.
    /// </summary>
    Vector3 blockScale;

    [HideInInspector]
    public Vector3 blockScaleCurrent;

    GameObject cloneTrees;

    [HideInInspector]
    public float savedMusicTime;
    
    public SkinSet[] skinSet;
    /// <summary>
    /// True while a background fade runs, so onGame does not start a second one.
    /// </summary>
    bool onTransition = false;

    [HideInInspector]
    public int themeId;

    /// <summary>
    /// Index into skinSet and colorSub for the active skin; BackgroundTransition moves it to the
    /// next index as the fade begins.
    /// </summary>
    int currentBg;

    [HideInInspector]
    public float burnPosition;

    [HideInInspector]
    public Item song;

    public Color[] colorSub;
    public Image coloryImage;

    Coroutine bgCoroutine;
    bool isNewChallenge;

    /// <summary>
    /// Layout for tiles being spawned; onGame picks it from spawnCount and gamePrepare resets it to
    /// NORMAL.
    /// </summary>
    GAME_PLAY gamePlay;

    /// <summary>
    /// Tile_Total from remote config: how many real tiles exist at once.
    /// </summary>
    int blockTotal;

    public List<MeshRenderer> groundParts;

    /// <summary>
    /// Spacing between consecutive ground parts along z, used in ResetGame.
    /// </summary>
    public static float groundPathLength = 40f;

    public SpriteRenderer roadOverlay;
    bool isLocalSong;

    [HideInInspector]
    public Platform lastMovingObject;

    /// <summary>
    /// Filled in Awake with six whole-second marks: each third of the music length, each preceded
    /// by the same mark minus offsetSpawnCount.
    /// </summary>
    List<int> parts = new List<int>();

    private void Awake()
    {
        s = this;
        // Each pair is read as two ':'-separated numbers with the defaults shown; GetMapPositions
        // treats index 0 as the smallest side offset and index 1 as the largest.
        distance_MinMax1 = RemoteCfg.GetFloatArray(RemoteCfg.Key.Distance_MinMax1, ':', new []{1f, 2f});
        distance_MinMax2 = RemoteCfg.GetFloatArray(RemoteCfg.Key.Distance_MinMax2, ':', new []{1f, 3f});
        distance_MinMax3 = RemoteCfg.GetFloatArray(RemoteCfg.Key.Distance_MinMax3, ':', new []{1f, 4f});
        distance_MinMax4 = RemoteCfg.GetFloatArray(RemoteCfg.Key.Distance_MinMax4, ':', new []{1f, 5f});

        song = CoreData.instance.GetCurrentSong();

        themeId = CoreData.GetSelectedTheme(song.path);
        isLocalSong = RemoteFilesData.instance.IsLocalSong(song.path);

        blockTotal = RemoteCfg.GetInt(RemoteCfg.Key.Tile_Total);
        // For example Tile_Total 10 gives 22 clones.
        cloneTotal = blockTotal * 2 + 2;

        bmp = song.bmp;
        delayTime = song.startTime;

        isNewChallenge = CoreData.CheckNewChallenge();
        // Without a challenge no clones are created, and onGame then keeps every stage on NORMAL.
        if (!isNewChallenge) cloneTotal = 0;


        // Open songs that are not local count as non-challenge here, which keeps onGame on NORMAL.
        if (song.type == SONGTYPE.OPEN.ToString() && !isLocalSong) isNewChallenge = false;

        jumpTime = 60f / bmp;

        var modify_MidiTime = RemoteCfg.GetFloat(RemoteCfg.Key.Modify_MidiTime);
        // Shifts every note later than |Modify_MidiTime| by that value; earlier notes stay put.
        // With -0.2, a note at 0.1 is unchanged and one at 0.3 moves to 0.1.
        var delayTimeTemp = Mathf.Abs(modify_MidiTime);
        if (RemoteFilesData.instance.noteDatas.Count > 0)
        {
            for (var i = 0; i < RemoteFilesData.instance.noteDatas.Count; i++)
            {
                if (RemoteFilesData.instance.noteDatas[i].timeAppear > delayTimeTemp) RemoteFilesData.instance.noteDatas[i].timeAppear += modify_MidiTime;
            }
                
            // Drops notes that follow the last kept note by less than 0.6 × jumpTime. With
            // jumpTime 0.5 the limit is 0.3: notes at 1.0, 1.2, 1.5 keep 1.0 and 1.5. While the
            // last kept time is 0 nothing is dropped.
            float timeAppearTemp = 0;
            for (var i = 0; i < RemoteFilesData.instance.noteDatas.Count; i++)
            {
                if (timeAppearTemp > 0 && RemoteFilesData.instance.noteDatas[i].timeAppear - timeAppearTemp < jumpTime * 0.6f)
                {
                    RemoteFilesData.instance.noteDatas.RemoveAt(i);
                    // Steps back so the loop checks the note that moved into this index.
                    i--;
                }
                else timeAppearTemp = RemoteFilesData.instance.noteDatas[i].timeAppear;
            }
            
            // Needs at least two notes after filtering; the first gap becomes the interval for the
            // opening jump.
            firstJumpTime = RemoteFilesData.instance.noteDatas[1].timeAppear - RemoteFilesData.instance.noteDatas[0].timeAppear;
            var firstStartTime = RemoteFilesData.instance.noteDatas[0].timeAppear - firstJumpTime;
            // A lead-in marker (nodeID -1) one gap before the first note is added only if it lands
            // after zero: notes at 2.0 and 2.5 insert 1.5.
            if (firstStartTime > 0)
            {
                var firstData = new Evvezo.Data.NoteData {timeAppear = firstStartTime, nodeID = -1};
                RemoteFilesData.instance.noteDatas.Insert(0, firstData);
            }
            // Tile 0 lines up with whichever entry is now first.
            delayTime = RemoteFilesData.instance.noteDatas[0].timeAppear;

            // Runs exactly once, appending one closing marker a first-gap after the last note.
            for (var i = 1; i > 0; i--)
            {
                var finishData = new Evvezo.Data.NoteData
                {
                    timeAppear = RemoteFilesData.instance.noteDatas[RemoteFilesData.instance.noteDatas.Count - 1].timeAppear + firstJumpTime,
                    nodeID = -1
                };

                RemoteFilesData.instance.noteDatas.Add(finishData);
            }
        }
        else
        {
            // With no notes, music starts one beat earlier when the start time allows it.
            if (delayTime > jumpTime)
            {
                delayTime -= jumpTime;
            }
        }
        
        var default1x1 = Platform.GetDefault();

        blockList = new List<Platform>();
        for (var i = 0; i < blockTotal; i++)
        {
            // Real blocks are built with Make(false), decoys with Make(true) and
            // SetOrdering(true); Spawn later calls SetOrdering(false) on each real block.
            Platform block = Instantiate(default1x1).transform.GetComponent<Platform>();
            block.Make(false);
            blockList.Add(block);
        }

        cloneList = new List<Platform>();
        for (var i = 0; i < cloneTotal; i++)
        {
            Platform clone = Instantiate(default1x1).transform.GetComponent<Platform>();
            clone.Make(true);
            clone.SetOrdering(true);
            cloneList.Add(clone);
        }

        blockScale = blockList[0].sq.transform.localScale;

        var tile_Size = RemoteCfg.GetFloat(RemoteCfg.Key.Tile_Size);
        // For example prefab scale x 1, z 2 with Tile_Size 1.5 gives zScale 3, keeping z twice x.
        var zScale = (blockScale.z * tile_Size) / blockScale.x;
        blockScale = Util.SetPositionXZ(blockScale, tile_Size, zScale);

        blockPosition = default1x1.transform.position;

        scaleTextSize.x = distance_MinMax4[1] + blockList[0].sq.transform.localScale.x;
        scaleTextSize.y = blockList[0].sq.transform.localScale.y;

        // Time span of blockTotal - 2 jumps; the parts marks below are pulled back by it.
        var offsetSpawnCount = (jumpTime * (blockTotal - 2));

        fullTime = SuperpoweredSDK.instance.musicLength - delayTime;

        parts.Add((int) (SuperpoweredSDK.instance.musicLength / 3 - offsetSpawnCount));
        parts.Add((int) (SuperpoweredSDK.instance.musicLength / 3));
        parts.Add((int) (SuperpoweredSDK.instance.musicLength * 2 / 3 - offsetSpawnCount));
        parts.Add((int) (SuperpoweredSDK.instance.musicLength * 2 / 3));
        parts.Add((int) (SuperpoweredSDK.instance.musicLength - offsetSpawnCount));
        parts.Add((int) (SuperpoweredSDK.instance.musicLength));
    }

    void Start()
    {
        GameController.controller.addSubcriber(this);
    }

    [HideInInspector]
    public int currentJumpNote;
    float firstJumpTime;

    /// <summary>
    /// Returns the time until the next jump. With notes, count advances currentJumpNote (wrapping
    /// to 0 after the last) and the result is the gap to the previous note, or firstJumpTime at
    /// index 0; without notes it is jumpTime. With count false it only reads the current gap and
    /// triggers no effects.
    /// </summary>
    public float GetCurrentJumpTime(bool count = true)
    {
        float time = 0;
        if (RemoteFilesData.instance.noteDatas.Count > 0)
        {
            if (count)
            {
                currentJumpNote ++;
                if (currentJumpNote >= RemoteFilesData.instance.noteDatas.Count)
                    currentJumpNote = 0;
            }
            
            if (currentJumpNote == 0)
            {
                time = firstJumpTime;
            }
            else
            {
                time = RemoteFilesData.instance.noteDatas[currentJumpNote].timeAppear - RemoteFilesData.instance.noteDatas[currentJumpNote -1].timeAppear;
            }

            // Once more than Tile_Total tiles have spawned and the note index wraps back to 1, the
            // ball enters endless mode; this fires again at each later wrap.
            if (count && spawnCount > RemoteCfg.GetInt(RemoteCfg.Key.Tile_Total) && currentJumpNote == 1)
            {
                Ball.b.SetEndlessMode();
            }
        }
        else
        {
            time = jumpTime;
        }
        // Each counted jump also pulses the poster and wave effects when a PosterManager exists.
        if (count && PosterManager.instance != null)
        {
            PosterManager.instance.StartEffect();
            WaveEffect.Hit();
        }

        return time;
    }

    public void DecreaseJumpNote()
    {
        // Steps back one note, never below 0.
        if (currentJumpNote > 0) currentJumpNote--;
    }

    /// <summary>
    /// Side offset ranges for the four difficulty stages, each {smallest, largest}.
    /// </summary>
    float[] distance_MinMax1, distance_MinMax2, distance_MinMax3;
    [HideInInspector]
    public float[] distance_MinMax4;

    // Random Map Positions
    float[] GetMapPositions()
    {
        // Stage is spawnCount / Distance_Interval in whole numbers; stages 0 to 2 use ranges 1 to
        // 3, and stage 3 or higher, or any endless lap, uses range 4. spawnCount -1 gives stage 0.
        int spawnSequence = (spawnCount / RemoteCfg.GetInt(RemoteCfg.Key.Distance_Interval));

        float firstPosition = 0;
        float secondPosition = 0;
        if (spawnSequence >= 3 || Ball.b.endlessMode > 0)
        {
            firstPosition = distance_MinMax4[1];
            secondPosition = distance_MinMax4[0];
        }
        else if (spawnSequence == 0)
        {
            firstPosition = distance_MinMax1[1];
            secondPosition = distance_MinMax1[0];
        }
        else if (spawnSequence == 1)
        {
            firstPosition = distance_MinMax2[1];
            secondPosition = distance_MinMax2[0];
        }
        else if (spawnSequence == 2)
        {
            firstPosition = distance_MinMax3[1];
            secondPosition = distance_MinMax3[0];
        }

        // Normal layout: a 14-entry table of 0, the smallest offset, four even steps and then the
        // largest eight times, so a uniform pick lands on the largest 8 times in 14. With {1, 2}:
        // 0, 1, 1.2, 1.4, 1.6, 1.8, then 2.
        if (gamePlay == GAME_PLAY.NORMAL)
        {
            return new[]
            {
                0f,
                secondPosition,
                secondPosition + 0.2f * (firstPosition - secondPosition),
                secondPosition + 0.4f * (firstPosition - secondPosition),   
                secondPosition + 0.6f * (firstPosition - secondPosition),
                secondPosition + 0.8f * (firstPosition - secondPosition),
                firstPosition,
                firstPosition,
                firstPosition,
                firstPosition,
                firstPosition,
                firstPosition,
                firstPosition,
                firstPosition
            };

        }

        // Lane layouts use three lanes at -d, 0 and +d, with d raised to Tile_MaxSize + 0.1 when
        // not larger, so lane spacing exceeds the widest tile UpdateBlockSize allows.
        if (firstPosition <= RemoteCfg.GetFloat(RemoteCfg.Key.Tile_MaxSize))
            firstPosition = RemoteCfg.GetFloat(RemoteCfg.Key.Tile_MaxSize) + 0.1f;

        return new[] { -firstPosition, 0, firstPosition };
    }

    /// <summary>
    /// Extra moving tiles after a trigger (run length minus one) for the normal and swap rules; -1
    /// until SetMovingTrigger raises them.
    /// </summary>
    int movingNumber = -1, movingNumberSwap = -1;
    /// <summary>
    /// spawnCount at which the next moving run starts.
    /// </summary>
    int movingTrigger = 0;

    /// <summary>
    /// Moves one real tile to its next place ahead: z from note times or a fixed span, x from
    /// GetMapPositions, then movement, labels, stars, diamond and decoys for the current layout.
    /// generate calls it once per block and HitByColector again each time a block is recycled.
    /// </summary>
    public void Spawn(Platform bl)
    {
        var mapPositions = GetMapPositions();

        int index = 0;
        var blPosition = bl.transform.position;
        spawnCount++;
        // Guards against spawnCount left below -1, for example by the rewind in gameContinue.
        if (spawnCount < 0) spawnCount = 0;

        if (RemoteFilesData.instance.noteDatas.Count > 0)
        {
            // Past the last note the track repeats: with 10 notes, tile 12 uses note 2 plus one
            // full lap, where a lap is ball speed × (last note time + firstJumpTime - delayTime).
            if (spawnCount >= RemoteFilesData.instance.noteDatas.Count)
            {
                blPosition.z = Ball.b.GetBalLSpeed() * (RemoteFilesData.instance.noteDatas[spawnCount % RemoteFilesData.instance.noteDatas.Count].timeAppear + firstJumpTime - delayTime);
                blPosition.z += (spawnCount / RemoteFilesData.instance.noteDatas.Count)
                                * Ball.b.GetBalLSpeed() * (RemoteFilesData.instance.noteDatas[RemoteFilesData.instance.noteDatas.Count - 1].timeAppear + firstJumpTime - delayTime);
            }
            else
            {
                blPosition.z = Ball.b.GetBalLSpeed() * (RemoteFilesData.instance.noteDatas[spawnCount].timeAppear + firstJumpTime - delayTime);
            }
        }
        else
        {
            // Without notes, tiles are spaced evenly Tile_Span apart.
            blPosition.z = RemoteCfg.GetFloat(RemoteCfg.Key.Tile_Span) * spawnCount;
        }
        
        // The first three tiles stay centered.
        if (spawnCount <= 2)
        {
            blPosition.x = 0;
        }
        else
        {
            if (spawnCount == 3)
            {
                // Maximum position to start environment
                index = Random.Range(mapPositions.Length - 2, mapPositions.Length);
            }
            else
            {
                index = Random.Range(0, mapPositions.Length);
            }

            // Three times in four the tile is forced to the opposite side of the previous one: a
            // same-sign pick (product above 0) is mirrored. If both previous and picked x are
            // about 0, the index moves to a neighbour, up in the normal layout and randomly up or
            // down in lanes where index 1 is the centre, so the tile leaves the middle.
            if (Random.Range(0, 4) != 0)
            {
                if (prevPosX * mapPositions[index] > 0)
                {
                    blPosition.x = -mapPositions[index];
                }
                else
                {
                    if (Mathf.Approximately(prevPosX, 0) && Mathf.Approximately(mapPositions[index], 0))
                    {
                        if (gamePlay == GAME_PLAY.NORMAL || Random.Range(0, 2) == 0)
                            index ++;
                        else
                            index --;
                    }
                    blPosition.x = mapPositions[index];
                }
            }
            else
            {
                // The remaining quarter keeps the raw pick, which may repeat a side.
                blPosition.x = mapPositions[index];
            }

            prevPosX = blPosition.x;
        }

        // Lead-in and closing markers (nodeID -1) are always centered.
        if (RemoteFilesData.instance.noteDatas.Count > 0  && RemoteFilesData.instance.noteDatas[spawnCount % RemoteFilesData.instance.noteDatas.Count].nodeID == -1)
        {
            blPosition.x = 0;
        }

        var isMoving = false;
        // swap and type are shared by the real tile and every decoy in this row.
        var swap = Random.Range(0, 2) == 0;

        var type = movingType;

        // Moving tiles appear only for non-open songs, local songs, or when the moving tutorial
        // flag is set.
        if (song.type != SONGTYPE.OPEN.ToString() || isLocalSong || RemoteCfg.GetBool(RemoteCfg.Key.Tile_Enable_MovingTutorial))
        {
            if (RemoteCfg.GetBool(RemoteCfg.Key.Tile_Enable_MovingNewRule))
            {
                // Always in endless laps; before that only when Tile_EndlessMovingOnly is off.
                if (Ball.b.endlessMode > 0 || (Ball.b.endlessMode == 0 && !RemoteCfg.GetBool(RemoteCfg.Key.Tile_EndlessMovingOnly)))
                {
                    if (gamePlay != GAME_PLAY.NORMAL && RemoteCfg.GetBool(RemoteCfg.Key.Tile_Enable_SwapFakeTiles))
                    {
                        // Tiles from movingTrigger to movingTrigger + movingNumberSwap inclusive
                        // move, and the last one schedules the next run. While the count is -1 the
                        // range is empty, and reaching movingTrigger - 1 only reschedules and
                        // raises the count.
                        isMoving = spawnCount >= movingTrigger &&
                                   spawnCount <= movingTrigger + movingNumberSwap;
                        if (spawnCount == movingTrigger + movingNumberSwap) SetMovingTrigger(true);
                    }
                    else // Only ramdom normal type
                    {
                        // For example movingTrigger 30 and movingNumber 2: tiles 30, 31 and 32
                        // move, and tile 32 calls SetMovingTrigger.
                        isMoving = spawnCount >= movingTrigger && spawnCount <= movingTrigger + movingNumber;
                        if (spawnCount == movingTrigger + movingNumber) SetMovingTrigger();
                    }
                }
                
            }
            else // OLD RULE
            {
                if (gamePlay == GAME_PLAY.NORMAL && (Ball.b.endlessMode > 0 || (Ball.b.endlessMode == 0 && !RemoteCfg.GetBool(RemoteCfg.Key.Tile_EndlessMovingOnly))))
                    isMoving = Random.Range(0, 10) == 0 && spawnCount > RemoteCfg.GetInt(RemoteCfg.Key.UpSpeedScore);
            }
        }

        var hasText = false;
        bool isTextNotBreak = false;
        // Text labels are placed only after the first pass of blocks has been spawned.
        if (spawnCount > blockList.Count)
        {
            // Each multiple of endlessTrigger, the tile count of one lap, gets an endless label;
            // from the second lap on the lap number is appended.
            if (spawnCount % endlessTrigger == 0)
            {
                if (spawnCount / endlessTrigger == 1)
                {
                    bl.text.SetText(LocalizationManager.instance.GetLocalizedValue("ENDLESS_MODE"));
                }
                else
                {
                    bl.text.SetText(LocalizationManager.instance.GetLocalizedValue("ENDLESS_MODE") + " "+ (spawnCount / endlessTrigger));
                }

                bl.text.text.fontSize = 40;
                hasText = true;
                isTextNotBreak = true;
            }

            // When the best-score tile already holds a label, the trigger moves one tile on, so
            // the next spawn is checked instead.
            if (spawnCount == highScoreTrigger)
            {
                if (!hasText)
                {
                    bl.text.SetText(LocalizationManager.instance.GetLocalizedValue("NEW_HIGHSCORE"));
                    bl.text.text.fontSize = 40;
                    hasText = true;
                    isTextNotBreak = true;
                }
                else
                {
                    highScoreTrigger ++;
                }
            }

            // Percent labels stop once endless starts; an occupied tile pushes its trigger one
            // tile on in the same way.
            if (percentTrigger.Contains(spawnCount) && spawnCount < endlessTrigger)
            {
                if (!hasText)
                {
                    bl.text.SetText(percentStrings[percentTrigger.IndexOf(spawnCount)]);
                    bl.text.text.fontSize = 48;
                    hasText = true;
                    isTextNotBreak = true;
                }
                else
                {
                    percentTrigger[percentTrigger.IndexOf(spawnCount)] = percentTrigger[percentTrigger.IndexOf(spawnCount)] + 1;
                }
            }
        }
        // Stars use index + 1 as the star count and skip the first-pass gate; they set hasText but
        // not isTextNotBreak, so the tile's text object is not activated for them.
        if (starsTrigger.Contains(spawnCount) && spawnCount < endlessTrigger)
        {
            if (!hasText)
            {
                GameItems.instance.starManager.SetStars(starsTrigger.IndexOf(spawnCount) + 1, bl.sq.transform.parent);
                hasText = true;
            }
            else
            {
                starsTrigger[starsTrigger.IndexOf(spawnCount)] = starsTrigger[starsTrigger.IndexOf(spawnCount)] + 1;
            }
        }

        // Any label or star centers the tile.
        if (hasText)
        {
            if (isTextNotBreak)
            {
                bl.text.gameObject.SetActive(true);
            }

            blPosition.x = 0;
            bl.text.transform.localPosition = textPosition;
            bl.transform.position = blPosition;
        }
        else
        {
            bl.ClearText();
            bl.transform.position = blPosition;
        }

        // The single diamond is hidden when its tile is the one being recycled, and during the
        // first pass.
        if (GameItems.instance.diamond.transform.parent == bl.sq.transform.parent || spawnCount <= blockList.Count)
        {
            GameItems.instance.diamond.SetActive(false);
        }

        // Chance per eligible tile is 1 in (int)(Diamond_SpawnRate × timeScale), since the int
        // Random.Range excludes its top; a product of 1 or less never yields 1, so no diamond
        // appears.
        if (spawnCount > blockList.Count && !hasText && !GameItems.instance.diamond.activeSelf
            && Random.Range(0, (int) (RemoteCfg.GetInt(RemoteCfg.Key.Diamond_SpawnRate) * Ball.b.timeScale)) == 1)
        {
            GameItems.instance.diamond.SetActive(true);
            GameItems.instance.diamond.transform.SetParent(bl.sq.transform.parent, false);
        }

        
        // Set block skin by theme
        bl.SetSkin(skinSet[currentBg]);
        bl.SetEffectTexture(skinSet[currentBg]);
        // Fake tiles from this tile's previous spawn are dropped before new decoys register.
        bl.ClearFakeTiles();
        
        // Three lanes: one inactive clone for each lane whose x differs from the real tile's. When
        // moving, each decoy registers on the real tile as a fake tile; with no inactive clone
        // left the lane stays empty.
        if (gamePlay == GAME_PLAY.GRID3)
        {
            for (var i = 0; i < mapPositions.Length; i++)
            {
                if (Mathf.Approximately(blPosition.x, mapPositions[i])) continue;
                for (var j = 0; j < cloneList.Count; j++)
                {
                    if (cloneList[j].gameObject.activeSelf) continue;
                    var position = blPosition;
                    position.x = mapPositions[i];
                    cloneList[j].transform.position = position;
                    cloneList[j].gameObject.SetActive(true);
                    cloneList[j].Moving(isMoving, type, swap, gamePlay != GAME_PLAY.NORMAL);
                    cloneList[j].FlyEffect();
                    if (isMoving) bl.AddFakeTiles(cloneList[j].gameObject);
                    break;
                }
            }
        }
        else if (gamePlay == GAME_PLAY.GRID2)
        {
            // Two lanes place one decoy: a side tile gets it in the centre, a centred tile gets it
            // on a random side. If no lane matches, indexPosition stays 0 and the decoy goes to
            // the centre.
            var indexPosition = 0;
            for (var i = 0; i < mapPositions.Length; i++)
            {
                if (Mathf.Approximately(blPosition.x, mapPositions[i]))
                {
                    indexPosition = i;
                    break;
                }
            }

            for (var i = 0; i < cloneList.Count; i++)
            {
                if (cloneList[i].gameObject.activeSelf) continue;
                var position = blPosition;
                if (indexPosition == 0 || indexPosition == 2)
                {
                    position.x = mapPositions[1];
                }
                else if (Random.Range(0, 2) == 0)
                {
                    position.x = mapPositions[0];
                }
                else
                {
                    position.x = mapPositions[2];
                }
                cloneList[i].transform.position = position;
                cloneList[i].gameObject.SetActive(true);
                cloneList[i].Moving(isMoving, type, swap, gamePlay != GAME_PLAY.NORMAL);
                cloneList[i].FlyEffect();
                if (isMoving) bl.AddFakeTiles(cloneList[i].gameObject);
                break;
            }
        }

        // The real tile itself moves only in the normal layout; in lanes the movement belongs to
        // the decoys.
        bl.Moving(isMoving && gamePlay == GAME_PLAY.NORMAL, type, swap, gamePlay != GAME_PLAY.NORMAL);
        if (isMoving && gamePlay == GAME_PLAY.NORMAL) lastMovingObject = bl;
        bl.FlyEffect();

        if (bl.topFire != null) bl.topFire.gameObject.SetActive(false);
        bl.hitShadow.gameObject.SetActive(false);

        bl.SetOrdering(false);

        // Autoplay keeps spawned tiles in spawn order; gameStart drops the first one.
        if (Configuration.instance.isAutoPlay)
        {
            blockQueue.Enqueue(bl.transform);
        }

        bl.ResetCombo();
    }

    int movingType = 1;

    /// <summary>
    /// Schedules the next run 5 below to 4 above Tile_MovingFrequency tiles ahead, as the int
    /// Random.Range excludes its top: frequency 20 at tile 40 gives 55 to 64. The swap call raises
    /// only movingNumberSwap; the normal call picks movingType (0 to 3 with new types, else 0) and
    /// raises movingNumber, each capped at Tile_MovingMaxNumber.
    /// </summary>
    void SetMovingTrigger(bool isSwap = false)
    {
        movingTrigger = spawnCount + Random.Range(RemoteCfg.GetInt(RemoteCfg.Key.Tile_MovingFrequency) - 5, RemoteCfg.GetInt(RemoteCfg.Key.Tile_MovingFrequency) + 5);
        if (isSwap)
        {
            if (movingNumberSwap < RemoteCfg.GetInt(RemoteCfg.Key.Tile_MovingMaxNumber)) movingNumberSwap++;
        }
        else // Normal
        {
            if (RemoteCfg.GetBool(RemoteCfg.Key.Tile_Enable_MovingNewType))
            {
                movingType = Random.Range(0, 4);
            }
            else
            {
                movingType = 0;
            }
            if (movingNumber < RemoteCfg.GetInt(RemoteCfg.Key.Tile_MovingMaxNumber)) movingNumber++;
        }
    }

    /// <summary>
    /// Lays out the whole track: every block gets the base scale and is spawned in list order, so
    /// block i becomes tile spawnCount + 1 + i. Clones are only rescaled here; Spawn places them.
    /// </summary>
    public void generate()
    {
        for (var i = 0; i < blockList.Count; i++)
        {
            var block = blockList[i];
            block.sq.transform.localScale = blockScale;
            Spawn(block);
        }

        // ResetGame puts the ball on the first block, so its combo object is hidden.
        if (blockList[0].combo != null)
        {
            blockList[0].combo.SetActive(false);
        }

        for (var i = 0; i < cloneList.Count; i++)
        {
            cloneList[i].sq.transform.localScale = blockScale;
        }
    }

    public void gameStart()
    {
        // Resumes from savedMusicTime after a replay, otherwise starts from the first tile's time.
        if (GameController.controller.replayCount > 0)
        {
            PlayMusic(true);
        }
        else
        {
            PlayMusic(false);
        }

        // The first queued tile is blockList[0], where ResetGame put the ball.
        if (Configuration.instance.isAutoPlay && blockQueue.Count > 0)
        {
            blockQueue.Dequeue();
        }          
    }

    /// <summary>
    /// Volume follows the music setting. A fresh start seeks to delayTime + FixLatency; if that is
    /// negative, e.g. delayTime 0 with latency -0.1, PlayMusicDelay starts playback 0.1 seconds
    /// later instead of at once.
    /// </summary>
    public void PlayMusic(bool isContinue = false)
    {

        if (!Configuration.instance.MusicIsOn())
        {
            SuperpoweredSDK.instance.SetVolume(0);
        }
        else
        {
            SuperpoweredSDK.instance.SetVolume(1);
        }
        
        var time = 0f;
        if (isContinue)
        {
            time = savedMusicTime;
        }
        else
        {
            time = delayTime + RemoteCfg.GetFloat(RemoteCfg.Key.FixLatency);
        }
        SuperpoweredSDK.instance.SetPosition(time, time < 0);
        if (time < 0)
        {
            StartCoroutine(PlayMusicDelay(-time));
        }
        else
        {
            SuperpoweredSDK.instance.SmoothPlay();
        }
    }

    /// <summary>
    /// Waits the given seconds, then plays; the parameter hides the delayTime field inside this
    /// method.
    /// </summary>
    public IEnumerator PlayMusicDelay(float delayTime)
    {
        yield return new WaitForSeconds(delayTime);
        SuperpoweredSDK.instance.SmoothPlay();
    }

    public float GetMusicTime()
    {
        // Removes the FixLatency that PlayMusic adds, giving time on the same scale as note times
        // and delayTime.
        return SuperpoweredSDK.instance.GetPosition() - RemoteCfg.GetFloat(RemoteCfg.Key.FixLatency);
    }

    /// <summary>
    /// Tile index that shows the new-highscore label; starts at the best score.
    /// </summary>
    int highScoreTrigger;
    int endlessTrigger;
    /// <summary>
    /// Tiles for the 20, 40, 60 and 80 percent labels.
    /// </summary>
    List<int> percentTrigger;
    /// <summary>
    /// Tiles for the first, second and third star.
    /// </summary>
    List<int> starsTrigger;

    /// <summary>
    /// Resets a round: layout, moving counts, coroutines, label triggers, skin and scenery, then
    /// rebuilds the track through ResetGame.
    /// </summary>
    public void gamePrepare()
    {
        gamePlay = GAME_PLAY.NORMAL;
        movingNumber = -1;
        movingNumberSwap = -1;

        StopAllCoroutines();

        highScoreTrigger = CoreData.GetBestScore(song.path);
        // Without notes, e.g. fullTime 120 and jumpTime 0.5: 240 jumps, tileTotal 241, percent
        // labels at 48, 96, 144, 192 and stars at 79, 158 and 239.
        var numberJump = fullTime/jumpTime;

        int tileTotal;
        if (RemoteFilesData.instance.noteDatas.Count > 0)
        {
            // With notes, one lap is the note count including the added markers.
            numberJump = RemoteFilesData.instance.noteDatas.Count;
            tileTotal = RemoteFilesData.instance.noteDatas.Count;
        }
        else
        {
            tileTotal = (int) numberJump + 1;
        }
        
        endlessTrigger = tileTotal;

        percentTrigger = new List<int>{
            (int) (numberJump * 0.2f),
            (int) (numberJump * 0.4f),
            (int) (numberJump * 0.6f),
            (int) (numberJump * 0.8f)
        };

        starsTrigger = new List<int>{
            (int) (numberJump * 0.33f),
            (int) (numberJump * 0.66f),
            endlessTrigger - 2
        };

        GameItems.instance.starManager.Deactive();

        currentJumpNote = 0;
        spawnCount = -1;
        ResetBlock();

        // Trees are rebuilt each round. For themes other than 1 and 2, children of the first two
        // children are collected in pairs by index, so the second child needs at least as many
        // children as the first.
        if (trees != null)
        {
            if (cloneTrees != null) Destroy(cloneTrees);
            cloneTrees = Instantiate(trees);

            if (themeId != 1 && themeId != 2)
            {
                var count = cloneTrees.transform.GetChild(0).childCount;

                colorySprites = new List<SpriteRenderer>();
                for (var i = 0; i < count; i++)
                {
                    colorySprites.Add(cloneTrees.transform.GetChild(0).GetChild(i).GetComponent<SpriteRenderer>());
                    colorySprites.Add(cloneTrees.transform.GetChild(1).GetChild(i).GetComponent<SpriteRenderer>());
                }
                foreach (var sr in colorySprites)
                {
                    // A theme knob sprite takes priority; otherwise the sprite is tinted with
                    // colorSub.
                    if (skinSet.Length > currentBg && skinSet[currentBg].knob != null)
                    {
                        sr.sprite = skinSet[currentBg].knob;
                    }
                    else if (colorSub != null && colorSub.Length > currentBg)
                    {
                        sr.color = colorSub[currentBg];
                    }
                }
            }
        }

        if (coloryImage != null && colorSub != null && colorSub.Length > currentBg) coloryImage.color = colorSub[currentBg];

        ResetGame();
    }

    List<SpriteRenderer> colorySprites = new List<SpriteRenderer>();

    /// <summary>
    /// Rewinds spawnCount, then rebuilds the track from there. With notes, the note index steps
    /// back one and spawnCount = lap × note count + index - 1: lap 1, 50 notes, index 11 to 10
    /// gives 59, so the first rebuilt tile is 60. Without notes it steps back Tile_Total tiles.
    /// </summary>
    public void gameContinue()
    {
        if (RemoteFilesData.instance.noteDatas.Count > 0)
        {
            currentJumpNote--;
            spawnCount = Ball.b.endlessMode * RemoteFilesData.instance.noteDatas.Count + currentJumpNote - 1;
        }
        else
        {
            spawnCount -= RemoteCfg.GetInt(RemoteCfg.Key.Tile_Total);
        }

        ResetBlock(true);
        ResetGame();

        // After the rebuild every block is centered, stilled and stripped of fake tiles, and all
        // clones are hidden, so the resumed track is a straight row.
        foreach (var b in blockList)
        {
            b.gameObject.SetActive(true);
            b.transform.position = Util.SetPositionX(b.transform.position, 0);
            b.Moving(false, 0, false, false);
            b.ClearFakeTiles();

            foreach (var bl in cloneList)
            {
                bl.gameObject.SetActive(false);
            }
        }
        blockList[0].sq.transform.localScale = blockScale;
        blockList[0].ClearText();

        // A star marker still under the first block is removed; the check compares the name of the
        // star parent's parent with the first block's name.
        if (GameItems.instance.starManager.IsActive() && GameItems.instance.starManager.transform.parent != null
                                                      && GameItems.instance.starManager.transform.parent.parent.gameObject.name == blockList[0].gameObject.name)
        {
            GameItems.instance.starManager.Deactive();
        }
    }

    /// <summary>
    /// Rebuild shared by prepare and continue: clears Platform's static update flags, schedules the
    /// next moving run, resets the target scale and autoplay queue, regenerates the track, then
    /// puts the ball on the first block and the camera 7 units behind it.
    /// </summary>
    void ResetGame()
    {
        Platform.updatedTextures = false;
        Platform.updatedColors = false;
        Platform.updatedSkin = false;
        SetMovingTrigger();
        blockScaleCurrent = blockScale;

        blockQueue.Clear();

        generate();

        if (roadOverlay != null) roadOverlay.gameObject.SetActive(false);

        Ball.b.EnableBall(blockList[0].transform.position.z);

        var newCameraPos = followCamera.transform.position;
        var ballPos = Ball.b.transCache.position;
        newCameraPos.z = ballPos.z - 7f;
        newCameraPos.x = 0;
        followCamera.transform.position = newCameraPos;

        GameItems.instance.diamond.SetActive(false);

        // Ground parts are laid end to end from 5 units ahead of the camera: camera z 3 gives
        // parts at 8, 48 and 88.
        var footer = followCamera.transform.position.z + 5;
        foreach (var part in groundParts)
        {
            part.transform.localPosition = Util.SetPositionZ(part.transform.localPosition, footer);
            footer += groundPathLength;
        }
    }

    /// <summary>
    /// Shows the blocks and applies the current skin. A fresh round picks a random skin while a
    /// continue keeps currentBg; a running background fade is stopped and only the current
    /// background stays visible.
    /// </summary>
    void ResetBlock(bool isContinue = false)
    {
        if (blockList.Count > 0)
        {
            foreach (var bl in blockList)
            {
                bl.gameObject.SetActive(true);
                bl.anim.StopPlayback();
            }

            if (!isContinue)
                currentBg = Random.Range(0, skinSet.Length);

            if (bgCoroutine != null)
            {
                StopCoroutine(bgCoroutine);
                onTransition = false;
            }

            for (var i = 0; i < skinSet.Length; i++)
            {
                skinSet[i].bg.transform.gameObject.SetActive(false);
            }

            skinSet[currentBg].bg.transform.gameObject.SetActive(true);
        }

        if (cloneList.Count > 0)
        {
            // Decoys take the block colour darkened 30% toward black, or the neon skin when
            // Enable_NeonTiles is set.
            var bgColor = Color.Lerp(skinSet[currentBg].blockColor, Color.black, 0.3f);
            for (var i = 0; i < cloneList.Count; i++)
            {
                if (RemoteCfg.GetBool(RemoteCfg.Key.Enable_NeonTiles))
                {
                    cloneList[i].SetSkin(skinSet[currentBg]);
                }
                else
                {
                    cloneList[i].SetColor(bgColor);
                }
            }
        }

        for (var i = 0; i < groundParts.Count; i++)
        {
            if (skinSet[currentBg].road != null)
            {
                // sharedMaterial changes the material asset itself, so every renderer using it
                // gets the road texture.
                groundParts[i].sharedMaterial.SetTexture("_MainTex", skinSet[currentBg].road);
            }
        }
        
        if (PosterManager.instance != null)
        {
            PosterManager.instance.Reset(currentBg);
        }
    }

    /// <summary>
    /// Hides every tile, turns off the ball and fades the music out over 0.1 seconds.
    /// </summary>
    public void gameOver()
    {
        foreach (var block in blockList)
        {
            block.gameObject.SetActive(false);
        }

        foreach (var clone in cloneList)
        {
            clone.gameObject.SetActive(false);
        }

        Ball.b.DeactiveBall();
        SuperpoweredSDK.instance.SmoothPause(0.1f);
    }

    public void onGame()
    {
        // Layout cycles every Distance_Interval tiles through NORMAL, two lanes, NORMAL, three
        // lanes, and the lane layouts need isNewChallenge. Interval 25 and spawnCount 80 give
        // stage 3, three lanes.
        var spawnSequence = (spawnCount / RemoteCfg.GetInt(RemoteCfg.Key.Distance_Interval));

        switch (spawnSequence % 4)
        {
            case 1:
                gamePlay = isNewChallenge ? GAME_PLAY.GRID2 : GAME_PLAY.NORMAL;
                break;
            case 2:
                gamePlay = GAME_PLAY.NORMAL;
                break;
            case 3:
                gamePlay = isNewChallenge ? GAME_PLAY.GRID3 : GAME_PLAY.NORMAL;
                break;
            case 0:
                gamePlay = GAME_PLAY.NORMAL;
                break;
        }
        
        // Past the first pass, each stage boundary counted from blockTotal starts a fade, if none
        // runs and more than one skin exists: blockTotal 10 and interval 25 fire at tiles 35, 60
        // and so on.
        if (!onTransition && spawnCount > blockTotal && (spawnCount - blockTotal) % RemoteCfg.GetInt(RemoteCfg.Key.Distance_Interval) == 0 && skinSet.Length > 1)
        {
            SwitchBackGround();
        }
    }

    public void offGame()
    {
    }

    /// <summary>
    /// Recycles the named block, or blockList[0] if none matches, to its next spot ahead and turns
    /// off its particle system.
    /// </summary>
    public void HitByColector(string name)
    {
        var block = GetBlockByName(name);
        Spawn(block);
        block.ps.Stop();
        block.ps.gameObject.SetActive(false);
    }

    public void ChangeBlockSize(int perfectCount)
    {
        StartCoroutine(UpdateBlockSize(perfectCount));
    }

    /// <summary>
    /// Grows (positive) or shrinks (negative) tiles by Tile_DeltaSize in width over about 0.2
    /// seconds, changing z in proportion and never y. Each frame steps Tile_DeltaSize × first
    /// frame's deltaTime / 0.2: delta 0.1 at 0.02 s frames gives 0.01 per frame for 10 frames. It
    /// runs only if the first block stays within Tile_MinSize and Tile_MaxSize, and
    /// blockScaleCurrent moves by the full Tile_DeltaSize at once.
    /// </summary>
    IEnumerator UpdateBlockSize(int perfectCount)
    {
        var deltaSize = RemoteCfg.GetFloat(RemoteCfg.Key.Tile_DeltaSize) * Time.deltaTime / 0.2f;
        var incrementScale = new Vector3(1, 0, blockScaleCurrent.z / blockScaleCurrent.x) * deltaSize;
        var total = RemoteCfg.GetFloat(RemoteCfg.Key.Tile_DeltaSize);
        if ((perfectCount < 0 && blockList[0].sq.transform.localScale.x - RemoteCfg.GetFloat(RemoteCfg.Key.Tile_DeltaSize) > RemoteCfg.GetFloat(RemoteCfg.Key.Tile_MinSize))
                    || (perfectCount > 0 && blockList[0].sq.transform.localScale.x + RemoteCfg.GetFloat(RemoteCfg.Key.Tile_DeltaSize) < RemoteCfg.GetFloat(RemoteCfg.Key.Tile_MaxSize)))
        {
            if (perfectCount > 0)
            {
                blockScaleCurrent += incrementScale * 0.2f / Time.deltaTime;
            }
            else
            {
                blockScaleCurrent -= incrementScale * 0.2f / Time.deltaTime;
            }
            
            while (total > 0)
            {
                total -= deltaSize;

                foreach (var block in blockList)
                {
                    // Blocks as wide as scaleTextSize.x or wider keep their size; clones are
                    // always resized.
                    if (block.sq.transform.localScale.x < scaleTextSize.x)
                    {
                        if (perfectCount > 0)
                        {
                            block.sq.transform.localScale += incrementScale;
                        }
                        else
                        {
                            block.sq.transform.localScale -= incrementScale;
                        }
                        
                    }
                }

                foreach (var clone in cloneList)
                {
                    if (perfectCount > 0)
                    {
                        clone.sq.transform.localScale += incrementScale;
                    }
                    else
                    {
                        clone.sq.transform.localScale -= incrementScale;
                    }
                }

                yield return null;
            }
        }
    }

    /// <summary>
    /// Finds the visible background and fades to the next skin, wrapping from the last to the
    /// first; onTransition stays set until BackgroundTransition ends.
    /// </summary>
    public void SwitchBackGround()
    {
        onTransition = true;
        for (var i = 0; i < skinSet.Length; i++)
        {
            if (skinSet[i].bg.transform.gameObject.activeSelf)
            {
                var next = i + 1;
                if (next == skinSet.Length)
                {
                    next = 0;
                }
                bgCoroutine = StartCoroutine(BackgroundTransition(i, next));
                break;
            }
        }
    }

    /// <summary>
    /// Fades backgrounds over 4 seconds (2 for theme 9) and blends tiles, decoys, scenery and road
    /// to the next skin. currentBg switches at the start, so tiles spawned during the fade already
    /// take the new skin.
    /// </summary>
    IEnumerator BackgroundTransition(int current, int next)
    {
        skinSet[next].bg.transform.gameObject.SetActive(true);

        var transition = 4f;
        if (themeId == 9) transition = 2f;

        if (PosterManager.instance != null) PosterManager.instance.SwitchBackGround(current, next, transition);

        currentBg = next;
        skinSet[current].bg.CrossFadeAlpha(0f, transition, false);
        skinSet[next].bg.canvasRenderer.SetAlpha(0f);
        skinSet[next].bg.CrossFadeAlpha(1f, transition, false);

        if (RemoteCfg.GetBool(RemoteCfg.Key.Enable_NeonTiles))
        {
            Platform.updatedSkin = false;
            for (var i = 0; i < blockList.Count; i++)
            {
                blockList[i].SetSkin(skinSet[next], 1);
            }

            for (var i = 0; i < cloneList.Count; i++)
            {
                cloneList[i].SetSkin(skinSet[next], 1);
            }
        }

        var time = 0f;
        var updateKnobBool = false;
        var updateTextureBool = false;
        while (time < transition)
        {
            time += Time.deltaTime;
            var color = Color.Lerp(skinSet[current].blockColor, skinSet[next].blockColor, time / transition);
            // At the halfway point the road overlay fade starts, guarded by the overlay being
            // inactive, and block effect textures switch once.
            if (time > transition / 2)
            {
                if (roadOverlay != null && !roadOverlay.gameObject.activeSelf)
                    StartCoroutine(RoadTransition());
                if (!updateTextureBool)
                {
                    updateTextureBool = true;
                    Platform.updatedTextures = false;
                    for (var i = 0; i < blockList.Count; i++)
                    {
                        blockList[i].SetEffectTexture(skinSet[next]);
                    }
                }
            }

            if (RemoteCfg.GetBool(RemoteCfg.Key.Enable_NeonTiles))
            {
                for (var i = 0; i < blockList.Count; i++)
                {
                    blockList[i].SwitchColor(time / transition);
                }

                for (var i = 0; i < cloneList.Count; i++)
                {
                    cloneList[i].SwitchColor(time / transition);
                }
            }
            else
            {
                Platform.updatedColors = false;
                for (var i = 0; i < blockList.Count; i++)
                {
                    var block = blockList[i];
                    // Only blocks ahead of burnPosition are recolored; clones get the blended
                    // colour darkened 30%, as in ResetBlock.
                    if (block.transform.position.z > burnPosition)
                        block.SetColor(color);
                }

                var clone_color = Color.Lerp(color, Color.black, 0.3f);
                for (var i = 0; i < cloneList.Count; i++)
                {
                    cloneList[i].SetColor(clone_color);
                }
            }

            // Knob sprites swap once at the halfway point; without a knob the scenery and image
            // blend from colorSub[current] to colorSub[next].
            if (skinSet[next].knob != null)
            {
                if (!updateKnobBool && time > transition / 2)
                {
                    updateKnobBool = true;
                    foreach (var sr in colorySprites)
                    {
                        sr.sprite = skinSet[next].knob;
                    }
                }
            }
            else
            if (colorSub != null && colorSub.Length > 0)
            {
                color = Color.Lerp(colorSub[current], colorSub[next], time / transition);

                if (coloryImage != null) coloryImage.color = color;

                foreach (var sr in colorySprites)
                {
                    sr.color = color;
                }
            }

            yield return null;
        }

        // Afterwards the overlay is hidden, neon tiles reset and the old background deactivated.
        if (roadOverlay != null) roadOverlay.gameObject.SetActive(false);

        if (RemoteCfg.GetBool(RemoteCfg.Key.Enable_NeonTiles))
        {
            for (var i = 0; i < blockList.Count; i++)
            {
                blockList[i].Reset();
            }

            for (var i = 0; i < cloneList.Count; i++)
            {
                cloneList[i].Reset();
            }
        }

        skinSet[current].bg.transform.gameObject.SetActive(false);
        onTransition = false;
    }
    
    /// <summary>
    /// Fades the overlay in over 0.15 seconds in the new skin's roadColor, swaps the road texture
    /// while covered, then fades out over the same time. It reads currentBg, which
    /// BackgroundTransition has already moved to the new skin.
    /// </summary>
    IEnumerator RoadTransition()
    {
        var transition = 0.15f;
        var time = 0f;
        roadOverlay.gameObject.SetActive(true);

        while (time < transition)
        {
            time += Time.deltaTime;
            var color = skinSet[currentBg].roadColor;
            color.a = time / transition;

            roadOverlay.color = color;
            yield return null;
        }
        for (var i = 0; i < groundParts.Count; i++)
        {
            if (skinSet[currentBg].road != null)
            {
                groundParts[i].sharedMaterial.SetTexture("_MainTex", skinSet[currentBg].road);
            }
        }
        while (time > 0)
        {
            time -= Time.deltaTime;
            var color = skinSet[currentBg].roadColor;
            color.a = time / transition;

            roadOverlay.color = color;
            yield return null;
        }
    }

    /// <summary>
    /// Linear search by GameObject name; null or no match returns the first block.
    /// </summary>
    public Platform GetBlockByName(string name)
    {
        var block = blockList[0];
        if (name != null)
        {
            for (var i = 0; i < blockList.Count; i++)
            {
                if (name == blockList[i].gameObject.name)
                {
                    block = blockList[i];
                    break;
                }
            }
        }

        return block;
    }

    /// <summary>
    /// Hides every decoy in the row at z, compared with Mathf.Approximately.
    /// </summary>
    public void ClearClone(float z)
    {
        foreach (var clone in cloneList)
        {
            if (Mathf.Approximately(clone.transform.position.z, z))
            {
                StartCoroutine(clone.Hide());
            }
        }
    }

    /// <summary>
    /// Calls SwitchPosition on every real block except the one at z.
    /// </summary>
    public void SwitchPosition(float z)
    {
        foreach (var block in s.blockList)
        {
            if (!Mathf.Approximately(block.transform.position.z, z))
            {
                block.SwitchPosition();
            }
        }
    }

    /// <summary>
    /// Restarts FadeInOut from time 0 on each block whose animator object is active.
    /// </summary>
    public void CenterPerfectEffect()
    {
        foreach (var block in blockList)
        {
            if (block.anim.gameObject.activeSelf)
            {
                block.anim.Play("FadeInOut", -1, 0F);
            }
        }
    }

    /// <summary>
    /// Local position of a label on its tile.
    /// </summary>
    private Vector3 textPosition = new Vector3(0, 2f, 0.5f);

    /// <summary>
    /// Label texts matched by index to percentTrigger.
    /// </summary>
    private string[] percentStrings = new[] { "20%", "40%", "60%", "80%"};

    /// <summary>
    /// Tiles in spawn order, filled only in autoplay; ResetGame clears it.
    /// </summary>
    public Queue<Transform> blockQueue = new Queue<Transform>();
}
