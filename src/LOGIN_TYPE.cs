public enum LOGIN_TYPE
{
    FACEBOOK,
}
