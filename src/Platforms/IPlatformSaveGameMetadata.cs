namespace Platforms
{
    /// <summary>
    /// Implementations supply the UI text for a save slot and a serializable platform payload.
    /// </summary>
    public interface IPlatformSaveGameMetadata
    {
        /// <summary>
        ///  A short string to display in the UI. You can use rich text here as well.
        /// Typical examples: Player Name / Level / Progression, Player Name / Time Played / Inventory
        /// </summary>
        public string Description { get; }
        
        /// <summary>
        /// Data chosen by specific platform. MUST BE SERIALIZABLE
        /// </summary>
        public object PlatformSpecificMetadata { get; }
    }
}
