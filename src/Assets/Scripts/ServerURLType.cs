/// <summary>
/// Server choice: index into ServerController.IPv4_URL / IPv6_URL.
/// </summary>
public enum ServerURLType
{
    Main = 0,
    Reserve = 1
}
