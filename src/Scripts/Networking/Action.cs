namespace Scripts.Networking
{
    /// <summary>
    /// The ability a player uses, sent as a ushort with UsePlayerAbility.
    /// </summary>
    public enum Action
    {
        Interact,
        Primary,
        Special
    }
}
