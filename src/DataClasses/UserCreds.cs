/*
 * Pairs an email with a password; both are null until set.
 */
namespace DataClasses
{
	public class UserCreds
	{
		public string Email { get; set; }
        public string Password { get; set; }
    }
}
