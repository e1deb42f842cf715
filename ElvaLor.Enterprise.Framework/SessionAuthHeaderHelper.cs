/*
 * Carries a session Guid in an HTTP Authorization header. Generate writes scheme Session with the
 * Guid's 16 bytes in Base64, and Parse reverses it, returning null for anything it can't read.
 */
using System;
using System.Net.Http.Headers;

namespace ElvaLor.Enterprise.Framework
{
    public class SessionAuthHeaderHelper
    {
        private const string AuthName = "Session";

        public AuthenticationHeaderValue Generate(object authData)
        {
            Guid? sid;
            if (authData is Guid guid)
                sid = guid;
            else
                return null;
            return new AuthenticationHeaderValue(AuthName, Convert.ToBase64String(sid.Value.ToByteArray()));
        }

        public object Parse(AuthenticationHeaderValue header)
        {
            if (header == null)
                return null;
            if (header.Scheme != AuthName)
                return null;
            if (header.Parameter == null)
                return null;
            try
            {
                // Non-Base64 text, or bytes that aren't exactly 16 long, throw here and end as
                // null. The scheme check above is case-sensitive.
                return new Guid(Convert.FromBase64String(header.Parameter));
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
