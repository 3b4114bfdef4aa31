/*
 * Fills the sale form on the device and checks where the sale lands. With wifi off, a sale stays
 * in local TblVentas and the menu shows a pending count; once sent, it moves to the server's
 * Ventas table and leaves the local table empty. Validation errors are read from screens printed
 * by show, split on the echoed "> show". MonthFirstSaleTests repeats a date pick under an en_US
 * locale, and LuhnTests calls the check routine in process.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace LorlaLio.Tests
{
    public class SaleTests : DeviceTest
    {
        /// <summary>
        /// Opens the sale form for the product at the given list row.
        /// </summary>
        static string[] Product(int row) { return Do("tap buttonReportarVenta", "row listView1 " + row, "wait [activity] VentasActivity"); }

        string Local { get { return Path.Combine(Home, "LorlaLio.db3"); } }

        /// <summary>
        /// Keeps only the text from the last show onward; without any show, LastIndexOf gives -1
        /// and Substring throws.
        /// </summary>
        static string LastScreen(string output) { return output.Substring(output.LastIndexOf("> show", StringComparison.Ordinal)); }

        /// <summary>
        /// Built once as a static array and reused; wifi must already be off for this sale to stay
        /// pending.
        /// </summary>
        static readonly string[] Prepaid = Product(0).Concat(Do("type editText_NombreCliente Luis Díaz", "type editText_RUTCliente 9876543-2",
            "type editText_TlfContactoCliente 912345678", "type editText_IMEI 490154203237518", "tap ven_btnEnviar",
            "wait [activity] MenuMainActivity", "wait Enviar 1 Ventas Pendientes")).ToArray();

        [Fact]
        public void AValidSaleIsSavedInTheLocalDatabase()
        {
            // In the asserts, product row 1 and plan index 1 come out as IDProducto 2 and IDCiclo
            // 2, and the picked 17/05/1990 is stored as 17-05-1990.
            var output = Run(ToMenu, Do("wifi off"), Product(1), Do(
                "type editText_NombreCliente Ana Rojas", "type editText_RUTCliente 12345678-5",
                "tap ven_txtFechaNacimiento", "date 17/05/1990", "type editText_IMEI 490154203237518",
                "type editText_ValorPlan 12990", "type editText_MantieneNum 1", "check ven_checkKIT",
                "type ven_txtIMEIKIT 356938035643809", "select ven_spinnerPlan 1", "tap ven_btnEnviar",
                "wait [activity] MenuMainActivity", "wait Enviar 1 Ventas Pendientes", "show"));
            // ifnull turns SQL NULL into the text NULL, so empty columns compare like any other;
            // TblVentas holds one row here.
            Func<string, string> column = name => Convert.ToString(Scalar(Local, "SELECT ifnull(" + name + ", 'NULL') FROM TblVentas"));

            Assert.Contains("buttonPendientes Button \"Enviar 1 Ventas Pendientes\"", output);
            Assert.Equal(1L, Scalar(Local, "SELECT count(*) FROM TblVentas"));
            Assert.Equal("1.0.0.0", column("AppVersion"));
            Assert.Equal("10", column("IDPV"));
            Assert.Equal("1", column("IDUsuario"));
            Assert.Equal("100", column("IDSuperior"));
            // The sale date is expected to equal the login date kept in configuration.
            Assert.Equal(Config("FechaLogin"), column("FechaVenta"));
            Assert.Equal("2", column("IDProducto"));
            Assert.Equal("1", column("IDEstadoContrato"));
            Assert.Equal("Ana Rojas", column("NombreCliente"));
            Assert.Equal("17-05-1990", column("FechaNacimiento"));
            Assert.Equal("2", column("IDCiclo"));
            Assert.Equal("1", column("KIT"));
            Assert.Equal("356938035643809", column("IMEIKIT"));
            Assert.Equal("NULL", column("SIM"));
            Assert.Equal("NULL", column("Direccion"));
        }

        [Fact]
        public void PendingSalesAreSentWithTheButtonAndWhenTheMenuOpens()
        {
            // This run sends one pending sale with the button, then saves a second sale while
            // offline, leaving it for the next start.
            var output = Run(ToMenu, Do("wifi off"), Prepaid, Do("wifi on", "tap buttonPendientes", "wait buttonReportarVenta Button (disabled)", "wait buttonReportarVenta Button \"", "show"),
                Do("wifi off"), Prepaid);
            // Counted before the second run, so it reflects only the button's effect.
            var sent = Scalar(Server.DatabasePath, "SELECT count(*) FROM Ventas");
            // Starting again and waiting for the menu must send the remaining sale: the asserts
            // expect 2 on the server and 0 locally.
            Run(MenuReady);
            // Reads the first sale sent, which came from the Prepaid form; on the server the
            // version column is VersionApp.
            Func<string, string> column = name => Convert.ToString(Scalar(Server.DatabasePath, "SELECT ifnull(" + name + ", 'NULL') FROM Ventas WHERE IDVenta = 1"));

            Assert.Equal(1L, sent);
            Assert.Contains("buttonTramitadas", LastScreen(output));
            Assert.DoesNotContain("buttonPendientes", LastScreen(output));
            Assert.Equal(2L, Scalar(Server.DatabasePath, "SELECT count(*) FROM Ventas"));
            Assert.Equal(0L, Scalar(Local, "SELECT count(*) FROM TblVentas"));
            Assert.Equal("1.0.0.0", column("VersionApp"));
            Assert.Equal("10", column("IDPV"));
            Assert.Equal("1", column("IDUsuario"));
            Assert.Equal(Config("FechaLogin"), column("FechaVenta"));
            Assert.Equal("1", column("IDProducto"));
            Assert.Equal("Luis Díaz", column("NombreCliente"));
            Assert.Equal("912345678", column("TlfContactoCliente"));
            Assert.Equal("NULL", column("Direccion"));
        }

        [Fact]
        public void TheFormRejectsWhatBreaksItsRules()
        {
            // The three shows split the output into screens 1 to 3: the empty form sent, invalid
            // values sent, and KIT unchecked again.
            var output = Run(ToMenu, Product(1), Do("tap ven_btnEnviar", "show",
                "type editText_IMEI 490154203237519", "type editText_ValorPlan 12,5", "type editText_MantieneNum 3",
                "type ven_txtFechaNacimiento 31/02/1990", "check ven_checkKIT", "tap ven_btnEnviar", "show",
                "check ven_checkKIT", "show"));
            // A second start, on product row 0, checks that a contact phone beginning with 8 is
            // refused.
            var phone = Run(MenuReady, Product(0), Do("type editText_TlfContactoCliente 812345678", "tap ven_btnEnviar", "show"));
            // Index 0 holds everything printed before the first show.
            var screens = output.Split(new[] { "> show" }, StringSplitOptions.None);

            Assert.Contains("editText_NombreCliente EditText \"\" (focused) error: Campo requerido.", screens[1]);
            // This IMEI differs from the valid one only in its check digit.
            Assert.Contains("editText_IMEI EditText \"490154203237519\" error: IMEI no válida.", screens[2]);
            // A comma as decimal separator is rejected.
            Assert.Contains("editText_ValorPlan EditText \"12,5\" error: Valor no válido, use solo números y punto decimal.", screens[2]);
            Assert.Contains("editText_MantieneNum EditText \"3\" error: El valor debe estar entre 0 y 1.", screens[2]);
            Assert.Contains("ven_txtFechaNacimiento EditText \"31/02/1990\" error: Fecha no Válida.", screens[2]);
            Assert.Contains("ven_txtIMEIKIT EditText \"\" error: Campo requerido.", screens[2]);
            // Unchecking KIT clears the IMEIKIT error, so the line ends right after its empty
            // value.
            Assert.Contains("ven_txtIMEIKIT EditText \"\"\n", screens[3]);
            Assert.Contains("error: Debe empezar por 9.", phone);
            // None of the rejected attempts may have saved a sale.
            Assert.Equal(0L, Scalar(Local, "SELECT count(*) FROM TblVentas"));
        }
    }

    /// <summary>
    /// A class of its own, so Language can be set to en_US before its only Run.
    /// </summary>
    public class MonthFirstSaleTests : DeviceTest
    {
        [Fact]
        public void APickedDateIsValidWhenTheCultureReadsMonthsFirst()
        {
            Language = "en_US.UTF-8";
            var output = Run(ToMenu, Do("tap buttonReportarVenta", "row listView1 1", "wait [activity] VentasActivity",
                "tap ven_txtFechaNacimiento", "date 25/05/1990", "tap ven_btnEnviar", "show"));

            // The line must end after the value, with no error suffix; 25 cannot be a month, so a
            // month-first reading of the picked date would fail.
            Assert.Contains("ven_txtFechaNacimiento EditText \"25/05/1990\"\n", output);
        }
    }

    /// <summary>
    /// Not a DeviceTest, so no server, folder or device process is started.
    /// </summary>
    public class LuhnTests
    {
        [Fact]
        public void LuhnAcceptsOnlyCodesWhoseCheckDigitFits()
        {
            // Loads the app assembly through ActivityThread.Load before Varios is called in
            // process.
            Android.App.ActivityThread.Load(typeof(Varios).Assembly);

            // By the Luhn rule, doubling every second digit from the right and adding the digit
            // sums gives 30 + 30 = 60 here, a multiple of ten. Ending in 9 gives 61, and a letter
            // or an empty string must also fail.
            Assert.True(Varios.ValidaLuhn("490154203237518"));
            Assert.False(Varios.ValidaLuhn("490154203237519"));
            Assert.False(Varios.ValidaLuhn("4901542032375A8"));
            Assert.False(Varios.ValidaLuhn(""));
        }
    }
}
