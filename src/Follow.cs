/*
 * Moves this object toward the ball while the game is live, keeping its starting height, and
 * carries an optional overlay along at the z offset captured in Awake.
 */
using UnityEngine;

public class Follow : MonoBehaviour
{
    public GameObject overlay;
    private Vector3 position;
    private float y;
    private float deltaZ;
    private Transform transformCache;
    private float zOverlay;

    void Awake()
    {
        transformCache = transform;
        y = transformCache.position.y;
        if (overlay != null)
        {
            zOverlay = overlay.transform.position.z - transformCache.position.z;
        }
    }

    void Update()
    {
        if (GameController.controller != null && GameController.controller.game == GameStatus.LIVE)
        {
            Vector3 pos = Ball.b.transCache.position;
            if (Mathf.Approximately(Time.timeScale, 0))
            {
                // While time is frozen, the target sits 4 units behind the ball.
                pos -= 4 * Vector3.forward;
            }
            position = transformCache.position;
            // X closes a remote-configured fraction of the gap, then halves it; e.g. a gap of 2
            // with speed 0.5 moves 0.5 this frame.
            float deltaX = (pos.x - transformCache.position.x) * RemoteCfg.GetFloat(RemoteCfg.Key.CammeraFollowSpeed);
            deltaX /= 2;
            position.x += deltaX;
            position.y = y;
            deltaZ = pos.z - transformCache.position.z;
            // The z step is the current z gap scaled by bmp / 2500.
            position.z += Spawner.s.bmp / 2500 * deltaZ;
            transformCache.position = position;
        }
        if (overlay != null)
        {
            // This runs even when not live, so the overlay keeps its offset from the camera.
            overlay.transform.position = Util.SetPositionZ(overlay.transform.position, transformCache.position.z + zOverlay);
        }
    }
}
