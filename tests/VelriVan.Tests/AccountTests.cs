/*
 * xUnit tests that drive the app through a Session with text commands ("tap", "type FIELD = TEXT",
 * "toggle", "enter", "screen") and check the screen text it gives back. Alerts read as "[alert]
 * Title: message", fields as "[Label: value]", switches as "<name: on|off>", tiles as "| Tile |"
 * and buttons as "(Label)". Each test makes its own Session and disposes it, so no state carries
 * from one test to another; within a test, the calls run in order on the same app. Passing several
 * commands to Do runs them one after another, and the assertions check the screen text that Do
 * returns.
 */
using Xunit;

namespace VelriVan.Tests
{
    public class AccountTests
    {
        [Fact]
        public void LogInOpensMainScreenAndAWrongPasswordStays()
        {
            using var app = new Session();
            // The user name expected below shows that LogIn's default user is jdelacruz.
            string wrong = app.LogIn(password: "Harbor#2025");
            Assert.Contains("[alert] Log In: Invalid account, please check you're entries!", wrong);
            Assert.Contains("[User Name: jdelacruz]", wrong);

            string main = app.Do("tap OK", "type Password = Harbor#2026", "tap Ok");
            Assert.Contains("Juan Dela Cruz", main);
            // The main screen shows the user's full name and all four inquiry tiles.
            foreach (var tile in new[] { "Vessel Inquiry", "Operational Inquiry", "Manifest Inquiry", "TABS Inquiry" })
                Assert.Contains("| " + tile + " |", main);
        }

        [Fact]
        public void CancelOnTheLogInPageReturnsToMainPage()
        {
            using var app = new Session();
            string main = app.Screen;
            Assert.Equal(main, app.Do("tap Log In", "tap Cancel"));
        }

        [Fact]
        public void RememberedCredentialsSurviveLogOutAndForgottenOnesDoNot()
        {
            using var app = new Session();
            // Remember is switched on without logging in; the choice outlives Cancel and applies
            // to the next log in.
            app.Do("tap Log In", "tap Remember credentials?", "tap Cancel");
            app.LogIn();
            // The log out confirmation lands back on the Log In page, which is already filled from
            // the saved credentials.
            string again = app.Do("tap appIcon", "tap Log Out", "tap Confirm");
            Assert.Contains("[User Name: jdelacruz]", again);
            Assert.Contains("[Password: ***********]", again);

            // Switching Remember off on the filled page and logging in makes the next log out show
            // empty fields.
            app.Do("tap Remember credentials?", "tap Ok");
            string cleared = app.Do("tap appIcon", "tap Log Out", "tap Confirm");
            Assert.Contains("[User Name: ]", cleared);
            Assert.Contains("[Password: ]", cleared);
        }

        [Fact]
        public void MainPageDropsTheSavedCredentialsOnceRememberIsOff()
        {
            using var app = new Session();
            app.Do("tap Log In", "tap Remember credentials?", "tap Cancel");
            app.LogIn();
            app.Do("tap appIcon", "tap Log Out", "tap Confirm");
            // The saved name also appears on a fresh visit to Log In from the main page, not only
            // right after log out.
            Assert.Contains("[User Name: jdelacruz]", app.Do("tap Cancel", "tap Log In"));
            // Turned off and back on: MainPage dropped them meanwhile.
            Assert.Contains("[User Name: ]", app.Do("tap Remember credentials?", "tap Cancel", "tap Log In", "tap Remember credentials?", "tap Cancel", "tap Log In"));
        }

        [Fact]
        public void LocationSwitchesExcludeEachOtherAndTheChoiceCarriesOn()
        {
            using var app = new Session();
            // Turning Batangas on turns Manila off on the same page.
            string login = app.Do("tap Log In", "toggle switchBatangas");
            Assert.Contains("<switchManila: off>", login);
            Assert.Contains("<switchBatangas: on>", login);

            // The location choice made before logging in as msantos still shows on the Container
            // Inquiry screen reached after the log in.
            app.Do("type User Name = msantos", "type Password = Quay-4417", "tap Ok", "tap Operational Inquiry");
            string inquiry = app.Do("tap Container Inquiry");
            Assert.Contains("<switchBatangas: on>", inquiry);
            Assert.Contains("<switchManila: off>", inquiry);

            // The exclusion also holds on the inquiry screen: turning Manila on turns Batangas
            // off.
            Assert.Contains("<switchBatangas: off>", app.Do("toggle switchManila"));
        }

        [Fact]
        public void OperationalTilesFollowTheUsersFlags()
        {
            using var app = new Session();
            app.LogIn();
            // The default user sees both flagged tiles, Boom Gate and Demurrage Validity.
            string all = app.Do("tap Operational Inquiry");
            Assert.Contains("| Boom Gate |", all);
            Assert.Contains("| Demurrage Validity |", all);

            // The next user in the same run gets only the flags of her own account.
            app.Do("tap appIcon", "tap Log Out", "tap Confirm", "type User Name = msantos", "type Password = Quay-4417", "tap Ok");
            string plain = app.Do("tap Operational Inquiry");
            Assert.DoesNotContain("| Boom Gate |", plain);
            Assert.DoesNotContain("| Demurrage Validity |", plain);
            Assert.Contains("| Demurrage Inquiry |", plain);
            string inquiry = app.Do("tap Container Inquiry", "type Container Number = TGHU8812345", "enter Container Number");
            // For msantos, a container search shows no "Previous" text.
            Assert.DoesNotContain("Previous", inquiry);
        }

        [Fact]
        public void MainScreenTilesAndTheSlideMenuOpenEachScreen()
        {
            using var app = new Session();
            app.LogIn();
            Assert.Contains("Vessel Schedule", app.Do("tap Vessel Inquiry"));
            Assert.Contains("Operational Menu", app.Do("tap appIcon", "tap Operational Inquiry"));
            Assert.Contains("Manifest Menu", app.Do("tap appIcon", "tap Manifest Inquiry"));
            Assert.Contains("TABS  Menu", app.Do("tap appIcon", "tap TABS Inquiry"));
            Assert.Contains("Harborline Mobile Port", app.Do("tap appIcon", "tap Home Page"));
            Assert.Contains("Manifest Menu", app.Do("tap Manifest Inquiry"));
            Assert.Contains("TABS  Menu", app.Do("tap appIcon", "tap Home Page", "tap TABS Inquiry"));
            Assert.Contains("Operational Menu", app.Do("tap appIcon", "tap Home Page", "tap Operational Inquiry"));
        }

        [Fact]
        public void LogOutAsksFirstAndEndsTheSession()
        {
            using var app = new Session();
            app.LogIn();
            string asked = app.Do("tap appIcon", "tap Log Out");
            Assert.Contains("[confirm] Log Out: Are you sure you want to Log Out? (Confirm) (Cancel)", asked);
            // Cancel on the confirmation keeps the session and the main screen.
            Assert.Contains("Harborline Mobile Port", app.Do("tap Cancel"));

            // Log Out is tapped again without reopening appIcon, so the menu is still open after
            // the dialog's Cancel.
            string login = app.Do("tap Log Out", "tap Confirm");
            Assert.Contains("[User Name: ]", login);
            // Without a session the public screens carry the menu for guests.
            string guest = app.Do("tap Cancel", "tap Container Inquiry", "tap appIcon");
            Assert.Contains("Main Screen", guest);
            Assert.DoesNotContain("Log Out", guest);
        }

        [Fact]
        public void GuestMenuOpensThePublicScreensAndLogIn()
        {
            using var app = new Session();
            // Without a session, the menu lists the public screens, and each item opens its
            // screen.
            Assert.Contains("Broker Pre Entry Check", app.Do("tap Vessel Schedule", "tap appIcon", "tap Broker Pre Entry Check"));
            Assert.Contains("Load/Refresh", app.Do("tap appIcon", "tap Empty Quota Board"));
            Assert.Contains("<dateFrom:", app.Do("tap appIcon", "tap Vessel Schedule"));
            Assert.Contains("[Container Number: ]", app.Do("tap appIcon", "tap Container Inquiry"));
            // Main Screen in the guest menu leads to the start page, which offers the Log In
            // button.
            Assert.Contains("(Log In)", app.Do("tap appIcon", "tap Main Screen"));
            Assert.Contains("[User Name: ]", app.Do("tap Empty Quota Board", "tap appIcon", "tap Log In"));
        }

        [Fact]
        public void ContactUsSendsTheMessageOrSaysWhatIsMissing()
        {
            using var app = new Session();
            // The e-mail address is checked before the message, so an empty form reports the
            // address first.
            Assert.Contains("[alert] Contact Us: Please provide your e-mail address.", app.Do("tap Contact Us", "tap Send"));
            Assert.Contains("[alert] Contact Us: Please provide your message.", app.Do("tap OK", "type Email Address = ana.reyes@example.test", "tap Send"));
            Assert.Contains("[alert] Contact Us: Your message has been sent, thank you!", app.Do("tap OK", "type Type here.. = Where is my container?", "tap Send"));
            // A successful send leaves exactly one mail in Records.Outbox, with the message as its
            // body and the sender's address in its subject.
            var mail = Assert.Single(app.Records.Outbox);
            Assert.Equal("Where is my container?", mail.Body);
            Assert.Contains("ana.reyes@example.test", mail.Subject);
            // Back from Contact Us returns to the start page.
            Assert.Contains("(Log In)", app.Do("tap OK", "tap Back"));
        }

        [Fact]
        public void ForgotPasswordSendsOnlyToARegisteredAddress()
        {
            using var app = new Session();
            app.Do("tap Log In", "tap Having trouble signing in? Forgot your password.");
            // An address with no registered account gives an alert and sends nothing.
            string unknown = app.Do("type Email Address = nobody@example.test", "tap Send");
            Assert.Contains("[alert] Forgot Password: E-mail address nobody@example.test is not registered.", unknown);
            Assert.Empty(app.Records.Outbox);

            string sent = app.Do("tap OK", "type Email Address = maria.santos@islandfwd.test", "tap Send");
            Assert.Contains("[alert] Forgot Password: Your password has been sent to maria.santos@islandfwd.test.", sent);
            // A registered address gets exactly one mail, sent to that address.
            Assert.Equal("maria.santos@islandfwd.test", Assert.Single(app.Records.Outbox).To);
            // Back returns to the Log In page with the user name empty.
            Assert.Contains("[User Name: ]", app.Do("tap OK", "tap Back"));
        }

        [Fact]
        public void FootersShowTodaysDateARunningClockAndTheConnection()
        {
            using var app = new Session();
            // The same footer is checked on three pages, each reached with Back from the one
            // before.
            foreach (var screen in new[] { app.Do("tap Contact Us"), app.Do("tap Back", "tap About Us"), app.Do("tap Back", "tap Log In") })
            {
                // The date is rendered in local time with the full month name, for example "March
                // 05, 2024".
                Assert.Contains(DateTime.Now.ToString("MMMM dd, yyyy"), screen);
                Assert.Matches(@"\d\d:\d\d:\d\d [AP]M", screen);
                // The connection state stands alone on its own line.
                Assert.Matches(@"\n(Wifi|Cellular|Disconnected)\r?\n", screen);
            }
            string first = System.Text.RegularExpressions.Regex.Match(app.Screen, @"\d\d:\d\d:\d\d").Value;
            // Waiting 1100 ms crosses at least one second boundary, so a different clock value
            // shows that the footer clock is refreshed while the page stays open.
            Thread.Sleep(1100);
            Assert.NotEqual(first, System.Text.RegularExpressions.Regex.Match(app.Do("screen"), @"\d\d:\d\d:\d\d").Value);
        }
    }
}
