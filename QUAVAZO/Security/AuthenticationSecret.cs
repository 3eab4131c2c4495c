/*
 * Holds credential values parsed from JSON with the shared QUAVAZO JSON settings, and works out
 * which kind of authentication they represent.
 */
using lorlaVel.Extensions;
using Newtonsoft.Json;

namespace QUAVAZO.Security
{
    public class AuthenticationSecret
    {
        public string ConnectionString { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string Token { get; set; }

        /// <summary>
        /// Any deserialization failure is rethrown as a QUAVAZOException, which drops the inner
        /// exception detail.
        /// </summary>
        public static AuthenticationSecret LoadFromJson(string json)
        {
            try
            {
                return JsonConvert.DeserializeObject<AuthenticationSecret>(json, Common.QUAVAZOSettings.Json);
            }
            catch (System.Exception)
            {
                throw new QUAVAZOException("Secret json not a valid format.");
            }
        }

        /// <summary>
        /// Computed, so it is kept out of serialization; it is true when ConnectionString, Username
        /// or Token is non-empty, and Password alone does not count.
        /// </summary>
        [JsonIgnore]
        public bool HasValue => !(string.IsNullOrEmpty(ConnectionString) && string.IsNullOrEmpty(Username)) || !string.IsNullOrEmpty(Token);

        public AuthenticationType GetAuthenticationType()
        {
            // Checked in order, so the first non-blank field decides: with both ConnectionString
            // and Token set, the result is ConnectionString; Username maps to Basic and Token to
            // APIKey.
            if (ConnectionString.IsNotNullOrWhiteSpace()) return AuthenticationType.ConnectionString;
            else if (Username.IsNotNullOrWhiteSpace()) return AuthenticationType.Basic;
            else if (Token.IsNotNullOrWhiteSpace()) return AuthenticationType.APIKey;
            else return AuthenticationType.None;
        }
    }
}
