namespace LorveRo.Host.Common
{
    /// <summary>
    /// Built-in images as base64 text.
    /// </summary>
    public class Base64File
    {
        /// <summary>
        /// Default signature logo: a blank 150x150 PNG placeholder.
        /// </summary>
        public static string Logox150 = "iVBORw0KGgoAAAANSUhEUgAAAJYAAACWCAAAAAAZai4+AAAAcklEQVR42u3OMQEAAAwCIPuX1g67dkAC0peipaWlpaWlpaWlpaWlpaWlpaWlpaWlpaWlpaWlpaWlpaWlpaWlpaWlpaWlpaWlpaWlpaWlpaWlpaWlpaWlpaWlpaWlpaWlpaWlpaWlpaWlpaWlpaWlpaV1MYaSkTZ7Q+swAAAAAElFTkSuQmCC";
    }
}
