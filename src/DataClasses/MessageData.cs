/*
 * Carries one message with the sender's name and ID, plus day, area, place and minutes as plain
 * integers; no property has a default.
 */
namespace DataClasses
{
    public class MessageData
    {
        public string sender { get; set; }

        public int senderID { get; set; }

        public int day { get; set; }

        public int area { get; set; }

        public int place { get; set; }

        public string message { get; set; }

        public int minutes { get; set; }
    }
}
