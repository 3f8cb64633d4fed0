/*
 * Holds the web API base path and a settable static brand code.
 */
namespace AlleRix
{
    public static class APIConstants
    {
        public const string WebApiPath = "https://mobileapi.service.example/api";

        public static string BrandCode = "DALSAVIO";

    }
}
