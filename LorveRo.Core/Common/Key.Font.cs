using System;

namespace LorveRo.Core.Common
{
    public partial class Key
    {
        /// <summary>
        /// The signature font (Properties.Resources.times) as base64, written to a temporary file
        /// by PdfSign when Resources\times.ttf is missing beside the program.
        /// </summary>
        public static string FontBase64 = Convert.ToBase64String(Properties.Resources.times);
    }
}
