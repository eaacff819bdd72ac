/*
 * Plain holder for seven settable string configuration values, such as API key and project id;
 * nothing validates them, and unset ones stay null.
 */
namespace PrinoNo.FirebaseLib.Runtime.Model.Data
{
    public class AppOptionsData
    {
        public string ApiKey { get; set; }
        public string AppId { get; set; }
        public string AuthDomain { get; set; }
        public string DatabaseURL { get; set; }
        public string MessageSenderId { get; set; }
        public string ProjectId { get; set; }
        public string StorageBucket { get; set; }
    }
}
