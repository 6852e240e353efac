/*
 * Mirrors a profile payload with nested wrapper classes, where repeated items sit in a values
 * array inside a wrapper object rather than directly on the profile. No property has an
 * initializer, so any object or array the source leaves out stays null and must be checked before
 * it is read.
 */
namespace DataClasses
{
    public class LinkedInData
    {
        public PictureUrls pictureUrls { get; set; }
        public string id { get; set; }
        public string emailAddress { get; set; }
        public string firstName { get; set; }
        public string lastName { get; set; }
        public string pictureUrl { get; set; }   //// PICTURE
        public string publicProfileUrl { get; set; }
        public Profession positions { get; set; }

        public SiteStandardProfileRequest siteStandardProfileRequest { get; set; }

        public class SiteStandardProfileRequest
        {
            public string url { get; set; }
        }

        public class Profession
        {
            public Positions[] values { get; set; }

            public class Positions
            {
                public string title { get; set; }
                public Company company { get; set; }

                public class Company
                {
                    public string name { get; set; }
                }
            }
        }

        public class PictureUrls
        {
            public string[] values { get; set; }
        }

    }


}
