/*
 * Pairs an integer status with a message describing the outcome.
 */
namespace LorveRo.Host.Common
{
    public class VerifyStatus
    {
        public int Status { get; set; }
        public string Message { get; set; }
    }
}
