/*
 * Runs the launcher screen: a login form whose button sends the typed credentials to Varios.logIn
 * on a pool thread and picks an outcome from the returned IDUsuario. A successful login must also
 * pass a device-clock check against the server time, the database check, the saving of config
 * values and the load of three server tables before PVsActivity opens. State is shared through
 * static fields and Varios config keys such as Logged and FechaLogin. On start, checkLogadoHoy
 * reads those keys to jump to MenuMainActivity when a login was recorded on the current UTC date.
 * Every UI change made from a pool thread goes through RunOnUiThread.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Locations;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Util;
using Gcm.Client;

namespace LorlaLio
{
    [Activity(Label = "LORLALIO", MainLauncher = true, Icon = "@drawable/logo")]
    public class MainActivity : Activity
    {
        /// <summary>
        /// Tag passed to Log.Info when no GCM registration id is found.
        /// </summary>
        private const String TAG = "GCM-CLIENT";
        /// <summary>
        /// Set to the current instance in OnCreate. The login code uses it to read the NumTablas
        /// string resource from the pool thread.
        /// </summary>
        public static Activity actividadPrincipal;
        /// <summary>
        /// Filled through a ref argument by the BDRepo constructor during login. A true value lets
        /// the table loading go ahead.
        /// </summary>
        public static bool EstadoBBDD = false;



        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // The MenuSendLog layout supplies the SendLog and LogOut items handled in
            // OnOptionsItemSelected.
            MenuInflater.Inflate(Resource.Layout.MenuSendLog, menu);

            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.SendLog:
                    // The log is sent on a pool thread, off the UI thread.
                    ThreadPool.QueueUserWorkItem(o =>
                    {
                        Varios.SendLog();
                    });
                    break;
                // Clearing Logged stops checkLogadoHoy from skipping the login form the next time
                // this screen is created.
                case Resource.Id.LogOut:
                    Varios.SetConfig("Logged", "false");
                    // A new MainActivity is started without finishing this one.
                    StartActivity(typeof(MainActivity));
                    break;
            }

            return base.OnOptionsItemSelected(item);
        }


        protected override void OnResume()
        {
            base.OnResume();

            // Runs on every resume, so the stored GCM id and last message are refreshed each time
            // the screen returns.
            updateView();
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
        /// Opens the main menu when a login already happened today. It does nothing when the
        /// database file is missing. It also does nothing when FechaLogin's date differs from the
        /// current UTC date or Logged is not "true".
        /// </summary>
        private void checkLogadoHoy()
        {
            if (File.Exists(Varios.DatabaseFilePath))
            {
                try
                {
                    // FechaLogin is written at login as server time plus DiferenciaHorasGMT, in
                    // dd/MM/yyyy HH:mm:ss format, and read back with that format.
                    DateTime FechaLogin = DateTime.ParseExact(Varios.GetConfig("FechaLogin"), "dd/MM/yyyy HH:mm:ss", null);

                    // A missing or malformed FechaLogin, or a Logged value other than
                    // "true"/"false", throws. The catch below logs it and leaves the form showing.
                    if (DateTime.UtcNow.Date == FechaLogin.Date && Convert.ToBoolean(Varios.GetConfig("Logged")))
                    {
                        StartActivity(typeof(MenuMainActivity));
                    }
                }
                catch (Exception ex)
                {
                    // The message says OnCreate because this method is called only from OnCreate.
                    Varios.WriteLog("MainActivity - OnCreate - " + ex.Message);
                }
                
            }

        }

        private void updateView()
        {
            // An empty or null id means the device has no registration yet. In that case only an
            // info line is logged and GCM_ID keeps its earlier value.
            var id = Gcm.Client.GcmClient.GetRegistrationId(this);

            if (String.IsNullOrEmpty(id))
            {
                Log.Info(TAG, "Not registered...");
            }
            else
            {
                Varios.SetConfig("GCM_ID", id);
            }

            // The preferences file is named after the package. "N/A" is stored in LastMsg when no
            // last_msg entry exists.
            var prefs = GetSharedPreferences(PackageName, FileCreationMode.Private);
            Varios.SetConfig("LastMsg", "Last Msg: " + prefs.GetString("last_msg", "N/A"));
       }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            //Asignar la actividad
            actividadPrincipal = this;

            //Quita el título superior de la actividad.
            this.Title = "";

            // Set our view from the "main" layout resource
            SetContentView(Resource.Layout.Main);

            LinearLayout LLLog = FindViewById<LinearLayout>(Resource.Id.linearLayoutLogin);
            EditText edUsuario = FindViewById<EditText>(Resource.Id.editTextUsuario);
            EditText edPass = FindViewById<EditText>(Resource.Id.editTextPass);
            ProgressBar edProgressBar = FindViewById<ProgressBar>(Resource.Id.progressBar1);
            // The progress bar stays hidden until a login attempt starts.
            edProgressBar.Visibility = Android.Views.ViewStates.Invisible;
            Button buttonLog = FindViewById<Button>(Resource.Id.buttonLog);


            //CLICK en el Botón Login
            buttonLog.Click += (sender, e) =>
            {

                // The connection check runs on the UI thread before any work is queued. Without a
                // connection, only the toast in the else branch is shown.
                if (Varios.GetConnection())
                {

                    // logIn and the table loads block, so the whole attempt runs on a pool thread.
                    // Each change to the form is posted back with RunOnUiThread.
                    ThreadPool.QueueUserWorkItem(new WaitCallback(
                        obj =>
                        {
                            RunOnUiThread(() =>
                            {
                                // The form is hidden and locked while the attempt runs, which
                                // prevents a second click from starting a parallel login.
                                edProgressBar.Visibility = Android.Views.ViewStates.Visible;
                                LLLog.Visibility = Android.Views.ViewStates.Invisible;
                                edUsuario.Enabled = false;
                                edPass.Enabled = false;
                                buttonLog.Enabled = false;
                            });

                            // The IDUsuario of the result decides the branch: -1 for an error
                            // during login, 0 for a wrong user or password, and any other value
                            // for a valid user.
                            Varios.View_AND_Usuarios user = Varios.logIn(edUsuario.Text, edPass.Text);

                            switch (user.IDUsuario)
                            {
                                case -1:
                                    // Each failure branch unlocks the form, clears both fields and
                                    // shows the login layout again before its toast.
                                    ThreadPool.QueueUserWorkItem(o => RunOnUiThread(() =>
                                    {
                                        edUsuario.Enabled = true;
                                        edPass.Enabled = true;
                                        buttonLog.Enabled = true;
                                        edUsuario.Text = "";
                                        edPass.Text = "";
                                        edProgressBar.Visibility = Android.Views.ViewStates.Invisible;
                                        LLLog.Visibility = Android.Views.ViewStates.Visible;
                                        Toast.MakeText(this, "Se ha producido un error. Intentelo de nuevo.", ToastLength.Long).Show();
                                    }));
                                    break;

                                case 0:
                                    ThreadPool.QueueUserWorkItem(o => RunOnUiThread(() =>
                                    {
                                        edUsuario.Enabled = true;
                                        edPass.Enabled = true;
                                        buttonLog.Enabled = true;
                                        edUsuario.Text = "";
                                        edPass.Text = "";
                                        edProgressBar.Visibility = Android.Views.ViewStates.Invisible;
                                        LLLog.Visibility = Android.Views.ViewStates.Visible;
                                        Toast.MakeText(this, "Usuario o contraseña erronea.", ToastLength.Long).Show();
                                    }));
                                    break;

                                default:
                                    // Looks up the device's zone object by its own id so its
                                    // offsets and daylight rule can be applied below.
                                    TimeZoneInfo localTimeZone = TimeZoneInfo.FindSystemTimeZoneById(TimeZoneInfo.Local.Id);
                                    TimeZoneInfo amsterdamTimeZone = TimeZoneInfo.FindSystemTimeZoneById("Europe/Amsterdam");

                                    DateTime localDateTime = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, localTimeZone);
                                    DateTime amsterdamDateTime = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, amsterdamTimeZone);

                                    if (!localTimeZone.IsDaylightSavingTime(DateTime.Now))
                                    {
                                        // Converting UTC to local time and then subtracting the
                                        // base offset, plus one more hour in summer, brings the
                                        // value back to UTC for zones with a one-hour shift. With
                                        // base +1 h in summer, 12:00 UTC converts to 14:00, and
                                        // 14:00 − 1 h − 1 h = 12:00.
                                        localDateTime = localDateTime.Add(-localTimeZone.BaseUtcOffset);
                                    }
                                    else
                                    {
                                        localDateTime = localDateTime.Add(-localTimeZone.BaseUtcOffset).AddHours(-1);
                                    }

                                    // Same adjustment for Europe/Amsterdam; amsterdamDateTime is
                                    // not used after this point.
                                    if (!amsterdamTimeZone.IsDaylightSavingTime(DateTime.Now))
                                    {
                                        amsterdamDateTime = amsterdamDateTime.AddHours(-amsterdamTimeZone.BaseUtcOffset.Hours);
                                    }
                                    else
                                    {
                                        amsterdamDateTime = amsterdamDateTime.AddHours(-amsterdamTimeZone.BaseUtcOffset.Hours - 1);
                                    }

                                    Context context = Android.App.Application.Context;
                                    String appName = context.Resources.GetString(Resource.String.ApplicationName);

                                    // Names the per-user log file, for example
                                    // "<ApplicationName>-Log_42.txt" for IDUsuario 42. Varios
                                    // keeps it in LogActual.
                                    Varios.LogActual = appName + "-Log_" + user.IDUsuario.ToString() + ".txt";

                                    // The accepted window is FechaServer ± MaxDescuadreMinutos.
                                    // With 5 minutes and a server time of 10:00, the device value
                                    // must lie strictly between 09:55 and 10:05. A value of
                                    // exactly 09:55 or 10:05 fails, and the form is reset with the
                                    // clock-adjust toast.
                                    DateTime serverDateTimeMin = user.FechaServer;
                                    int rango = Convert.ToInt32(Varios.GetConfigServer("MaxDescuadreMinutos"));
                                    serverDateTimeMin = serverDateTimeMin.AddMinutes(-rango);

                                    DateTime serverDateTimeMax = user.FechaServer;
                                    serverDateTimeMax = serverDateTimeMax.AddMinutes(rango);

                                    //Comprueba que la Hora del dispositivo está dentro del margen respecto a la hora del Servidor
                                    if (localDateTime > serverDateTimeMin & localDateTime < serverDateTimeMax)
                                    {
                                        try
                                        {
                                            // The log file goes in the Personal folder. It gets an
                                            // "InicioActividad" header only when it is first
                                            // created, and each login then appends a line with the
                                            // UTC timestamp.
                                            String docsPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                                            String filename = Path.Combine(docsPath, Varios.LogActual);
                                            if (!File.Exists(filename))
                                            {
                                                using (StreamWriter outputFile = new StreamWriter(filename))
                                                {
                                                    outputFile.WriteLine("InicioActividad\r\n");
                                                }
                                            }

                                            using (StreamWriter outputFile = new StreamWriter(filename, true))
                                            {
                                                outputFile.WriteLine(DateTime.UtcNow.ToString() + "\r\n");
                                            }

                                        }
                                        catch (Exception ex)
                                        {
                                            // A file error is only logged. The login goes on to
                                            // the database check.
                                            Varios.WriteLog("Error - " + ex.Message);
                                        }

                                        //Comprobación de estado de la BBDD
                                        new LorlaLio.Datos.BDRepo(ref MainActivity.EstadoBBDD);
                                        // Stays false unless the database state is good and the
                                        // table load ends without errors. The final toast depends
                                        // on it.
                                        bool cargaOK = false;

                                        if (MainActivity.EstadoBBDD)
                                        {
                                            // Logged is set to true before the tables load, so it
                                            // stays true even when the load later fails.
                                            Varios.SetConfig("Logged", "true");

                                            // Resets the table counter to the NumTablas resource
                                            // before the three loads. The wait loop below ends
                                            // only when this counter is zero or errorLoadData is
                                            // set.
                                            Varios.numTablas = Convert.ToInt32(MainActivity.actividadPrincipal.GetString(Resource.String.NumTablas));

                                            //Guarda mas parámetros
                                            Version version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                                            // Stores the executing assembly's version in the
                                            // config under AppVersion.
                                            Varios.SetConfig("AppVersion", version.ToString());
                                            Varios.SetConfig("IDUsuario", user.IDUsuario.ToString());

                                            // FechaLogin holds FechaServer shifted by
                                            // DiferenciaHorasGMT hours. With a shift of 2 and a
                                            // server time of 22:30, the saved time is 00:30 on the
                                            // following day, and that day is what checkLogadoHoy
                                            // later compares with the UTC date.
                                            int DiferenciaGMT = Convert.ToInt32(Varios.GetConfigServer("DiferenciaHorasGMT"));
                                            // FechaLogin is saved in this fixed format because
                                            // checkLogadoHoy reads it back with the same format.
                                            String Fecha = user.FechaServer.AddHours(DiferenciaGMT).ToString("dd/MM/yyyy HH:mm:ss");

                                            Varios.SetConfig("FechaLogin", Fecha);

                                            //Obtiene las tablas del servidor
                                            Varios.Get_View_AND_Ciclos();
                                            // These loads, together with Get_View_AND_Ciclos
                                            // above, are started one after another, and the loop
                                            // that follows blocks this pool thread until they
                                            // finish or fail.
                                            Varios.Get_View_AND_Productos();
                                            Varios.Get_View_AND_PVs();

                                            //Espera hasta que termina la carga
                                            while (Varios.numTablas != 0 && !Varios.errorLoadData) ;
                                            // The loop exits only when numTablas is zero or
                                            // errorLoadData is true. So cargaOK is true only when
                                            // the count reached zero with no error flagged.
                                            cargaOK = !Varios.errorLoadData;


                                            //Registro GCM Device - Necesario para recibir notificaciones
                                            Gcm.Client.GcmClient.CheckDevice(this);
                                            // GCM device and manifest checks and the registration
                                            // run after the load, whatever its result.
                                            Gcm.Client.GcmClient.CheckManifest(this);
                                            Gcm.Client.GcmClient.Register(this, GcmBroadcastReceiver.SENDER_IDS);


                                            // On a load error, the flag and the table counter go
                                            // back to their starting values so the next attempt
                                            // begins fresh, and the form is reopened. Otherwise
                                            // the points-of-sale screen is started.
                                            ThreadPool.QueueUserWorkItem(o => RunOnUiThread(() =>
                                            {
                                                edProgressBar.Visibility = Android.Views.ViewStates.Invisible;

                                                if (Varios.errorLoadData)
                                                {
                                                    Varios.errorLoadData = false;
                                                    Varios.numTablas = Convert.ToInt32(MainActivity.actividadPrincipal.GetString(Resource.String.NumTablas));
                                                    LLLog.Visibility = Android.Views.ViewStates.Visible;
                                                    edUsuario.Enabled = true;
                                                    edUsuario.Text = "";
                                                    edPass.Enabled = true;
                                                    edPass.Text = "";
                                                    buttonLog.Enabled = true;
                                                    Toast.MakeText(this, "Error en la carga de datos.", ToastLength.Long).Show();
                                                }
                                                else
                                                {
                                                    StartActivity(typeof(PVsActivity));
                                                }
                                            }));

                                        }
                                        else
                                        {
                                            // With a bad database state, the tables are never
                                            // requested. The counters are still reset and the form
                                            // is reopened with an error toast.
                                            ThreadPool.QueueUserWorkItem(o => RunOnUiThread(() =>
                                                {
                                                    edProgressBar.Visibility = Android.Views.ViewStates.Invisible;
                                                    Varios.errorLoadData = false;
                                                    Varios.numTablas = Convert.ToInt32(MainActivity.actividadPrincipal.GetString(Resource.String.NumTablas));
                                                    LLLog.Visibility = Android.Views.ViewStates.Visible;
                                                    edUsuario.Enabled = true;
                                                    edUsuario.Text = "";
                                                    edPass.Enabled = true;
                                                    edPass.Text = "";
                                                    buttonLog.Enabled = true;
                                                    Toast.MakeText(this, "Error en base de datos.", ToastLength.Long).Show();
                                                }));
                                        }


                                        // This is queued after whichever branch ran above, so the
                                        // form is re-enabled; the welcome toast is shown only when
                                        // the database and the tables loaded.
                                        ThreadPool.QueueUserWorkItem(o => RunOnUiThread(() =>
                                        {

                                            edUsuario.Enabled = true;
                                            edPass.Enabled = true;
                                            buttonLog.Enabled = true;
                                            edUsuario.Text = "";
                                            edPass.Text = "";
                                            edProgressBar.Visibility = Android.Views.ViewStates.Invisible;
                                            LLLog.Visibility = Android.Views.ViewStates.Visible;
                                            if (cargaOK)
                                                Toast.MakeText(this, "¡Bienvenido " + user.NomApe + "!", ToastLength.Long).Show();
                                        }));
                                    }
                                    else
                                    {
                                        // Taken when the device clock falls outside the server
                                        // window. Nothing is written to the log file or the config
                                        // in this case.
                                        ThreadPool.QueueUserWorkItem(o => RunOnUiThread(() =>
                                        {
                                            edUsuario.Enabled = true;
                                            edPass.Enabled = true;
                                            buttonLog.Enabled = true;
                                            edUsuario.Text = "";
                                            edPass.Text = "";
                                            edProgressBar.Visibility = Android.Views.ViewStates.Invisible;
                                            LLLog.Visibility = Android.Views.ViewStates.Visible;
                                            Toast.MakeText(this, "Ajuste la hora de su dispositivo.", ToastLength.Long).Show();
                                        }));
                                    }
                                    break;
                            }


                        })

                    );

                }
                else
                {
                    // Only the progress bar and layout visibility are restored here, because the
                    // fields were never disabled on this path.
                    ThreadPool.QueueUserWorkItem(o => RunOnUiThread(() =>
                    {
                        edProgressBar.Visibility = Android.Views.ViewStates.Invisible;
                        LLLog.Visibility = Android.Views.ViewStates.Visible;
                        Toast.MakeText(this, "Debe disponer de conexón a Internet.", ToastLength.Long).Show();
                    }));
                }
            };

            // Runs after the form is built and wired, so the login form exists even when the menu
            // screen is opened on top of it.
            checkLogadoHoy();
        }

        /// <summary>
        /// Returns true only when both the GPS and the network location providers are enabled. Any
        /// exception while querying them is logged and yields false.
        /// </summary>
        protected bool checkProviders()
        {
            try
            {
                LocationManager LM = (LocationManager)GetSystemService(Context.LocationService);

                if (LM.IsProviderEnabled(LocationManager.GpsProvider) && LM.IsProviderEnabled(LocationManager.NetworkProvider))
                {
                    return true;
                }

            }
            catch (Exception ex)
            {
                Varios.WriteLog("Error - " + ex.Message);
            }

            return false;
        }


        //Accciones sobre el control Back
        public override void OnBackPressed()
        {
            // Logged is cleared before Environment.Exit ends the process, so the next launch shows
            // the login form rather than skipping it.
            Varios.SetConfig("Logged", "false");
            System.Environment.Exit(0);

        }

    }
}
