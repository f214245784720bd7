/*
 * A tile that is loaded as a prefab, wired up by Make and then animated each frame in Update.
 * Update handles a fly-in, a side-to-side sweep along curve_moving, and a short sink after a hit.
 * Make must run first, because nearly every other method uses the child references it fills; Start
 * fills the container and sag values that Update needs. The static fields are shared by all tiles:
 * a sorting-order counter, the prefab type picked by GetDefault, and three flags that let shared
 * materials be written once instead of once per tile. Hit reacts to a landing by darkening the
 * materials, playing effects and asking the spawner to swap positions. A clone strips its effects,
 * starts inactive and can trade places with its registered fake tiles through SwitchPosition.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Platform : MonoBehaviour
{
    [HideInInspector] public bool forward = false;
    [HideInInspector] public GameObject sq;
    /// <summary>
    /// Shared by all tiles and moved by SetOrdering, so each neon tile drawn later gets a lower
    /// sorting order than the one before it.
    /// </summary>
    public static int currentOrder = 100;
    /// <summary>
    /// Static, so it holds the result of the last GetDefault call for every tile; Make and GetColor
    /// branch on it.
    /// </summary>
    public static PLATFORM_TYPE type = PLATFORM_TYPE.Platform;
    [HideInInspector] public Material[] ma;
    [HideInInspector] public SpriteRenderer[] sr;
    [HideInInspector] public Animator anim;
    [HideInInspector] public ParticleSystem ps;
    [HideInInspector] public ParticleSystem.EmissionModule psEmi;
    [HideInInspector] public ParticleSystem.MainModule psMain;
    [HideInInspector] public ParticleSystem.SizeOverLifetimeModule psSize;
    [HideInInspector] public LineBreak text;
    [HideInInspector] public SpriteRenderer topFire;

    bool isMoving;

    /// <summary>
    /// Number of fake tiles lying at or left of this tile's x, counted in Moving and walked up and
    /// down by SwitchPosition.
    /// </summary>
    int order;
    /// <summary>
    /// Index in fakeTiles of the tile to swap places with on the next SwitchPosition.
    /// </summary>
    int fakeOrder = 0;
    bool forwardFake = true;
    float sinkTime;
    public AnimationCurve curve;
    public AnimationCurve curve_moving;
    float flyTime;
    Vector3 flyStartPosition;
    Vector3 flyEndPosition;
    [HideInInspector]
    public float center, distance;
    [HideInInspector]
    float currentTime;
    float movingTime;
    Transform container;
    float sag;
    Color fireColor = Color.black;
    Vector3 move = new Vector3(0.1f, 0f, 0f);
    List<GameObject> fakeTiles = new List<GameObject>();
    bool isClone = false;
    [HideInInspector] public HitShadowAnim hitShadow;
    [HideInInspector] public SpriteRenderer hitShadowSprite;
    [HideInInspector] public ParticleSystemRenderer psRenderer;
    [HideInInspector] public GameObject combo;
    [HideInInspector] public Material comboMa;

    /// <summary>
    /// Once SetColor or SetSkin writes the shared materials, these flags make later calls from any
    /// tile skip the write until something sets the flag back to false, as Hit does for
    /// updatedColors.
    /// </summary>
    public static bool updatedColors = false;
    public static bool updatedSkin = false;
    public static bool updatedTextures = false;

    public static GameObject GetDefault()
    {
        // The neon setting takes priority over the theme; otherwise LAVA and JUNGLE use the
        // Platform7 prefab.
        if (RemoteCfg.GetBool(RemoteCfg.Key.Enable_NeonTiles))
        {
            type = PLATFORM_TYPE.PlatformNew;
        }
        else
        {
            if (Spawner.s.themeId == (int)TILE_SKIN.LAVA || Spawner.s.themeId == (int)TILE_SKIN.JUNGLE)
            {
                type = PLATFORM_TYPE.Platform7;
            }
            else
            {
                type = PLATFORM_TYPE.Platform;
            }
        }
        // Returns the prefab asset loaded from Resources under "Platform/" plus the enum name; the
        // caller has to instantiate it.
        GameObject platformGO = Resources.Load<GameObject>("Platform/" + type.ToString());
        return platformGO;
    }

    public void ClearFakeTiles()
    {
        fakeTiles.Clear();
    }

    public void AddFakeTiles(GameObject fakeTile)
    {
        fakeTiles.Add(fakeTile);
    }
    
    public void Make(bool isClone = false)
    {
        this.isClone = isClone;
        sq = transform.Find("Container/Square").gameObject;
        ps =  sq.transform.Find("PS").GetComponent<ParticleSystem>();
        psRenderer = ps.transform.GetComponent<ParticleSystemRenderer>();
        // Only the plain Platform prefab has a Combo child, so combo stays null for the other
        // types and callers check it before use.
        if (type == PLATFORM_TYPE.Platform)
        {
            combo = sq.transform.Find("Combo").gameObject;
            // The second shared material of the combo mesh; ComboEffect and ResetCombo fade its
            // _TintColor alpha.
            comboMa = combo.GetComponent<MeshRenderer>().sharedMaterials[1];
        }

        if (RemoteCfg.GetBool(RemoteCfg.Key.Enable_NeonTiles))
        {
            sr = new SpriteRenderer[2];
            sr[0] = sq.transform.Find("TOP1").GetComponent<SpriteRenderer>();
            sr[1] = sq.transform.Find("TOP2").GetComponent<SpriteRenderer>();
            // Neon tiles are drawn with the two sprites, so there are no materials for SetColor or
            // SetSkin to tint.
            ma = new Material[0];
        }
        else if (sq.transform.Find("Obj/Stroke") != null)
        {            
            ma = sq.transform.Find("Obj/Color").GetComponent<MeshRenderer>().sharedMaterials;
            // Union removes duplicates, so a material used by both the Color and Stroke meshes
            // appears once in ma.
            ma = ma.Union(sq.transform.Find("Obj/Stroke").GetComponent<MeshRenderer>().sharedMaterials).ToArray();
        }
        else
        {
            ma = sq.GetComponent<MeshRenderer>().sharedMaterials;
        }

        anim = sq.transform.Find("Perfect").GetComponent<Animator>();
        text = transform.Find("Container/Text").GetComponent<LineBreak>();
        hitShadow = sq.transform.Find("HitShadow").GetComponent<HitShadowAnim>();
        hitShadowSprite = hitShadow.transform.GetComponent<SpriteRenderer>();
        if (sq.transform.Find("TOP-FIRE") != null)
        {
            topFire = sq.transform.Find("TOP-FIRE").GetComponent<SpriteRenderer>();
        }

        if (!isClone)
        {
            // Hit finds the star that belongs to this tile by comparing object names, so the real
            // tile gets a name taken from the spawner's block count.
            gameObject.name = Spawner.s.blockList.Count.ToString() + "";
            psMain = ps.main;
            psSize = ps.sizeOverLifetime;
            psEmi = ps.emission;
        }
        else
        {
            // A clone loses its text, particles, perfect animator and hit shadow, so ClearText and
            // Hit, which use them, work only on the real tile.
            sq.tag = "BlockClone";

            if (topFire != null)
            {
                topFire.gameObject.SetActive(true);
            }

            // Narrows the clone's collider by 0.3 along x.
            sq.GetComponent<BoxCollider>().size -= Vector3.right * 0.3f;
            Destroy(text.gameObject);
            Destroy(ps.gameObject);
            Destroy(anim.gameObject);
            Destroy(hitShadow.gameObject);
            if (sq.transform.Find("Obj/Stroke") != null && !RemoteCfg.GetBool(RemoteCfg.Key.Enable_NeonTiles))
            {
                sq.transform.Find("Obj/Stroke").gameObject.SetActive(false);
                // The clone shows only the stroke material, copied onto the Color mesh with
                // emission turned off. This is a shared material, so the change reaches every
                // renderer using it. ma is then read again so SetColor tints that material.
                sq.transform.Find("Obj/Color").GetComponent<MeshRenderer>().sharedMaterial = sq.transform.Find("Obj/Stroke").GetComponent<MeshRenderer>().sharedMaterial;
                sq.transform.Find("Obj/Color").GetComponent<MeshRenderer>().sharedMaterial.DisableKeyword("_EMISSION");
                ma = sq.transform.Find("Obj/Color").GetComponent<MeshRenderer>().sharedMaterials;
            }
            gameObject.SetActive(false);
        }        
    }

    public void SetOrdering(bool isClone = false)
    {
        if (RemoteCfg.GetBool(RemoteCfg.Key.Enable_NeonTiles))
        {
            // Steps down by 2 and wraps back to 100 once it drops below 50. The tile at 52 becomes
            // 50/51, and the next tile gets 100/101, because 48 is under the limit. Clones are set
            // to 48/49 instead, below every real tile.
            currentOrder = currentOrder - 2;
            if (currentOrder < 50)
            {
                currentOrder = 100;
            }
            sr[0].sortingOrder = currentOrder;
            sr[1].sortingOrder = currentOrder + 1;

            if (isClone)
            {
                sr[0].sortingOrder = 48;
                sr[1].sortingOrder = 49;
            }
        }
    }

    /// <summary>
    /// The shadow sprite is set on each tile. The particle texture goes onto a shared material, so
    /// updatedTextures limits that write to one.
    /// </summary>
    public void SetEffectTexture(SkinSet skin)
    {
        if (RemoteCfg.GetBool(RemoteCfg.Key.Enable_NeonTiles))
        {
            if (hitShadowSprite != null)
            {
                hitShadowSprite.sprite = skin.shadowSprite;
            }

            if (psRenderer != null && !updatedTextures)
            {
                psRenderer.sharedMaterial.SetTexture("_MainTex", skin.psTexture);
                updatedTextures = true;
            }
        }
    }

    /// <summary>
    /// With neon off, the skin colour is written to the shared materials only once. With neon on,
    /// id 0 sets the base sprite unless the second layer is showing. Any other id loads the next
    /// sprite into sr[1] and shows it, so SwitchColor can fade between the two.
    /// </summary>
    public void SetSkin(SkinSet skin, int id = 0)
    {
        if (!RemoteCfg.GetBool(RemoteCfg.Key.Enable_NeonTiles))
        {
            if (!updatedSkin)
            {
                for (int i = 0; i < ma.Length; i++)
                {
                    ma[i].color = skin.blockColor;
                }
            }
        }
        else
        {
            if (id == 0)
            {
                if (!sr[1].gameObject.activeSelf)
                {
                    sr[0].sprite = skin.blockSprite;
                }
            }
            else
            {
                sr[1].sprite = skin.blockSprite;
                sr[1].gameObject.SetActive(true);
            }
        }

        updatedSkin = true;
    }

    /// <summary>
    /// Makes the incoming sprite the base sprite at full opacity and hides the second layer, which
    /// ends a SwitchColor fade.
    /// </summary>
    public void Reset()
    {
        sr[0].sprite = sr[1].sprite;
        Color c = Color.white;
        c.a = 1;
        sr[0].color = c;
        sr[1].gameObject.SetActive(false);
    }

    /// <summary>
    /// Fades between the two layers; at t = 0.25, sr[0] has alpha 0.75 and sr[1] has alpha 0.25.
    /// </summary>
    public void SwitchColor(float t)
    {
        Color c = Color.white;
        c.a = 1 - t;
        sr[0].color = c;

        c.a = t;
        sr[1].color = c;
    }

    public void SetColor(Color c)
    {
        if (!RemoteCfg.GetBool(RemoteCfg.Key.Enable_NeonTiles))
        {
            if (!updatedColors)
            {
                for (int i = 0; i < ma.Length; i++)
                {
                    ma[i].color = c;
                }
            }
        }

        updatedColors = true;
    }

    /// <summary>
    /// Only the plain Platform type reads its first material; the other types report black, so
    /// Hit's darkening on those starts from black.
    /// </summary>
    public Color GetColor()
    {
        if (type == PLATFORM_TYPE.Platform)
        {
            return ma[0].color;
        }
        else
        {
            return Color.black;
        }
    }

    void Start()
    {
        // Depth multiplier that Update applies to the sink curve.
        sag = RemoteCfg.GetFloat(RemoteCfg.Key.Tile_Sag);
        container = transform.Find("Container");
    }

    public void Moving(bool isMoving, int movingtype = 0, bool fw = false, bool isPingPong = false)
    {
        // A clone never moves. When swapping is enabled, its top fire shows alpha 0.7 if it was
        // asked to move and 0.35 if not.
        if (isClone)
        {
            if (RemoteCfg.GetBool(RemoteCfg.Key.Tile_Enable_SwapFakeTiles))
            {
                Color tc = topFire.color;

                if (isMoving)
                {
                    tc.a = 0.7f;
                }
                else
                {
                    tc.a = 0.35f;
                }

                topFire.color = tc;
            }
            isMoving = false;
        }
        this.isMoving = isMoving;
        forward = fw;
        // Time for one sweep, shortened by the ball's time scale: a value of 2 with timeScale 1.25
        // gives 1.6 seconds.
        movingTime = RemoteCfg.GetFloat(RemoteCfg.Key.Tile_MovingTime) / Ball.b.timeScale;
        // A normal sweep is centred on x = 0 with the spawner's distance; a ping-pong sweep is
        // centred on the tile's current x with amplitude 3.
        if (!isPingPong)
        {
            center = 0;
            distance = Spawner.s.distance_MinMax4[1];
        }
        else
        {
            center = transform.position.x;
            distance = 3;
        }
        // Type 0 starts at a random phase between 0 and 1 and type 1 starts at 0. Type 2 copies
        // the last moving tile's phase and direction so the two move together. Any other value
        // mirrors that phase and reverses the direction.
        if (movingtype == 0)
        {
            currentTime = Random.Range(0f, 100f) / 100;
        }
        else if (movingtype == 1)
        {
            currentTime = 0;
        }
        else if (movingtype == 2)
        {
            if (Spawner.s.lastMovingObject != null)
            {
                currentTime = Spawner.s.lastMovingObject.currentTime;
                forward = Spawner.s.lastMovingObject.forward;
            }
        }
        else
        {
            if (Spawner.s.lastMovingObject != null)
            {
                currentTime = 1 - Spawner.s.lastMovingObject.currentTime;
                forward = !Spawner.s.lastMovingObject.forward;
            }
        }
        if (isMoving)
        {
            // Places the tile at its starting phase now, so Update does not jump it on the first
            // frame.
            Vector3 pos = transform.position;
            pos.x = curve_moving.Evaluate(currentTime) * distance + center;
            transform.position = pos;
        }
        
        if (RemoteCfg.GetBool(RemoteCfg.Key.Tile_Enable_SwapFakeTiles) && fakeTiles.Count > 0 && gameObject.activeSelf)
        {
            // Sorts the fakes by x and counts those at or left of this tile. For fakes at -2, 1
            // and 4 and a tile at 0, order becomes 1.
            fakeTiles.Sort((x, y) => x.transform.position.x.CompareTo(y.transform.position.x));
            order = 0;
            fakeOrder = 0;
            for (int i = 0; i < fakeTiles.Count; i++)
            {
                if (fakeTiles[i].transform.position.x > gameObject.transform.position.x)
                {
                    break;
                }
                order = order + 1;
            }
        }
    }

    public void SwitchPosition()
    {
        if (!RemoteCfg.GetBool(RemoteCfg.Key.Tile_Enable_SwapFakeTiles) || fakeTiles.Count == 0 || !gameObject.activeSelf)
        {
            return;
        }

        // With three fakes and order 1 going forward, the swaps use indices 1 and 2. Order then
        // reaches 3, which flips the direction, so the next swaps use 2, 1 and 0. At order 0 it
        // turns forward again. Each swap moves the tile one slot through the row.
        if (fakeTiles.Count > 1 )
        {
            if (forwardFake )
            {
                if (order + 1 > fakeTiles.Count )
                {
                    forwardFake = false;
                }
            }
            else
            {
                if (order <= 0 )
                {
                    forwardFake = true;
                }
            }
            if (forwardFake )
            {
                fakeOrder = order;
                order += 1;
            }
            else
            {
                fakeOrder = order - 1;
                order -= 1;
            }
        }
        else
        {
            // With a single fake, fakeOrder stays as Moving left it, so the tile keeps trading
            // places with that fake.
            order = 1;
        }

        Vector3 oldPos = gameObject.transform.position;
        gameObject.transform.position = fakeTiles[fakeOrder].transform.position;
        fakeTiles[fakeOrder].transform.position = oldPos;
    }

    void Update()
    {
        // Motion runs only at normal time scale, so a paused or slowed game freezes the tiles.
        if (Mathf.Approximately(Time.timeScale, 1))
        {
            Vector3 pos = transform.position;
            if (flyTime > 0)
            {
                if (Spawner.s.themeId == (int)TILE_SKIN.ASPHALT)
                {
                    // flyTime counts down from 1, three times per second for ASPHALT and five
                    // times otherwise. The offset is the curve value scaled by 10 downward or 40
                    // forward from the end position.
                    flyTime -= Time.deltaTime * 3;
                    pos = flyEndPosition + Vector3.down * 10 * Configuration.instance.defaultCurve.Evaluate(flyTime);
                }
                else
                {
                    flyTime -= Time.deltaTime * 5;
                    pos = flyEndPosition + Vector3.forward * 40 * Configuration.instance.defaultCurve.Evaluate(flyTime);
                }
            }
            else if (flyTime < 0)
            {
                // Once flyTime drops below zero, the tile snaps to its end position and the fly
                // stops.
                pos = flyEndPosition;
                flyTime = 0;
            }

            if (isMoving)
            {
                // The direction flips only after the phase passes 1 or 0, so currentTime can
                // overshoot a little before the sweep reverses.
                if (forward && currentTime > 1)
                {
                    forward = false;
                }
                else if (!forward && currentTime < 0)
                {
                    forward = true;
                }

                if (forward)
                {
                    currentTime += (Time.deltaTime / movingTime);
                    pos.x = curve_moving.Evaluate(currentTime) * distance + center;
                }
                else
                {
                    currentTime -= (Time.deltaTime / movingTime);
                    // The return leg uses the mirrored curve, evaluated at 1 - currentTime and
                    // negated.
                    pos.x = -1 * curve_moving.Evaluate(1 - currentTime) * distance + center;
                }
            }
            
            if (sinkTime > 0)
            {
                // The sink lasts about a seventh of a second. It sets y outright, so the tile
                // returns to the curve's final value times sag.
                sinkTime -= Time.deltaTime * 7;
                float y = curve.Evaluate(sinkTime) * sag;
                pos.y = y;
            }

            if (RemoteCfg.GetBool(RemoteCfg.Key.Enable_NeonTiles))
            {
                // Depth is stretched with distance from the camera, clamped between 10 and 55
                // units ahead. A tile 32.5 units ahead gives t = 0.5, a z scale of 1.5 and a
                // container z of 2.5.
                transform.localScale = transform.localScale.SetPositionZ(Mathf.Lerp(1, 2, (transform.position.z - 10 - Camera.main.transform.position.z) / 45));
                container.localPosition = container.localPosition.SetPositionZ(Mathf.Lerp(0, 5, (pos.z - 10 - Camera.main.transform.position.z) / 45));
            }
            transform.position = pos;
        }
    }

    public void SinkEffect()
    {
        sinkTime = 1;
    }

    public void FlyEffect()
    {
        // The fly-in starts only when the game is not LIVE. The tile begins 10 units down for
        // ASPHALT and 50 units forward otherwise, and Update brings it to its current position.
        if (GameController.controller.game != GameStatus.LIVE)
        {
            flyTime = 1;
            flyEndPosition = transform.position;
            if (Spawner.s.themeId == (int)TILE_SKIN.ASPHALT)
            {
                transform.position = transform.position + Vector3.down * 10;
            }
            else
            {
                transform.position = transform.position + Vector3.forward * 50;
            }
        }
    }

    public void ClearText()
    {
        text.gameObject.SetActive(false);

        sq.transform.localScale = Spawner.s.blockScaleCurrent;
        anim.gameObject.SetActive(true);
    }

    /// <summary>
    /// Drops the tile (MUMMY) or slides it back for 0.3 seconds of active frames. It stops early if
    /// the tile is disabled, and in both cases resets y to 0 and disables it.
    /// </summary>
    public System.Collections.IEnumerator Hide()
    {
        float t = 0;
        float after = 0.3f;

        while(t < after)
        {
            if (gameObject.activeSelf)
            {
                t += Time.deltaTime;
                if (Spawner.s.themeId == (int)TILE_SKIN.MUMMY)
                {
                    transform.position += Vector3.down * Time.deltaTime * 40;
                }
                else
                {
                    transform.position += Vector3.back * Time.deltaTime * 30;
                }
                yield return null;
            }
            else
            {
                break;
            }
        }

        transform.position = transform.position.SetPositionY(0);
        gameObject.SetActive(false);
    }

    void OnDisable()
    {
        // Clears pending sink and fly timers, so a tile that is enabled again does not resume an
        // old animation.
        sinkTime = 0;
        flyTime = 0;
    }

    /// <summary>
    /// Over timer seconds, width grows from 0.006 to 0.03 and height from 0.12 to 0.6. The tile
    /// rises from y 8 to y 40 and its tint alpha fades from 155/255 to 0. A timer of 0 or less just
    /// hides it.
    /// </summary>
    public System.Collections.IEnumerator ComboEffect(float timer = 0.5f)
    {
        Color c = comboMa.GetColor("_TintColor");
        c.a = 155.0f / 255.0f;
        comboMa.SetColor("_TintColor", c);

        float t, tStep;
        t = 0;
        if (timer > 0)
        {
            while (t < 1)
            {
                tStep = Time.deltaTime / timer;
                t += tStep;

                float s = Mathf.Lerp(0.006f, 0.03f, t);

                combo.transform.localScale = new Vector3(s, s / 0.006f * 0.12f, s);

                Vector3 pos = new Vector3(0, s / 0.006f * 8, 0);
                combo.transform.SetLocalPosition(pos);

                c.a = Mathf.Lerp(155f, 0, t) / 255.0f;

                comboMa.SetColor("_TintColor", c);

                yield return null;
            }
        }      

        combo.SetActive(false);
    }

    public void ResetCombo()
    {
        if (combo != null)
        {
            combo.SetActive(true);
            
            // These are the starting values that ComboEffect uses at t = 0.
            combo.transform.localScale = new Vector3(0.006f, 0.12f, 0.006f);

            Color c = comboMa.GetColor("_TintColor");
            c.a = 155f / 255.0f;
            comboMa.SetColor("_TintColor", c);

            Vector3 pos = new Vector3(0, 8, 0);
            combo.transform.SetLocalPosition(pos);
        }
    }

    public void Hit(int perfectCount)
    {
        // The ball speeds up only on the hit where the spawn count equals the configured score.
        if (Spawner.s.spawnCount == RemoteCfg.GetInt(RemoteCfg.Key.UpSpeedScore))
        {
            Ball.b.UpSpeed();
        }

        if (sq.transform.localScale.x > 10)
        {
            SoundManager.instance.PlayCheckPoint();
        }

        if (text.gameObject.activeSelf)
        {
            text.StartHide();
        }

        // The burst or burned effect moves to the ball's x and z but keeps its own height.
        Spawner.s.ClearClone(transform.position.z);
        if (GameController.controller.score >= 0)
        {
            if (Ball.b.endlessMode == 0)
            {
                GameItems.instance.burnedEffect.gameObject.SetActive(false);
                GameItems.instance.brustEffect.gameObject.SetActive(true);

                GameItems.instance.brustEffect.transform.position = Ball.b.transCache.position.SetPositionY(GameItems.instance.brustEffect.transform.position.y);
                GameItems.instance.brustEffect.Play();
            }
            else
            {
                GameItems.instance.burnedEffect.gameObject.SetActive(true);
                GameItems.instance.brustEffect.gameObject.SetActive(false);

                GameItems.instance.burnedEffect.transform.position = Ball.b.transCache.position.SetPositionY(GameItems.instance.burnedEffect.transform.position.y);
                GameItems.instance.burnedEffect.Play();
            }

            if (topFire != null)
            {
                topFire.gameObject.SetActive(true);
                // The top fire is dimmer (0.3) in the non-endless mode and stronger (0.7) in the
                // endless one.
                fireColor.a = Ball.b.endlessMode == 0 ? 0.3f : 0.7f;
                topFire.color = fireColor;
            }      

            // Clears the shared flag so that SetColor writes the darkened colour. Lerp toward
            // black by 0.21 keeps 79%, so a channel of 0.5 becomes 0.395.
            updatedColors = false;
            if (Ball.b.endlessMode == 0)
            {
                if (Spawner.s.themeId == (int)TILE_SKIN.LAVA || Spawner.s.themeId == (int)TILE_SKIN.JUNGLE || RemoteCfg.GetBool(RemoteCfg.Key.Enable_NeonTiles))
                {
                    SetColor(Color.Lerp(GetColor(), Color.black, 0.45f));
                }
                else
                {
                    SetColor(Color.Lerp(GetColor(), Color.black, 0.21f));
                }
            }
            else
            {
                if (Spawner.s.themeId == (int)TILE_SKIN.LAVA || Spawner.s.themeId == (int)TILE_SKIN.JUNGLE)
                {
                    SetColor(Color.Lerp(GetColor(), Color.black, 0.9f));
                }
                else
                {
                    SetColor(Color.Lerp(GetColor(), Color.black, 0.7f));
                }
            }

            Spawner.s.burnPosition = transform.position.z;
            SinkEffect();

            // The shadow animation plays only when the perfect particles are not already playing.
            if (!ps.isPlaying)
            {
                hitShadow.ActiveAnim();
            }
        }

        ps.gameObject.SetActive(false);

        if (perfectCount > 0)
        {
            Spawner.s.CenterPerfectEffect();
        }
        // The particle count is the perfect streak minus (trigger - 3). With a trigger of 5 and a
        // streak of 4, there are 2 particles and a size multiplier of 3.5. Neon forces exactly one
        // particle on every hit, and PANDA never plays them.
        int count = RemoteCfg.GetInt(RemoteCfg.Key.Tile_PerfectTrigger) - 3;
        if (RemoteCfg.GetBool(RemoteCfg.Key.Enable_NeonTiles))
        {
            perfectCount = 1;
            count = 0;
        }

        if (perfectCount > count && Spawner.s.themeId != (int)TILE_SKIN.PANDA)
        {
            ps.gameObject.SetActive(true);
            psMain.maxParticles = perfectCount - count;
            if (Spawner.s.themeId != (int)TILE_SKIN.PANDA)
            {
                ParticleSystem.MinMaxCurve m = psSize.size;
                if (psMain.maxParticles == 1)
                {
                    m.curveMultiplier = 3;
                } 
                else if (psMain.maxParticles == 2)
                {
                    m.curveMultiplier = 3.5f;
                }
                else
                {
                    m.curveMultiplier = 4;
                }
                psSize.size = m;
            }

            ps.Play();
        }

        // The star counts as eaten only when it is parented two levels under an object with this
        // tile's name.
        if (GameItems.instance.starManager.IsActive() && GameItems.instance.starManager.transform.parent != null
            && GameItems.instance.starManager.transform.parent.parent.gameObject.name == gameObject.name)
        {
            GameItems.instance.starManager.Eat();
            SoundManager.instance.PlayCoins();
        }

        Spawner.s.SwitchPosition(transform.position.z);

        if (combo != null && combo.activeSelf)
        {
            StartCoroutine(ComboEffect());
        }
    }
}
