/*
 * Exposes an endpoint, callable from any origin by GET or POST, that reports the file version of
 * the assembly containing this controller.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Web.Http;
using System.Windows.Forms;
using LorveRo.Core.Common;
using LorveRo.Core.Sign;
using LorveRo.Host.Common;
using LorveRo.Host.Helpers;
using LorveRo.Host.Forms;

namespace LorveRo.Host.API
{
    [System.Web.Http.Cors.EnableCors(origins: "*", headers: "*", methods: "*")]
    public class InfoController : ApiController
    {

        [HttpPost]
        [AcceptVerbs("GET", "POST")]
        public string Version()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            // Reads the file version stamped into the assembly's file on disk, which can differ
            // from the assembly identity version.
            FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(assembly.Location);
            return fileVersionInfo.FileVersion;

        }

    }
}
