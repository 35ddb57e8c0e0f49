/*
 * Holds the shared fixed names and values: the HKLM settings key and the value names under it,
 * with their registry types noted, display labels for each client mode, the XML connection-list
 * files, the name and root of a registry export, default wall sizes and icon image paths. Every
 * member is a public static field of one class, so each is read without creating an instance.
 */
namespace spacedeskVideoWallSettings
{
    class SVConstants
    {
        public static string SP_CONST_SERVER_STATUS = "ServerState";

        // videowall_settings registry
        public static string SP_CONST_REGISTRY_PATH_VIDEOWALL_SETTINGS = @"SOFTWARE\zenmelix\spacedesk"; // regedit: HKEY_LOCAL_MACHINE\SOFTWARE\zenmelix\spacedesk
        /// <summary>
        /// Both names are values under the key path above, which lies in HKEY_LOCAL_MACHINE as its
        /// comment shows.
        /// </summary>
        public static string SP_CONST_REGISTRY_VALUE_VIDEOWALL_ENABLED = "VideoWallEnabled";
        public static string SP_CONST_REGISTRY_VALUE_VIDEOWALL_DISCONNECT_DELAY = "VideoWallDisconnectDelay";

        // client registry
        public static string SP_CONST_REGISTRY_VALUE_ADAPTER_LUID = "AdapterLUID"; // DWORD
        public static string SP_CONST_REGISTRY_VALUE_TARGET_ID = "VideoPresentTargetID"; // DWORD
        public static string SP_CONST_REGISTRY_VALUE_CONNECTED_STATUS = "ClientConnected"; // DWORD
        public static string SP_CONST_REGISTRY_VALUE_WALLINDEX = "WallIndex"; // DWORD

        public static string SP_CONST_REGISTRY_VALUE_WIDTH = "Width"; // DWORD
        public static string SP_CONST_REGISTRY_VALUE_HEIGHT = "Height"; // DWORD

        public static string SP_CONST_REGISTRY_VALUE_ORIGIN_X = "OriginX"; // DWORD
        public static string SP_CONST_REGISTRY_VALUE_ORIGIN_Y = "OriginY"; // DWORD

        public static string SP_CONST_REGISTRY_VALUE_ROTATION = "Rotation"; // DWORD

        public static string SP_CONST_REGISTRY_VALUE_SUBSAMPLING = "CompressionSubSampling"; // BINARY
        public static string SP_CONST_REGISTRY_VALUE_CONTRAST = "Contrast"; // DWORD
        public static string SP_CONST_REGISTRY_VALUE_BRIGHTNESS = "Brightness"; // DWORD
        public static string SP_CONST_REGISTRY_VALUE_QUALITY = "CompressionQuality"; // DWORD

        public static string SP_CONST_REGISTRY_VALUE_CLIENT_DESCRIPTION = "ClientDescription"; // SZ
        public static string SP_CONST_REGISTRY_VALUE_ENCODING_TYPE = "EncodingType"; // DWORD

        public static string SP_CONST_REGISTRY_VALUE_MIRRORFLIP = "MirrorFlip"; // DWORD
        public static string SP_CONST_REGISTRY_VALUE_FPS = "FramesPerSec"; // DWORD

        // constants
        public static string SP_CONST_MODE_EXTENSION = "Extension mode";
        public static string SP_CONST_MODE_VIDEOWALL = "Wall mode";
        public static string SP_CONST_MODE_DISCONNECTED = "Disconnected";
        /// <summary>
        /// The label ends in a space, so a trimmed copy of it does not equal this string.
        /// </summary>
        public static string SP_CONST_NO_CLIENT_ASSIGNED = "-- no client assigned -- ";

        /// <summary>
        /// Absolute paths in the Public user folder on drive C, so every account on the machine
        /// reaches the same file.
        /// </summary>
        public static string SP_CONST_XML_FILE_PATH = @"C:\Users\Public\sp_connectionlist.xml";
        public static string SP_CONST_XML_OLDFILE_PATH = @"C:\Users\Public\sp_videowall.xml";

        /// <summary>
        /// Only a file name with no folder, so where the export lands depends on the directory it
        /// is combined with.
        /// </summary>
        public static string SP_CONST_REGISTRY_EXPORTED_FILE_NAME = "VideoWallSettings.reg";
        /// <summary>
        /// This is the parent of the settings key above, so an export from here covers the whole
        /// zenmelix branch, not only spacedesk.
        /// </summary>
        public static string SP_CONST_REGISTRY_EXPORT_PATH = @"HKEY_LOCAL_MACHINE\SOFTWARE\zenmelix";

        /// <summary>
        /// The 3840 by 2160 defaults give a 16:9 shape, about 1.778; the 268 by 150 rectangle
        /// defaults come close at about 1.787.
        /// </summary>
        public static double SP_CONST_VALUE_DEFAULT_WALL_WIDTH = 3840;
        public static double SP_CONST_VALUE_DEFAULT_WALL_HEIGHT = 2160;
        public static double SP_CONST_VALUE_DEFAULT_RECT_WALL_WIDTH = 268;
        public static double SP_CONST_VALUE_DEFAULT_RECT_WALL_HEIGHT = 150;

        /// <summary>
        /// Relative paths with forward slashes, unlike the absolute file paths above.
        /// </summary>
        public static string SP_CONST_PATH_ICON_COMPUTER = "Images/computerlogo.png";
        public static string SP_CONST_PATH_ICON_CLIENT = "Images/extension_logo.png";
        public static string SP_CONST_PATH_ICON_CLIENT_CONNECTED = "Images/connected_extension_logo.png";
        public static string SP_CONST_PATH_ICON_WALL = "Images/wall_logo.png";
        public static string SP_CONST_PATH_ICON_DISCONNECTED = "Images/disconnected.png";
    }
}
