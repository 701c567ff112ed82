/// <summary>
/// Scroll list fitter of the clan search (the same as TopScrollContentFitter).
/// </summary>
public class ScrollContentFitter : TopScrollContentFitter
{
}
