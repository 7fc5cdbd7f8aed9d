using IDCheckerInternalDordevel;

namespace Dordevel.IDChecker
{
    public static class DordevelIDChecker
    {
        public static void InitializeLocalTokenStorage()
        {
            TokenInformation.CurrentInstance = TokenInformation.Read();
        }

        // Platform token first, then the top-level params; "" when absent or when the settings hold none.
        public static string GetTokenByName(string name)
        {
            if (TokenInformation.CurrentInstance == null) InitializeLocalTokenStorage();
            return TokenInformation.CurrentInstance == null ? "" : TokenInformation.GetTokenByName(name);
        }

        public static string GetTokenByType(TokenType type)
        {
            return GetTokenByName(type.ToString().ToLower());
        }
    }
}
