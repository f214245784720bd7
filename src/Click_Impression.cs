/// <summary>
/// Kinds of ad event: an impression or a click.
/// </summary>
public enum Click_Impression
{
    impression,
    click,
}
