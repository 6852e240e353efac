/*
 * Holds one user's state in a single object: profile fields, the event they belong to, eight token
 * strings for remote data, and the personal agenda as a string. Every field has a default, so
 * strings are null only if something assigns null, such as a JSON null during deserialization. The
 * four JsonIgnore properties at the end are recomputed on each read from the profile fields, and
 * Newtonsoft.Json leaves them out when serializing.
 */
using Newtonsoft.Json;
using static DataClasses.AgendaData;

namespace DataClasses
{
    public class UserProfile
    {
        /// <summary>
        /// Folowing data is for user
        /// </summary>

        // Profile data 
        public bool autoConnect { get; set; } = false;
        /// <summary>
        /// id is a string here but an int in ProfileData, so values move between the two only
        /// through a conversion.
        /// </summary>
        public string id { get; set; } = "";
        public int eventID { get; set; } = 0;
        public string eventName { get; set; } = "";
        public string tokenSession { get; set; } = "";
        public string tokenProfile { get; set; } = "";
        public string tokenEventAgenda { get; set; } = "";
        public string tokenEventMap { get; set; } = "";
        public string tokenUserAgenda { get; set; } = "";
        public string tokenNotifications { get; set; } = "";
        public string tokenContacts { get; set; } = "";
        public string tokenEventInfo { get; set; } = "";
        /// <summary>
        /// The agenda is kept as one string rather than as an AgendaData, so it has to be converted
        /// before the agenda types can be used.
        /// </summary>
        public string personalAgendaJson { get; set; } = "";
        public string imageUrl { get; set; } = "";
        public string name { get; set; } = "";
        public string lastName { get; set; } = "";
        public string bornDate { get; set; } = "";
        public string email { get; set; } = "";
        public string linkedInURL { get; set; } = "";
        /// <summary>
        /// connectedAnyTime is an int here, while RetrievedUserProfile holds it as a string.
        /// </summary>
        public int connectedAnyTime { get; set; } = 0;

        // Professional
        public string profession { get; set; } = "";
        public string professionPlace { get; set; } = "";
        public int professionSince { get; set; } = 0;
        public string nationality_1 { get; set; } = "";
        public string nationality_2 { get; set; } = "";
        public string language_1 { get; set; } = "";
        public string language_2 { get; set; } = "";
        public string language_3 { get; set; } = "";
        public string language_4 { get; set; } = "";

        // Interests
        public string interest_1 { get; set; } = "";
        public string interest_1_more { get; set; } = "";
        public string interest_2 { get; set; } = "";
        public string interest_2_more { get; set; } = "";
        public string interest_3 { get; set; } = "";
        public string interest_3_more { get; set; } = "";
        public string interest_4 { get; set; } = "";
        public string interest_4_more { get; set; } = "";

        // Tips
        public int lvl { get; set; } = 0;
        public int timesUsed { get; set; } = 0;
        public int rating { get; set; } = 0;

        // Academic
        public string acExpName_1 { get; set; } = "";
        public string acExpPlace_1 { get; set; } = "";
        public int acExpTimeFrom_1 { get; set; } = 0;
        public int acExpTimeTo_1 { get; set; } = 0;
        public string acExpName_2 { get; set; } = "";
        public string acExpPlace_2 { get; set; } = "";
        public int acExpTimeFrom_2 { get; set; } = 0;
        public int acExpTimeTo_2 { get; set; } = 0;
        public string acExpName_3 { get; set; } = "";
        public string acExpPlace_3 { get; set; } = "";
        public int acExpTimeFrom_3 { get; set; } = 0;
        public int acExpTimeTo_3 { get; set; } = 0;

        // Work Experience
        public string wExpName_1 { get; set; } = "";
        public string wExpPlace_1 { get; set; } = "";
        public int wExpTimeFrom_1 { get; set; } = 0;
        public int wExpTimeTo_1 { get; set; } = 0;
        public string wExpName_2 { get; set; } = "";
        public string wExpPlace_2 { get; set; } = "";
        public int wExpTimeFrom_2 { get; set; } = 0;
        public int wExpTimeTo_2 { get; set; } = 0;
        public string wExpName_3 { get; set; } = "";
        public string wExpPlace_3 { get; set; } = "";
        public int wExpTimeFrom_3 { get; set; } = 0;
        public int wExpTimeTo_3 { get; set; } = 0;

        // Merits
        public string merit_1 { get; set; } = "";
        public string merit_2 { get; set; } = "";
        public string merit_3 { get; set; } = "";
        public string merit_4 { get; set; } = "";

        // Skills
        public string skill_1 { get; set; } = "";
        public string skill_2 { get; set; } = "";
        public string skill_3 { get; set; } = "";
        public string skill_4 { get; set; } = "";

        // Search text for the Find page, built from the fields above
        [JsonIgnore] public string education => string.Join(" ", acExpName_1, acExpPlace_1, acExpName_2, acExpPlace_2, acExpName_3, acExpPlace_3);
        [JsonIgnore] public string skills => string.Join(" ", skill_1, skill_2, skill_3, skill_4);
        [JsonIgnore] public string languages => string.Join(" ", language_1, language_2, language_3, language_4);
        /// <summary>
        /// Each interest is joined together with its _more text. Work experience, merits and the
        /// remaining profile fields feed none of these search strings.
        /// </summary>
        [JsonIgnore] public string interests => string.Join(" ", interest_1, interest_1_more, interest_2, interest_2_more, interest_3, interest_3_more, interest_4, interest_4_more);
    }
}
