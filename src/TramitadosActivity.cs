/*
 * Shows a list of processed items from a cutoff date onward, for logged-in users only, with a
 * close button and the shared options menu. OnCreate reads a day count from server configuration,
 * subtracts it from the current time, and passes that cutoff to TramitadasAdapter. Any failure
 * while building the adapter is only logged, and the list is left without an adapter. Both the
 * logout menu item and the back-button dialog write "Logged" as "false", which is the flag
 * OnCreate checks on the next visit.
 */
using System;
using Android.App;
using Android.Widget;
using Android.OS;
using Android.Content;
using Android.Views;
using LorlaLio.Datos;
using System.Threading;

namespace LorlaLio
{
    [Activity(Label = "TramitadosActivity")]
    public class TramitadosActivity : Activity
    {
        Button ButtonClose;
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // A logged-out user is sent back to the login screen; Finish does not stop OnCreate,
            // so it returns before the layout is built.
            if (!Convert.ToBoolean(Varios.GetConfig("Logged")))
            {
                Finish();
                StartActivity(typeof(MainActivity));
                return;
            }

            SetContentView(Resource.Layout.TramitadosLayout);

            ListView listview = FindViewById<ListView>(Resource.Id.listViewTramitadas);
            try
            {
                // With a MinDiasTramitadas of 7, the adapter gets a cutoff seven days before now.
                // A missing or non-numeric setting throws here, and the catch below handles it.
                int MinDiasTramitadas = Convert.ToInt32(Varios.GetConfigServer("MinDiasTramitadas").ToString());
                listview.Adapter = new TramitadasAdapter(this, DateTime.Now.AddDays(-MinDiasTramitadas));
            }
            catch (Exception)
            {
                Varios.WriteLog("Tramitados Act- Llenando Adapter");
            }

            ButtonClose = FindViewById<Button>(Resource.Id.tra_btnClose);

            // Close opens MenuMainActivity rather than returning to whichever activity opened this
            // one, and Finish removes this screen from the back stack.
            ButtonClose.Click += delegate
            {
                Finish();
                StartActivity(typeof(MenuMainActivity));
            };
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
                    // The work is queued, so SendLog runs on a pool thread, off the UI thread.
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
        public override void OnBackPressed()
        {
            // The base method is never called, so Back alone never leaves. The dialog can't be
            // dismissed from outside, and "Cancelar" only closes it.
            RunOnUiThread(() =>
            {
                Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this);
                alert.SetMessage("¿Desea salir de la Aplicación?")
                .SetCancelable(false)
                .SetPositiveButton("Salir", (sender, args) =>
                {
                    Varios.SetConfig("Logged", "false");
                    // Varios.errorLoadData is reset along with the login flag, so the next login
                    // starts with it false.
                    Varios.errorLoadData = false;
                    Finish();
                    StartActivity(typeof(MainActivity));
                })
                .SetNegativeButton("Cancelar", (sender, args) => { return; });
                alert.Create().Show();
            });
        }
    }
}
