/*
 * Checks push messaging through the device. Login registers a GCM id that must match across the
 * app's shared preferences, the server and local configuration, and an unregister command clears
 * it. Push commands raise notifications that open their own screen. Each run ends with
 * LeaveToLogin, so the device is back on the login screen before quit.
 */
using System.IO;
using System.Xml.Linq;
using Xunit;

namespace LorlaLio.Tests
{
    public class PushTests : DeviceTest
    {
        /// <summary>
        /// Backs out of PVsActivity and confirms the exit dialog.
        /// </summary>
        static readonly string[] LeaveToLogin = { "back", "dialog Salir", "wait [activity] MainActivity" };

        [Fact]
        public void LoginRegistersTheDeviceOnTheServer()
        {
            Run(Login, LeaveToLogin);
            // The first string element of the GCM preferences file holds the registration id.
            var registrationId = (string)XElement.Load(Path.Combine(Home, "shared_prefs", "com.google.android.gcm.xml")).Element("string");

            Assert.StartsWith("APA91", registrationId);
            Assert.Equal(registrationId, Scalar(Server.DatabasePath, "SELECT RegistrationId FROM GCMDevices WHERE IDUsuario = 1"));
            Assert.Equal(registrationId, Config("GCM_ID"));
        }

        [Fact]
        public void UnregistrationTakesTheDeviceOffTheServer()
        {
            Run(Login, Do("gcm unregistered"), LeaveToLogin);

            // The count covers the whole table, so every server row must be gone.
            Assert.Equal(0L, Scalar(Server.DatabasePath, "SELECT count(*) FROM GCMDevices"));
            Assert.Equal("", (string)XElement.Load(Path.Combine(Home, "shared_prefs", "com.google.android.gcm.xml")).Element("string"));
        }

        [Fact]
        public void AMessageIsNotifiedAndOpensItsScreen()
        {
            // The first push has no message field, so its notification text ends right after the
            // colon. The second push carries one, and the wait matches on its first word.
            var output = Run(Login, Do("push zona=sur", "wait [notification]", "push message=Hola equipo zona=norte", "wait [notification] Cylato: Hola", "notification",
                "wait [activity] NotificationActivity", "show", "tap button_notitication_menu", "wait [activity] PVsActivity"), LeaveToLogin);

            Assert.Contains("[notification] Cylato: \n", output);
            Assert.Contains("[notification] Cylato: Hola equipo", output);
            Assert.Contains("textView_notitication_menu_title TextView \"Cylato\"\ntextView_notitication_menu_desc TextView \"Hola equipo\"", output);
            // LastMsg keeps the latest push's fields after a prefix; only containment is checked,
            // so field order is free.
            Assert.Contains("Last Msg: ", Config("LastMsg"));
            Assert.Contains("message=Hola equipo", Config("LastMsg"));
            Assert.Contains("zona=norte", Config("LastMsg"));
        }
    }
}
