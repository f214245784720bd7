// Theme ids (Spawner.themeId). None of these themes is in the build's theme list (0..10, see DevInfo),
// so their ids follow it.
public enum TILE_SKIN
{
    LAVA = 11,
    JUNGLE,
    ASPHALT,
    MUMMY,
    PANDA,
}
