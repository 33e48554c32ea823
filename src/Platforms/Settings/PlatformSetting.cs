using System;
using System.Collections.Generic;

namespace Platforms.Settings
{
    /// <summary>
    /// The default player settings for a group of platforms.
    /// </summary>
    [Serializable]
    public class PlatformSetting
    {
        public List<EPlatform> Platforms = new List<EPlatform>();
        public SaveDataManager.PlayerSettings DefaultSetting = new SaveDataManager.PlayerSettings();
    }
}
