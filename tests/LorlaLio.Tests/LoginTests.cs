/*
 * Drives the login screen through a device process. Each test feeds commands to Run and checks the
 * printed output, the local configuration read by Config and, where needed, the server database.
 * Failing logins use Login.Take(3), which types and taps but drops the final wait for PVsActivity,
 * since that screen never appears.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace LorlaLio.Tests
{
    public class LoginTests : DeviceTest
    {
        [Fact]
        public void LoginWithoutNetworkAsksForConnection()
        {
            // With wifi off before the tap, the run stops at the first toast, and no point-of-sale
            // screen may follow.
            var output = Run(Do("wifi off"), Login.Take(3), Do("wait [toast]"));

            Assert.Contains("[toast] Debe disponer de conexón a Internet.", output);
            Assert.DoesNotContain("PVsActivity", output);
        }

        [Fact]
        public void LoginLoadsTheTablesAndListsTheUsersPointsOfSale()
        {
            var output = Run(Login, Do("wait Bienvenido", "show"));

            Assert.Contains("[toast] ¡Bienvenido Juan Pérez!", output);
            // Rows are checked by index, and one point of sale must be left out of the printed
            // list.
            Assert.Contains("[0] \"Punto de Venta\" | \"Tienda Centro\"", output);
            Assert.Contains("[2] \"Punto de Venta\" | \"Kiosko Estación\"", output);
            Assert.DoesNotContain("Tienda Norte", output);
            // Config reads the key from TblConfiguracion in LorlaLio.db3 under Home, where the
            // device keeps its state.
            Assert.Equal("true", Config("Logged"));
            // Login is expected to have filled the local product and cycle views with three rows
            // each.
            Assert.Equal(3L, Scalar(Path.Combine(Home, "LorlaLio.db3"), "SELECT count(*) FROM View_AND_Productos"));
            Assert.Equal(3L, Scalar(Path.Combine(Home, "LorlaLio.db3"), "SELECT count(*) FROM View_AND_Ciclos"));
            Assert.StartsWith("InicioActividad", File.ReadAllText(Path.Combine(Home, "LorlaLio-Log_1.txt")));
        }

        [Fact]
        public void FailedLoginsSayWhy()
        {
            var wrongPassword = Run(Do("type editTextUsuario vendedor1", "type editTextPass otra", "tap buttonLog", "wait [toast]"));
            // The three runs share one server and one Home, so their order matters. The wrong
            // password is tried before MaxDescuadreMinutos drops to zero, and that zero allowance
            // is what makes the next correct login fail with the clock message.
            Scalar(Server.DatabasePath, "UPDATE Configuraciones SET VALOR = '0' WHERE CLAVE = 'MaxDescuadreMinutos'");
            var clockOff = Run(Login.Take(3), Do("wait [toast]"));
            // With the TDS side stopped, the third login can only end in the generic error toast.
            Server.StopTds();
            var serverDown = Run(Login.Take(3), Do("wait [toast]"));

            Assert.Contains("[toast] Usuario o contraseña erronea.", wrongPassword);
            Assert.Contains("[toast] Ajuste la hora de su dispositivo.", clockOff);
            Assert.Contains("[toast] Se ha producido un error. Intentelo de nuevo.", serverDown);
            Assert.DoesNotContain("PVsActivity", wrongPassword + clockOff + serverDown);
        }

        [Fact]
        public void StartingAgainTheSameDayOpensTheMenu()
        {
            // The first run leaves its state in Home, and the second start goes straight to the
            // menu without typing credentials.
            Run(Login);
            var output = Run(MenuReady);

            Assert.Contains("[activity] MenuMainActivity", output);
        }

        [Fact]
        public void ChoosingAPointOfSaleOpensTheMenuTitledWithIt()
        {
            var output = Run(Login, Do("row lista_PVs 1"), MenuReady, Do("show"));

            Assert.Contains("[screen] MenuMainActivity \"Mall Plaza Oeste\"", output);
            // Row 1 gives IDPV 11, while tests that pick row 0 get IDPV 10.
            Assert.Equal("11", Config("IDPV"));
            Assert.Equal("100", Config("IDSuperior"));
        }

        [Fact]
        public void LoggingOutAndLeavingBringBackTheLogin()
        {
            var fromMenu = Run(Login, Do("row lista_PVs 0"), MenuReady, Do("menu menu_logout", "wait [activity] MainActivity"));
            // Read between runs, so it reflects the menu logout and not the later back-button
            // exit.
            var loggedOut = Config("Logged");
            var nextStart = Run(Do("show"));
            // Leaving through back and the Salir dialog must also leave Logged at false, as the
            // last assertion checks.
            var fromBack = Run(Login, Do("back", "dialog Salir", "wait [activity] MainActivity"));

            Assert.Equal("false", loggedOut);
            Assert.Contains("[activity] MainActivity", fromMenu);
            Assert.Contains("buttonLog Button", nextStart);
            Assert.DoesNotContain("MenuMainActivity", nextStart);
            Assert.Contains("[dialog] ¿Desea salir de la Aplicación? [Salir] [Cancelar]", fromBack);
            Assert.Equal("false", Config("Logged"));
        }
    }
}
