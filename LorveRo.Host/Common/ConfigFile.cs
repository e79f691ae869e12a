/*
 * Static relative paths with backslash separators, for the signing template profile, TSA settings,
 * temp folder and log.
 */
namespace LorveRo.Host.Common
{
    public class ConfigFile
    {
        public static string fTemplate = "LorveRo\\config\\Template\\profile.xml";
        public static string fTSA = "LorveRo\\config\\TSA\\tsa.xml";
        public static string fTemp = "LorveRo\\temp";
        public static string fLog = "LorveRo\\Log.txt";
    }
}
