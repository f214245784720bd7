/// <summary>
/// An enum with no members, so its only value is the default, 0.
/// </summary>
public enum LOGIN_TYPE
{
}
