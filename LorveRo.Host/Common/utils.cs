/*
 * Constant HTTPS endpoints, one for login and one for saving a request.
 */
namespace LorveRo.Host.Common
{
    public class utils
    {
        public const string PATH_API_LOGIN = "https://sub.signservice.example/api/login";
        public const string PATH_SAVE_LOGING = "https://sub.signservice.example/api/loging/saverequest";
    }
}
