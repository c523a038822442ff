/// <summary>
/// Network endpoint settings: a host address string and a 16-bit port number.
/// </summary>
public struct ConfigSettings
{
    public string Address;
    public ushort Port;
}
