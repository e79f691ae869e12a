using LorveRo.Host.Common;
using Newtonsoft.Json;
using RestSharp;

namespace LorveRo.Host.Helpers
{
    public class ResponeTokenAPI
    {
        public string token { get; set; }
    }

    /// <summary>
    /// Client of the maker's usage-logging server (utils.PATH_API_LOGIN, utils.PATH_SAVE_LOGING).
    /// That server is not part of this program; when it cannot be reached the callers pass over
    /// the failure and signing goes on.
    /// </summary>
    public class LogingServer
    {
        public static ResponeTokenAPI Login()
        {
            RestClient client = new RestClient(utils.PATH_API_LOGIN);
            IRestResponse response = client.Execute(new RestRequest(Method.POST));
            return JsonConvert.DeserializeObject<ResponeTokenAPI>(response.Content);
        }

        public static void SaveLog(string api, string time, string taxId, string signerName, string subject, string serial, int status, string client,
            string token, string issuer, string validFrom, string validTo)
        {
            RestRequest request = new RestRequest(Method.POST);
            request.AddHeader("Authorization", "Bearer " + token);
            request.AddJsonBody(new
            {
                api,
                time,
                taxId,
                signerName,
                subject,
                serial,
                status,
                client,
                issuer,
                validFrom,
                validTo
            });
            new RestClient(utils.PATH_SAVE_LOGING).Execute(request);
        }
    }
}
