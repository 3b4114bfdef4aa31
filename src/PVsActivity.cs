/*
 * Shows the PVs list through a PVsAdapter built on this activity, or returns to MainActivity when
 * the user is not logged in. Tapping a row only toasts its position. The options menu and the back
 * dialog behave as on the main menu: logging out clears the Logged flag and restarts MainActivity.
 */
using System;
using System.Threading;
using Android.App;
using Android.OS;
using Android.Widget;
using LorlaLio.Datos;
using Android.Views;
using Android.Content;

namespace LorlaLio
{
	[Activity(Label = "PVs")]
	public class PVsActivity : Activity
	{
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			// Convert.ToBoolean turns a null value into false, so an unset flag also leads back to
			// login.
			if( ! Convert.ToBoolean (Varios.GetConfig("Logged") ))
			{
				Finish();
				StartActivity (typeof(MainActivity));
				return;
			}

			SetContentView(Resource.Layout.PVs);

			var lista = FindViewById<ListView> (Resource.Id.lista_PVs);
			lista.Adapter = new PVsAdapter (this);
			lista.ItemClick += (sender, args) =>
			{
				// The toast shows the zero-based row index, for example "0" for the first row.
				Toast.MakeText(this, args.Position.ToString(), ToastLength.Short).Show();
			};

		}

		//ENTORNO, MENU
		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			MenuInflater.Inflate(Resource.Menu.MainMenu, menu);
			return base.OnCreateOptionsMenu(menu);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{

			switch (item.ItemId)
			{
			case Resource.Id.menu_send_log:
			{
					ThreadPool.QueueUserWorkItem(o =>
				{
					// The log is sent on the pool thread, off the UI thread.
					Varios.SendLog();
				});

			}

				break;
			case Resource.Id.menu_logout:
				{
					// The logout is posted to the UI thread, while Finish and StartActivity run on
					// the pool thread right after posting it.
					ThreadPool.QueueUserWorkItem(o =>
					{
						RunOnUiThread(() =>
						{
							Varios.SetConfig ("Logged", "false");
						});

						Finish();
						StartActivity(typeof(MainActivity));
					}
					);
					break;
				}
			}



			// Handled items also reach the base handler.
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
			RunOnUiThread(() => {

				AlertDialog.Builder builder = new AlertDialog.Builder(this);
				builder	.SetMessage("¿Desea salir de la Aplicación?").SetCancelable (false)
						.SetPositiveButton("Salir", (object sender, DialogClickEventArgs args)=>{
							Varios.SetConfig("Logged","false");
							Varios.errorLoadData = false;
							Finish();
							StartActivity (typeof(MainActivity));
						})
						.SetNegativeButton("Cancelar", (object sender, DialogClickEventArgs args) => { // cancel
                    });

				AlertDialog alert = builder.Create();
				alert.Show();

			});

		}
	}
}
