/*
 * Drives the app through scripted tablet runs against the shared back end to check login, which
 * Home buttons each role gets, the remembered work center, the language switch and logout. The
 * constructor resets the back end before each test. Each test then feeds Tablet.Run a script of
 * commands and asserts on the printed screen text, and sometimes also on what the back end stored.
 * All tests use the "app" collection fixture, so one back-end process serves every test.
 * Parallelization is disabled for the whole assembly, so runs never overlap.
 */
using System.IO;
using Xunit;

namespace PelvoFen.Tests
{
    /// <summary>
    /// From the start: log in, the device's work center, the language, log out.
    /// </summary>
    [Collection("app")]
    public class LoginHomeTests
    {
        /// <summary>
        /// The collection fixture, injected by xUnit, is kept so tests can read back what the back
        /// end stored.
        /// </summary>
        readonly BackEnd backEnd;

        public LoginHomeTests(BackEnd backEnd)
        {
            this.backEnd = backEnd;
            // xUnit builds a new instance for each test, so this reset puts every test back at the
            // seed with the default clock.
            backEnd.Reset();
        }

        [Fact]
        public void StartShowsLoginPageWithTheUsers()
        {
            // A script of only print starts the app and prints its first screen without acting,
            // which shows the state before anyone logs in.
            var screen = Tablet.Run("print");

            Assert.Contains("(LoginPage)", screen);
            Assert.Contains("Sam Carter", screen);
            Assert.DoesNotContain("FATAL", screen);
        }

        [Fact]
        public void SupervisorLogsInToHomeWithSupervisorButtons()
        {
            var screen = Tablet.Run(Tablet.Login("Sam Carter"));

            Assert.Contains("(HomePage)", screen);
            Assert.Contains("key=HomeActiveEmployees", screen);
            // The device-info record for the device id the launcher runs under must now name the
            // user, so the login is recorded on the back end as well as shown.
            Assert.Contains("Sam Carter", backEnd.Get("api/account/device-info?DeviceId=test-tablet"));
        }

        [Fact]
        public void WorkerGetsNoSupervisorButtonsAndPlantSupervisorDoes()
        {
            // These are two separate runs, and each gets its own fresh temporary device directory,
            // so neither login affects the other.
            var worker = Tablet.Run(Tablet.Login("Luis Garcia"));
            var plant = Tablet.Run(Tablet.Login("Pat Morgan"));

            Assert.Contains("(HomePage)", worker);
            Assert.DoesNotContain("key=HomeActiveEmployees", worker);
            Assert.Contains("key=HomeActiveEmployees", plant);
        }

        [Fact]
        public void LoginWithoutAUserStaysOnLoginPage()
        {
            // Login is tapped with no user picked, and the run must never reach Home.
            var screen = Tablet.Run("tap Login\nprint");

            Assert.DoesNotContain("(HomePage)", screen);
        }

        [Fact]
        public void WorkCenterChosenOnHomeIsPreselectedAfterARestart()
        {
            // Both runs share this device directory, so what the first run stores locally is what
            // the second run starts from.
            var device = Directory.CreateTempSubdirectory("pelvofen-device").FullName;
            Tablet.Run(Tablet.Login("Sam Carter") + "pick Picker@0 \"Line 1\"", device);
            var screen = Tablet.Run("tap Login", device);

            Assert.Contains("Picker \"Line 1\" of", screen);
        }

        [Fact]
        public void SpanishShowsTheSpanishTexts()
        {
            // Picker@1 is the second picker on Home and switches the language; Picker@0 is the
            // work-center picker used in the other tests.
            var screen = Tablet.Run(Tablet.Login("Sam Carter") + "pick Picker@1 Espanol");

            Assert.Contains("\"Centro de trabajo\" key=HomeWorkCenter", screen);
        }

        [Fact]
        public void LogoutReturnsToLoginWithTheLastUserPicked()
        {
            var screen = Tablet.Run(Tablet.Login("Sam Carter") + "flyout\ngo Logout");

            // The output holds every page printed during the run, so cutting at the last LoginPage
            // keeps only the page shown after logout.
            var login = screen.Substring(screen.LastIndexOf("(LoginPage)"));
            Assert.Contains("\"Sam Carter\" of", login);
        }

        [Fact]
        public void FlyoutMenuHomeGoesHomeAndItsLogoutLogsOut()
        {
            var screen = Tablet.Run(Tablet.Login("Sam Carter") + "flyout\ntap \"Supervisor Entry\"\nflyout\ntap Home\nflyout\ntap Logout");

            Assert.DoesNotContain("FATAL", screen);
            // Each pattern ties a command to the page printed right after it: the echoed command
            // line, then a "===" header line that names the page.
            Assert.Matches("> tap Home\n=== [^\n]*\\(HomePage\\)", screen);
            Assert.Matches("> tap Logout\n=== [^\n]*\\(LoginPage\\)", screen);
        }
    }
}
