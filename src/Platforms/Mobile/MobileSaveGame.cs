namespace Platforms.Mobile
{
    /// <summary>
    /// A save game as the phone's platform holds it, locally or in its cloud; the platform's save
    /// code makes it and takes it back when a conflict is resolved.
    /// </summary>
    public class MobileSaveGame
    {
        /// <summary>
        /// The clan's progress as SaveDataManager writes it.
        /// </summary>
        public byte[] data;
    }
}
