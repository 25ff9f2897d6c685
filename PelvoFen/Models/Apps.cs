/*
 * Carries an app's bucket and package settings. awsRegion is kept as text and is also exposed
 * through awsRegionEndpoint as an AWS SDK RegionEndpoint, resolved on each read.
 */
using Amazon;

namespace PelvoFen.Models
{
    public class Apps
    {
        public int id { get; set; }
        public int appId { get; set; }
        public string awsRegion { get; set; }
        public RegionEndpoint awsRegionEndpoint => GetRegion(awsRegion);

        public string awsAccessKey { get; set; }
        public string awsSecretKey { get; set; }
        public string appBucket { get; set; }
        public string appPackage { get; set; }
        public App app { get; set; }

        /// <summary>
        /// Maps only "USEast1" and "USEast2". Any other string, including null or a different case,
        /// yields null, so callers must check awsRegionEndpoint before using it.
        /// </summary>
        private RegionEndpoint GetRegion(string region)
        {
            switch (region)
            {
                case "USEast1": return RegionEndpoint.USEast1;
                case "USEast2": return RegionEndpoint.USEast2;
                default: return null;
            }
        }

        public class App
        {
            public int id { get; set; }
            public string appName { get; set; }
            public string versionNumber { get; set; }
        }
    }
}
