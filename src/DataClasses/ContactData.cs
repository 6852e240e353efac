/*
 * Holds one contact's details: two email fields, a phone number, a profile link, an avatar and a
 * name. Every property is null until assigned.
 */
namespace DataClasses
{
    public class ContactData
    {
        public string realEmail { get; set; }
        public string email { get; set; }
        public string phoneNumber { get; set; }
        public string linkedInURL { get; set; }
        public string avatar { get; set; }
        public string name { get; set; }
        public string lastName { get; set; }
    }
}
