// Stands in for the Facebook C# SDK (namespace Facebook): only the members the game uses. It signs nobody in:
// no login URL leads anywhere, no OAuth result parses, so no access token is ever given out, and posts go nowhere.
using System;
using System.Collections.Generic;

namespace Facebook
{
    public class FacebookClient
    {
        public FacebookClient(string accessToken)
        {
        }

        public object Post(string path, object parameters)
        {
            throw new InvalidOperationException("Facebook is not available: nobody is signed in.");
        }
    }

    public class FacebookOAuthClient
    {
        public string ClientId { get; set; }

        public Uri GetLoginUrl(IDictionary<string, object> parameters)
        {
            return new Uri("about:blank");
        }
    }

    public class FacebookOAuthResult
    {
        public bool IsSuccess { get; private set; }
        public string AccessToken { get; private set; }
        public string ErrorDescription { get; private set; }
        public string ErrorReason { get; private set; }

        public static bool TryParse(Uri url, out FacebookOAuthResult result)
        {
            result = null;
            return false;
        }
    }
}
