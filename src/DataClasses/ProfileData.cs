/*
 * Holds a user's profile as flat numbered slots rather than lists: four each of languages,
 * interests, merits and skills, and three academic and three work entries. Each entry has a name,
 * a place and from/to integers. String fields have no initializer and stay null until set, while
 * the integers start at 0. Unlike UserProfile, id is an int, there is a separate localId, and no
 * tokens are stored.
 */
namespace DataClasses
{
    public class ProfileData
    {
        public int id { get; set; }       
        public int localId { get; set; }
        public bool autoConnect { get; set; }
        public int eventID { get; set; }      

        // Personal
        public string imageUrl { get; set; }
        public string name { get; set; }
        public string lastName { get; set; }
        public string bornDate { get; set; }
        public string email { get; set; }
        public string linkedInURL { get; set; }

        // Professional
        public string profession { get; set; }
        public string professionPlace { get; set; }
        public int professionSince { get; set; }
        public string nationality_1 { get; set; }
        public string nationality_2 { get; set; }
        public string language_1 { get; set; }
        public string language_2 { get; set; }
        public string language_3 { get; set; }
        public string language_4 { get; set; }

        // Interests
        public string interest_1 { get; set; }
        public string interest_1_more { get; set; }
        public string interest_2 { get; set; }
        public string interest_2_more { get; set; }
        public string interest_3 { get; set; }
        public string interest_3_more { get; set; }
        public string interest_4 { get; set; }
        public string interest_4_more { get; set; }

        // Tips
        public int lvl { get; set; } = 0;
        public int timesUsed { get; set; } = 0;
        public int rating { get; set; } = 0;

        // Academic
        public string acExpName_1 { get; set; }
        public string acExpPlace_1 { get; set; }
        public int acExpTimeFrom_1 { get; set; } = 0;
        public int acExpTimeTo_1 { get; set; } = 0;
        public string acExpName_2 { get; set; }
        public string acExpPlace_2 { get; set; }
        public int acExpTimeFrom_2 { get; set; } = 0;
        public int acExpTimeTo_2 { get; set; } = 0;
        public string acExpName_3 { get; set; }
        public string acExpPlace_3 { get; set; }
        public int acExpTimeFrom_3 { get; set; } = 0;
        public int acExpTimeTo_3 { get; set; } = 0;

        // Work Experience
        public string wExpName_1 { get; set; }
        public string wExpPlace_1 { get; set; }
        /// <summary>
        /// These two lack the explicit initializer the other year fields have, but as ints they
        /// still start at 0.
        /// </summary>
        public int wExpTimeFrom_1 { get; set; }
        public int wExpTimeTo_1 { get; set; }
        public string wExpName_2 { get; set; }
        public string wExpPlace_2 { get; set; }
        public int wExpTimeFrom_2 { get; set; } = 0;
        public int wExpTimeTo_2 { get; set; } = 0;
        public string wExpName_3 { get; set; }
        public string wExpPlace_3 { get; set; }
        public int wExpTimeFrom_3 { get; set; } = 0;
        public int wExpTimeTo_3 { get; set; } = 0;

        // Merits
        public string merit_1 { get; set; }
        public string merit_2 { get; set; }
        public string merit_3 { get; set; }
        public string merit_4 { get; set; }

        // Skills
        public string skill_1 { get; set; }
        public string skill_2 { get; set; }
        public string skill_3 { get; set; }
        public string skill_4 { get; set; }
    }
}
