namespace Platforms
{
    /// <summary>
    /// None is the only member, so every EDlcType value is currently 0.
    /// </summary>
    public enum EDlcType
    {
        None = 0
    }
}
