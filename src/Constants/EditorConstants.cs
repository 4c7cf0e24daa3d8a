namespace Constants
{
    /// <summary>
    /// Constants used to locate the sprite packer settings file in the editor
    /// </summary>
	public class EditorConstants
	{
        public const string CONFIG_FILENAME = "SpritePackerSettings.json";
        public const string CONFIG_FILE_PATH = "Assets/Editor/ObmeLor/SpritePackerSettings/";
        /// <summary>
        /// The full path is the folder plus file name, so the folder must end with a slash.
        /// </summary>
        public const string CONFIG_FILE = CONFIG_FILE_PATH + CONFIG_FILENAME;
	}
}
