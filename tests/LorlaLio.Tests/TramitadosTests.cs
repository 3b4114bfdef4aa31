/*
 * Seeds sales straight into the server database, then checks the processed-sales list and the log
 * upload button. Sale writes FechaVenta relative to now, so one sale falls inside the listed
 * period and one outside it.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;

namespace LorlaLio.Tests
{
    public class TramitadosTests : DeviceTest
    {
        void Sale(string cliente, int daysAgo)
        {
            // For daysAgo 30 the date is thirty days before now; the invariant culture keeps the
            // dd-MM-yyyy HH:mm:ss text the same on any host.
            var fecha = DateTime.Now.AddDays(-daysAgo).ToString("dd-MM-yyyy HH:mm:ss", CultureInfo.InvariantCulture);
            Scalar(Server.DatabasePath, "INSERT INTO Ventas (IDPV, IDUsuario, FechaVenta, IDProducto, NombreCliente) VALUES (10, 1, @p, 2, '" + cliente + "')", fecha);
        }

        [Fact]
        public void ProcessedSalesListTheUsersSalesOfTheLastDays()
        {
            Sale("Ana Rojas", 0);
            Sale("Luis Díaz", 30);
            // Opens the list from the menu, prints it, then closes back to the menu.
            var output = Run(ToMenu, Do("tap buttonTramitadas", "wait [activity] TramitadosActivity", "show", "tap tra_btnClose", "wait [activity] MenuMainActivity"));

            // Only today's sale is listed; the thirty-day-old one is left out.
            Assert.Contains("listViewTramitadas ListView, 1 rows", output);
            Assert.Contains("[0] \"Venta 1 - Portabilidad Plan\" | \"PV: Tienda Centro\nCliente: Ana Rojas\n", output);
            Assert.DoesNotContain("Luis", output);
            // Closing must leave the menu as the last printed line before quit.
            Assert.EndsWith("[activity] MenuMainActivity\n", output);
        }

        [Fact]
        public void SendingLogsUploadsTheAppsFiles()
        {
            // The button prints as disabled while sending and gets its label back when done.
            Run(ToMenu, Do("tap buttonLogs", "wait buttonLogs Button (disabled)", "wait buttonLogs Button \""));

            // The uploaded log and database must match the local files byte for byte.
            foreach (var file in new[] { "LorlaLio-Log_1.txt", "LorlaLio.db3" })
                Assert.Equal(File.ReadAllBytes(Path.Combine(Home, file)), File.ReadAllBytes(Path.Combine(Server.UploadsFolder, file)));

            // With HTTP stopped, the same tap must end in the error toast.
            Server.StopHttp();
            var output = Run(MenuReady, Do("tap buttonLogs", "wait [toast]"));

            Assert.Contains("[toast] Error - Enviando Log", output);
        }
    }
}
