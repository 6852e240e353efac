/*
 * Defines the shapes of records fetched for a user: a profile, personal and contact agendas,
 * notifications and contacts. Each pairs a token with its content. Apart from the profile, the
 * content is a single string rather than typed objects, so it stays text until a caller converts
 * it. NotificationMessageData, by contrast, gives every field a default.
 */
namespace DataClasses
{
    /// <summary>
    /// Every property is a string, including eventID, connectedAnyTime, professionSince and the
    /// experience years, which are ints in UserProfile. It has four academic and four work slots
    /// where UserProfile has three, and it has no interests or tips fields.
    /// </summary>
    public class RetrievedUserProfile
    {
        public string TokenProfile { get; set; }
        public string eventID { get; set; }
        public string connectedAnyTime { get; set; }
        public string linkedInURL { get; set; }
        public string imageURL { get; set; }
        public string name { get; set; }
        public string lastName { get; set; }
        public string profession { get; set; }
        public string professionPlace { get; set; }
        public string professionSince { get; set; }
        public string nationality_1 { get; set; }
        public string nationality_2 { get; set; }
        public string language_1 { get; set; }
        public string language_2 { get; set; }
        public string language_3 { get; set; }
        public string language_4 { get; set; }


        public string acExpName_1 { get; set; }
        public string acExpPlace_1 { get; set; }
        public string acExpTimeFrom_1 { get; set; }
        public string acExpTimeTo_1 { get; set; }
        public string acExpName_2 { get; set; }
        public string acExpPlace_2 { get; set; }
        public string acExpTimeFrom_2 { get; set; }
        public string acExpTimeTo_2 { get; set; }
        public string acExpName_3 { get; set; }
        public string acExpPlace_3 { get; set; }
        public string acExpTimeFrom_3 { get; set; }
        public string acExpTimeTo_3 { get; set; }
        public string acExpName_4 { get; set; }
        public string acExpPlace_4 { get; set; }
        public string acExpTimeFrom_4 { get; set; }
        public string acExpTimeTo_4 { get; set; }


        public string wExpName_1 { get; set; }
        public string wExpPlace_1 { get; set; }
        public string wExpTimeFrom_1 { get; set; }
        public string wExpTimeTo_1 { get; set; }
        public string wExpName_2 { get; set; }
        public string wExpPlace_2 { get; set; }
        public string wExpTimeFrom_2 { get; set; }
        public string wExpTimeTo_2 { get; set; }
        public string wExpName_3 { get; set; }
        public string wExpPlace_3 { get; set; }
        public string wExpTimeFrom_3 { get; set; }
        public string wExpTimeTo_3 { get; set; }
        public string wExpName_4 { get; set; }
        public string wExpPlace_4 { get; set; }
        public string wExpTimeFrom_4 { get; set; }
        public string wExpTimeTo_4 { get; set; }




        public string merit_1 { get; set; }
        public string merit_2 { get; set; }
        public string merit_3 { get; set; }
        public string merit_4 { get; set; }


        public string skill_1 { get; set; }
        public string skill_2 { get; set; }
        public string skill_3 { get; set; }
        public string skill_4 { get; set; }
    }


    /// <summary>
    /// This class and RetrievedContactAgenda have identical properties, including the
    /// tokenPersAgenda name, so they can be told apart only by their type, not by their contents.
    /// </summary>
    public class RetrievedUserAgenda
    {
        public string tokenPersAgenda { get; set; }
        public string personalAgendaJson { get; set; }
    }


    public class RetrievedContactAgenda
    {
        public string tokenPersAgenda { get; set; }
        public string personalAgendaJson { get; set; }
    }

    public class RetrievedNotificationsData
    {
        public string tokenNotifications { get; set; }
        public string notificationsData { get; set; }
    }

    public class RetrievedContacts
    {
        public string tokenContacts { get; set; }
        public string contactsData { get; set; }
    }


    /// <summary>
    /// The defaults are the literal text "null", not null references. Because the title and body
    /// describe a failure, an instance whose fields are never set reads as a failed message.
    /// </summary>
    public class NotificationMessageData
    {
        public string title { get; set; } = "Message failed";
        public string body { get; set; } = "The message has failed";
        public string userFrom { get; set; } = "null";
        public string userTo { get; set; } = "null";
        public string day { get; set; } = "null";
        public string timeFrom { get; set; } = "null";
        public string timeTo { get; set; } = "null";
        public string nType { get; set; } = "null";
    }
}
