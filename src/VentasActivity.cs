/*
 * Builds a sales-entry form whose rows depend on the chosen product, checks it, and inserts one
 * row into TblVentas in the local SQLite database. OnCreate saves the IDProducto extra to config,
 * and fillVentas reads it back to get that product's required and optional field lists. Table rows
 * whose Tag is in neither list are removed, and required EditTexts that are empty get " |
 * REQUERIDO" added to their ContentDescription. ValidaCaja reads its rules from that text, and the
 * send handler runs it on every EditText row, inserting only when none fails. The spinner keeps
 * auxIDCiclo in step with the chosen cycle, and that value is written for the spinner row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using LorlaLio.Datos;
using Mono.Data.Sqlite;

namespace LorlaLio
{
    [Activity(Label = "Ventas")]
    public class VentasActivity : Activity
    {
        /// <summary>
        /// Stays -1 until spinner_ItemSelected runs. It is the value inserted for the spinner
        /// column.
        /// </summary>
        int auxIDCiclo = -1;
        /// <summary>
        /// Id 0 opens the birth-date picker and id 1 opens the ID-card expiry picker, as
        /// OnCreateDialog maps them.
        /// </summary>
        const int DATE_DIALOG_ID = 0;
        private List<Varios.View_AND_Productos> ListaProductos;
        /// <summary>
        /// Row Tags taken from the product's semicolon-separated lists by fillVentas. A row stays
        /// on the form only if its Tag is in one of these two lists.
        /// </summary>
        private string[] CamposOpcionales;
        private string[] CamposRequeridos;
        private List<Varios.View_AND_Ciclos> listaCiclos;
        private CheckBox checkBox_KIT;
        private EditText editText_IMEIKIT;

        private EditText editText_FechaNacimiento;
        private EditText editText_FechaVenciCedula;
        private Drawable errorIcon;
        /// <summary>
        /// Both dates are set to today in OnCreate and seed the two date pickers.
        /// </summary>
        DateTime FechaNacimiento;
        DateTime FechaVenciCedula;
        /// <summary>
        /// Writes the date as dd/MM/yyyy, the exact format ValidaCaja tries first, and clears any
        /// error already shown on the field.
        /// </summary>
        private void OnFechaNacimientoSet(object sender, DatePickerDialog.DateSetEventArgs e)
        {
            FechaNacimiento = e.Date;
            editText_FechaNacimiento.Text = FechaNacimiento.ToString("dd/MM/yyyy");
            editText_FechaNacimiento.Error = null;
        }
        private void OnFechaVenciCedulaSet(object sender, DatePickerDialog.DateSetEventArgs e)
        {
            FechaVenciCedula = e.Date;
            editText_FechaVenciCedula.Text = FechaVenciCedula.ToString("dd/MM/yyyy");
            editText_FechaVenciCedula.Error = null;
        }
        protected override Dialog OnCreateDialog(int id)
        {
            switch (id)
            {
                case DATE_DIALOG_ID:
                    // DatePickerDialog counts months from zero, so May is passed as 4. ShowDialog
                    // keeps the dialog it creates for each id, so these start values are read only
                    // when a picker opens for the first time.
                    return new DatePickerDialog(this, OnFechaNacimientoSet, FechaNacimiento.Year, FechaNacimiento.Month - 1, FechaNacimiento.Day);
                case 1:
                    return new DatePickerDialog(this, OnFechaVenciCedulaSet, FechaVenciCedula.Year, FechaVenciCedula.Month - 1, FechaVenciCedula.Day);
                default:
                    break;
            }
            return null;
        }
        private string[] campos = { "IDVentas", "IDPV", "IDUsuario", "IDSuperior",
    "FechaVenta", "IDProducto", "IDEstadoContrato", "IDEstadoCybenoSL", "FechaIngreso", "FechaIncidencia",
    "FechaCancelado", "FechaEnvioSiglo",  "FechaRecepcionContrato", "FechaEstadoFinal",
    "RUTCliente", "NombreCliente", "TlfContactoCliente", "Direccion", "Comuna", "Acreditacion", "FechaNacimiento", "FechaVenciCedula","PreChequeo",
    "IDCiclo", "Plan", "ValorPlan", "IMEI", "Equipo", "ValorIMEI", "SIM", "ValorSIM", "KIT", "IMEIKIT",
    "CATTributaria", "CODEvaluacion", "CODContrato", "CODCliente", "CODVenta", "CiaDonante", "IDPortabilidad", "CODCap",  "MantieneNum", "NumAbonado", "NumBaja", 
    "Observaciones", "IDCATTributaria", "IDEstadoCybeno", "IDEstadoVisadoReg", "ObservacionesMS"};

        /// <summary>
        /// Returns true when the field fails. Rules come from ContentDescription: its first " | "
        /// segment holds commands split by "_", its second holds a message, and the tokens
        /// REQUERIDO, VALIDALUHN, MONEY, STARTSWITH and RANGE switch checks on. Each failure
        /// appends a line ending in "\n".
        /// </summary>
        private bool ValidaCaja(EditText ed)
        {

            bool huboError = false;
            string TXTerror = ed.ContentDescription ?? "";
            // Error starts as an empty string so the += appends below build on text rather than on
            // null.
            ed.Error = "";
            if (ed.Text.Length == 0)
            {
                if (TXTerror.Contains("REQUERIDO"))
                {
                    ed.Error = "Campo requerido.\n";
                    huboError = true;
                }
            }
            else
            {
                //Validaciones
                if (TXTerror.Contains("VALIDALUHN"))
                {
                    if (ed.Text.Length < 14)
                    {
                        // This length note does not set huboError on its own. It is shown only if
                        // the Luhn check also fails, because a passing field has Error reset to
                        // null at the end.
                        ed.Error += "Mínimo 14 caracteres.\n";
                    }
                    if (ed.Text.Length != 0)
                    {
                        huboError = !Varios.ValidaLuhn(ed.Text);
                        if (huboError)
                        {
                            // The field's Tag supplies the name used in the message.
                            ed.Error = ed.Error + ed.Tag.ToString() + " no válida.\n";
                        }
                    }
                }
                if (TXTerror.Contains("MONEY"))
                {
                    // The message is the second segment. The pattern accepts digits with an
                    // optional decimal part, so "1500" and "19.90" pass while "1,5" and "-3" fail.
                    string mensaje = TXTerror.Split(new[] { " | " }, StringSplitOptions.RemoveEmptyEntries)[1];
                    var rgx = new System.Text.RegularExpressions.Regex("^[0-9]\\d*(\\.\\d+)?$", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Compiled);

                    if (!rgx.IsMatch(ed.Text))
                    {
                        ed.Error = ed.Error + mensaje + "\n";
                        huboError = true;
                    }
                }
                if (TXTerror.Contains("STARTSWITH"))
                {
                    // For a first segment of "STARTSWITH_9", commands[1] is "9", and the text must
                    // begin with it.
                    string allCommands = TXTerror.Split(new[] { " | " }, StringSplitOptions.RemoveEmptyEntries)[0];
                    string[] commands = allCommands.Split(new[] { "_" }, StringSplitOptions.RemoveEmptyEntries);
                    if (!ed.Text.StartsWith(commands[1]))
                    {
                        ed.Error = ed.Error + "Debe empezar por " + commands[1] + ".\n";
                        huboError = true;
                    }
                }
                if (TXTerror.Contains("RANGE"))
                {
                    string allCommands = TXTerror.Split(new[] { " | " }, StringSplitOptions.RemoveEmptyEntries)[0];
                    string allMSG = TXTerror.Split(new[] { " | " }, StringSplitOptions.RemoveEmptyEntries)[1];
                    string[] commands = allCommands.Split(new[] { "_" }, StringSplitOptions.RemoveEmptyEntries);
                    // For "RANGE_1_100 | Valor entre " and the text "150", the commands are 1 and
                    // 100. The field fails with "Valor entre 1 y 100." added to its error.
                    if (Convert.ToDouble(ed.Text) < Convert.ToDouble(commands[1]) || Convert.ToDouble(ed.Text) > Convert.ToDouble(commands[2]))
                    {
                        ed.Error += allMSG + commands[1] + " y " + commands[2] + ".\n";
                        huboError = true;
                    }
                }
            }

            // Any field whose input type includes Date must parse as a date: in the day-first form
            // that the date pickers write, or else as the current culture reads it.
            if (ed.Text.Length > 0 && ed.InputType.ToString().Contains("Date"))
            {
                try
                {
                    DateTime fecha;
                    if (!DateTime.TryParseExact(ed.Text, "dd/MM/yyyy", null, System.Globalization.DateTimeStyles.None, out fecha))
                        Convert.ToDateTime(ed.Text);
                }
                catch (Exception)
                {
                    ed.Error += "Fecha no Válida.\n";
                    huboError = true;
                }
            }

            if (huboError)
            {
                // Drops the trailing "\n" left by the last message appended.
                ed.Error = ed.Error.Substring(0, ed.Error.Length - 1);
                // Puts the alert icon at the right end of the field as well as setting the error
                // text.
                ed.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.Alerta, 0);
            }
            else
            {
                ed.Error = null;
                ed.SetCompoundDrawablesWithIntrinsicBounds(0, 0, 0, 0);
            }
            return huboError;
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Same login guard as the other screens. It returns before any layout or data work is
            // done.
            if (!Convert.ToBoolean(Varios.GetConfig("Logged")))
            {
                Finish();
                StartActivity(typeof(MainActivity));
                return;
            }

            var ID = Intent.GetStringExtra("IDProducto");
            // Must run before fillVentas, which reads the product id back from config rather than
            // from the Intent.
            Varios.SetConfig("IDProducto", ID);

            fillVentas();
            SetContentView(Resource.Layout.VentasLayout);
            errorIcon = Resources.GetDrawable(Resource.Drawable.Alerta);

            editText_FechaNacimiento = FindViewById<EditText>(Resource.Id.ven_txtFechaNacimiento);
            // Focus opens the picker when the field is first entered, and Click reopens it on a
            // later tap while the field already has focus.
            editText_FechaNacimiento.FocusChange += delegate
            {
                if (editText_FechaNacimiento.HasFocus)
                {
                    ShowDialog(DATE_DIALOG_ID);
                }
            };
            editText_FechaNacimiento.Click += delegate
            {
                if (editText_FechaNacimiento.HasFocus)
                {
                    ShowDialog(DATE_DIALOG_ID);
                }
            };

            editText_FechaVenciCedula = FindViewById<EditText>(Resource.Id.ven_txtFechaVenciCedula);
            editText_FechaVenciCedula.FocusChange += delegate
            {
                if (editText_FechaVenciCedula.HasFocus)
                {
                    ShowDialog(1);
                }
            };
            editText_FechaVenciCedula.Click += delegate
            {
                if (editText_FechaVenciCedula.HasFocus)
                {
                    ShowDialog(1);
                }
            };
            FechaNacimiento = DateTime.Today;
            FechaVenciCedula = DateTime.Today;

            var spinner = FindViewById<Spinner>(Resource.Id.ven_spinnerPlan);

            // Cycle names go into the spinner in list order, and spinner_ItemSelected maps the
            // chosen name back to its IDCiclo.
            listaCiclos = Varios.ListaCiclos();
            int i = 0;
            string[] myArrayCiclo = new string[listaCiclos.Count];
            foreach (var nombre in listaCiclos)
            {
                myArrayCiclo[i] = nombre.Ciclo;
                i++;
            }

            ArrayAdapter adapter = new ArrayAdapter(this, Android.Resource.Layout.SimpleSpinnerItem, myArrayCiclo);
            spinner.Adapter = adapter;
            spinner.ItemSelected += new EventHandler<AdapterView.ItemSelectedEventArgs>(spinner_ItemSelected);

            TableLayout tableLayoutVenta = FindViewById<TableLayout>(Resource.Id.tableLayoutVentas);
            int NumeroRows = tableLayoutVenta.ChildCount;
            var tableRowRemove = new List<TableRow>();

            // Each row's Tag is a TblVentas column name, and child 1 is its input view. The
            // "Enviar" row is always kept. Rows to drop are collected first and removed after the
            // loop, because removing by index during it would shift later rows and skip some.
            for (int i3 = 0; i3 < NumeroRows; i3++)
            {
                TableRow trController = (TableRow)tableLayoutVenta.GetChildAt(i3);
                var tempId = trController.Tag.ToString();
                var auxString = ApplicationContext.GetString(trController.Id);
                var aux1 = Array.Find(CamposRequeridos, s => s.Equals(tempId));
                var aux2 = Array.Find(CamposOpcionales, s => s.Equals(tempId));
                bool CreateRow = false;
                if (tempId != "Enviar")
                {
                    View view = trController.GetChildAt(1);
                    // Matching on the runtime type name means only exact EditText instances get
                    // the required marker, and subclasses fall to default.
                    var tipoVista = view.GetType().ToString();
                    if (aux2 != null)
                    {
                        CreateRow = true;
                    }
                    if (aux1 != null)
                    {
                        CreateRow = true;
                        if (view != null)
                        {
                            switch (tipoVista)
                            {
                                case "Android.Widget.EditText":
                                    EditText vista = (EditText)trController.GetChildAt(1);
                                    if (vista.Text.Length == 0)
                                    {
                                        // A description like "RANGE_1_100 | msg" becomes
                                        // "RANGE_1_100 | msg | REQUERIDO", so the message is still
                                        // segment 1 for ValidaCaja.
                                        vista.ContentDescription += " | REQUERIDO";
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }

                    }
                    if (!CreateRow)
                    {
                        tableRowRemove.Add(trController);
                    }
                }
            }

            foreach (TableRow t in tableRowRemove)
            {
                tableLayoutVenta.RemoveView(t);

            }

            editText_IMEIKIT = FindViewById<EditText>(Resource.Id.ven_txtIMEIKIT);
            checkBox_KIT = FindViewById<CheckBox>(Resource.Id.ven_checkKIT);

            // Ticking KIT makes IMEIKIT required and shows the error straight away. The Contains
            // check stops the marker being added twice, and unticking removes the marker and
            // clears the error and icon.
            if (checkBox_KIT != null)
            {
                checkBox_KIT.CheckedChange += delegate
                {
                    if (checkBox_KIT.Checked)
                    {
                        if (!editText_IMEIKIT.ContentDescription.ToString().Contains("| REQUERIDO"))
                        {
                            editText_IMEIKIT.ContentDescription += " | REQUERIDO";

                            editText_IMEIKIT.Error = "Campo requerido.\n";
                            editText_IMEIKIT.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.Alerta, 0);
                        }
                    }
                    else
                    {
                        editText_IMEIKIT.ContentDescription = editText_IMEIKIT.ContentDescription.Replace(" | REQUERIDO", "");
                        editText_IMEIKIT.Error = null;
                        editText_IMEIKIT.SetCompoundDrawablesWithIntrinsicBounds(0, 0, 0, 0);
                    }
                };
            }

            Button sendVentas = FindViewById<Button>(Resource.Id.ven_btnEnviar);

            sendVentas.Click += delegate
            {
                // Every EditText is validated, so each shows its own error. Focus moves only to
                // the first failing one, and NumeroError never goes above 1.
                bool Error = false;
                int NumeroError = 0;
                for (int i2 = 0; i2 < tableLayoutVenta.ChildCount; i2++)
                {
                    TableRow trController = (TableRow)tableLayoutVenta.GetChildAt(i2);
                    View view = trController.GetChildAt(1);
                    if (view != null)
                    {
                        var tipoVista = view.GetType().ToString();
                        switch (tipoVista)
                        {
                            case "Android.Widget.EditText":
                                EditText vista = (EditText)trController.GetChildAt(1);
                                Error = ValidaCaja(vista);
                                if (Error && NumeroError == 0)
                                {
                                    vista.RequestFocus();
                                    NumeroError++;
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
                if (NumeroError == 0)
                {
                    var valores = new List<object>();
                    // Six config values fill the first six columns as @p0 to @p5, with FechaLogin
                    // filling FechaVenta. IDEstadoContrato is the literal '1', and then each row
                    // with a second child adds its Tag as a column.
                    string sql = "INSERT INTO TblVentas(AppVersion, IDPV,IDUsuario,IDSuperior,FechaVenta,IDProducto, IDEstadoContrato ";
                    string sql2 = "";
                    foreach (var config in new[] { "AppVersion", "IDPV", "IDUsuario", "IDSuperior", "FechaLogin", "IDProducto" })
                    {
                        sql2 = sql2 + (sql2.Length == 0 ? "" : ",") + "@p" + valores.Count;
                        valores.Add("" + Varios.GetConfig(config));
                    }
                    sql2 = sql2 + ",'1'";

                    // Empty text becomes NULL, a checkbox is inlined as 1 or 0, and other text and
                    // the spinner cycle id become parameters. For rows RUTCliente with "12" and a
                    // ticked KIT, this adds ",RUTCliente,KIT" and ", @p6, 1".
                    for (int i2 = 0; i2 < tableLayoutVenta.ChildCount; i2++)
                    {
                        TableRow trController = (TableRow)tableLayoutVenta.GetChildAt(i2);
                        View view = trController.GetChildAt(1);
                        if (view != null)
                        {
                            var tipoVista = view.GetType().ToString();
                            var valoraux = trController.Tag.ToString();
                            sql = sql + "," + valoraux;
                            string valor = "";
                            switch (tipoVista)
                            {
                                case "Android.Widget.EditText":
                                    EditText vistaEditText = (EditText)trController.GetChildAt(1);
                                    valor = vistaEditText.Text;
                                    if (valor.Length == 0)
                                    {
                                        sql2 = sql2 + ", NULL";
                                    }
                                    else
                                    {
                                        sql2 = sql2 + ", @p" + valores.Count;
                                        valores.Add(valor);
                                    }
                                    break;
                                case "Android.Widget.CheckBox":
                                    CheckBox vistaCheckBox = (CheckBox)trController.GetChildAt(1);
                                    valor = vistaCheckBox.Checked ? "1" : "0";
                                    sql2 = sql2 + ", " + valor;
                                    break;
                                case "Android.Widget.Spinner":
                                    sql2 = sql2 + ", @p" + valores.Count;
                                    valores.Add(auxIDCiclo.ToString());
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                    sql = sql + ") VALUES (" + sql2 + ")";
                    bool ok_executed = false;
                    try
                    {
                        using (var connection = new SqliteConnection("Data Source=" + Varios.DatabaseFilePath))
                        {
                            connection.Open();
                            using (var command = connection.CreateCommand())
                            {
                                command.CommandText = sql;
                                // Parameters are bound in the order of valores, which matches the
                                // @p numbers written into sql2.
                                for (int k = 0; k < valores.Count; k++)
                                {
                                    command.Parameters.AddWithValue("@p" + k, valores[k]);
                                }
                                command.ExecuteScalar();
                                ok_executed = true;
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        // A failed insert is only logged, and the user stays on the form with the
                        // entered data.
                        Varios.WriteLog("Error -  INSERT SQLITE Venta - " + ex.Message.ToString());

                    }
                    if (ok_executed)
                    {
                        // This activity is not finished, so it remains on the back stack under the
                        // menu.
                        StartActivity(typeof(MenuMainActivity));
                    }
                }

            };
        }
        /// <summary>
        /// Takes the first cycle with the selected name. Two cycles sharing a name would both map
        /// to the first one's IDCiclo.
        /// </summary>
        private void spinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            var spinner = (Spinner)sender;
            var Ciclo = spinner.GetItemAtPosition(e.Position).ToString();
            IEnumerable<Varios.View_AND_Ciclos> lista = listaCiclos.Where(p => p.Ciclo == Ciclo);
            auxIDCiclo = lista.FirstOrDefault().IDCiclo;
        }
        /// <summary>
        /// Uses the first product whose IDProducto matches. Empty entries are dropped, so
        /// "RUTCliente;;IMEI;" yields two fields.
        /// </summary>
        private void fillVentas()
        {
            int IDProducto = Convert.ToInt32(Varios.GetConfig("IDProducto"));
            IEnumerable<Varios.View_AND_Productos> lista = Varios.ListaProductos().Where(p => p.IDProducto == IDProducto);
            ListaProductos = lista.ToList();
            Varios.View_AND_Productos ProductoElegido = ListaProductos.FirstOrDefault();
            CamposOpcionales = ProductoElegido.OpcionalesPromo.ToString().Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            CamposRequeridos = ProductoElegido.RequeridosPromo.ToString().Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
        }
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Layout.MainMenu, menu);
            return base.OnCreateOptionsMenu(menu);
        }
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {

                case Resource.Id.action_senddata:
                    ThreadPool.QueueUserWorkItem(o => Varios.SendLog());
                    break;
                case Resource.Id.action_logout:
                    Varios.SetConfig("Logged", "false");
                    Finish();
                    StartActivity(typeof(MainActivity));
                    break;
            }
            return base.OnOptionsItemSelected(item);
        }
        protected override void OnResume()
        {
            base.OnResume();
        }
        protected override void OnPause()
        {
            base.OnPause();
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
        }
        /// <summary>
        /// Leaving goes back to ProductosActivity, discards the form, and keeps the user logged in.
        /// </summary>
        public override void OnBackPressed()
        {
            RunOnUiThread(() =>
            {
                Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this);
                alert.SetMessage("¿Desea salir? Perderá los datos del reporte...")
                .SetCancelable(false)
                .SetPositiveButton("Sí", (sender, args) =>
                {
                    Finish();
                    
                    StartActivity(typeof(ProductosActivity));
                })
                .SetNegativeButton("No", (sender, args) => { return; });
                alert.Create().Show();
            });
        }
    }
}
