using Xunit;

namespace Tests
{
    public class SignInTests
    {
        [Fact]
        public void SignInLoadsEverythingAndShowsTheUserInTheDrawer()
        {
            using var app = new AppSession();

            var screen = app.SignIn("ana@example.com", "ana123");

            Assert.StartsWith("MainScreen", screen.TrimStart());
            Assert.Matches("email +TextView +\"ana@example.com\"", screen);
            Assert.Matches("name +TextView +\"Ana\"", screen);
            Assert.Contains("Open Networking Days", screen);
        }
    }
}
