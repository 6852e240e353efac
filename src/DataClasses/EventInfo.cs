/*
 * Holds an event's name, image, text, website and location, with its posting date split into year,
 * month and day integers that stay 0 when not given.
 */
namespace DataClasses
{
    public class EventInfo
    {
        public string eventName { get; set; } = "";
        public string eventImage { get; set; } = "";
        public string description { get; set; } = "no description";
        public string website { get; set; } = "";
        public string location { get; set; } = "";
        public int eventPostYear { get; set; } = 0;
        public int eventPostMonth { get; set; } = 0;
        public int eventPostDay { get; set; } = 0;
    }
}
