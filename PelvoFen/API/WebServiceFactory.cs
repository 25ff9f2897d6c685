/*
 * Returns a new VelveRiaAPI per call, and so a new HttpClient and a fresh token read each time.
 */
namespace PelvoFen.Api
{
    public static class WebServiceFactory
    {
        public static VelveRiaAPI WebService()
        {
            return new VelveRiaAPI();
        }
    }
}
