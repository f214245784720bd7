/// <summary>
/// Names the platform variants Platform, Platform7 and PlatformNew.
/// </summary>
public enum PLATFORM_TYPE
{
    Platform,
    Platform7,
    PlatformNew,
}
