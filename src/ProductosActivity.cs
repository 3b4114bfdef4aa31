/*
 * Shows the product list from ProductosAdapter in the Reportar layout, and only while the Logged
 * config value is "true". Otherwise it closes and returns to login. Its menu offers sending the
 * log on a pool thread or logging out. The back button finishes it and reopens MenuMainActivity.
 */
using System;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace LorlaLio
{
    [Activity(Label = "Productos")]
    public class ProductosActivity : Activity
    {

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            //Cierra la actividad si se ha cerrado la aplicación
            if (!Convert.ToBoolean(Varios.GetConfig("Logged")))
            {
                // The screen finishes and login opens; the return skips setting up the layout and
                // list.
                Finish();
                StartActivity(typeof(MainActivity));
                return;
            }

            SetContentView(Resource.Layout.Reportar);

            //Enlaza los datos a la lista
            ListView listView = FindViewById<ListView>(Resource.Id.listView1);
            listView.Adapter = new LorlaLio.Datos.ProductosAdapter(this);
            listView.ItemClick += (sender, args) =>
            {
                // Tapping a row only toasts its zero-based position.
                Toast.MakeText(this, args.Position.ToString(), ToastLength.Short).Show();
            };
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Layout.MenuSendLog, menu);

            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.SendLog:
                    ThreadPool.QueueUserWorkItem(o =>
                    {
                        Varios.SendLog();
                    });
                    break;
                case Resource.Id.LogOut:
                    // Logged is cleared first so the login screen does not jump straight back to
                    // the main menu.
                    Varios.SetConfig("Logged", "false");
                    // Closes this screen and returns to login.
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

        //Accciones sobre el control Back
        public override void OnBackPressed()
        {
            // Finishes this screen and starts MenuMainActivity in its place.
            Finish();
            StartActivity(typeof(MenuMainActivity));
        }
    }
}
