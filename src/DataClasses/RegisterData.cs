/*
 * Collects registration input: credentials, name, profession details, a LinkedIn link and a
 * profile image as a base64 string. Text fields start empty and ProfessionSince starts at 0.
 */
namespace DataClasses
{
    public class RegisterData
    {
        public string Email { get; set; } = "";
        public string Name { get; set; } = "";
        public string Lastname { get; set; } = "";
        public string ImageBase64 { get; set; } = "";
        public string Password { get; set; } = "";
        public string ProfessionName { get; set; } = "";
        public string ProfessionPlace { get; set; } = "";
        public string linkedInURL { get; set; } = "";
        public int ProfessionSince { get; set; } = 0;
    }
}
