/// <summary>
/// Scroll list fitter of the clan member and clan war lists (the same as TopScrollContentFitter).
/// </summary>
public class GroupContentFitter : TopScrollContentFitter
{
}
