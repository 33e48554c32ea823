using System;
using System.Globalization;

namespace Platforms.Mobile
{
    /// <summary>
    /// What tells two saves of a phone apart, read from the save itself: the clan's level and gold
    /// and when it was saved.
    /// </summary>
    [Serializable]
    public class MobileSaveGameMetadata : IPlatformSaveGameMetadata
    {
        public int level;
        public double gold;
        public DateTime savedAt;

        public string Description => "Level " + level + ", " + UIHelpers.NumberToDisplayString(gold) + " gold\nsaved " + savedAt.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);

        public object PlatformSpecificMetadata => savedAt;
    }
}
