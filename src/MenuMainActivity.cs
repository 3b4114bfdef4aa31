/*
 * Main menu shown after login. It returns to MainActivity when the stored Logged flag is not true,
 * and otherwise opens ProductosActivity, PVsActivity or TramitadosActivity from its buttons. Two
 * buttons run Varios.enviarVentasPendientes or Varios.SendLog on a pool thread. While a run is in
 * progress, a spinner shows and every button except Tramitadas is disabled, and any result other
 * than "OK" is toasted. On creation, pending sales are sent at once if Varios.GetConnection is
 * true. Logging out, from the menu or the back dialog, clears Logged and returns to MainActivity.
 */
using System;
using System.Threading;
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Views;
using Android.Content;
using Android.Util;

namespace LorlaLio
{
	[Activity(Label = "")]
	public class MenuMainActivity : Activity
	{
		private Button buttonReportarVenta;
		private Button buttonPV;
		private Button buttonPendientes;
		private Button buttonLogs;
		private Button buttonTramitadas;
		private ProgressBar progressBarLoading;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			// An activity opened while logged out sends the user back to login and loads nothing
			// more.
			if( ! Convert.ToBoolean (Varios.GetConfig("Logged") ))
			{
				Finish();
				StartActivity (typeof(MainActivity));
				return;
			}

			SetContentView(Resource.Layout.Menu);

			this.Title = Varios.GetConfig ("PV");

			progressBarLoading = FindViewById<ProgressBar>(Resource.Id.LL_loading);
			// The spinner stays hidden until a background send starts.
			progressBarLoading.Visibility = ViewStates.Invisible;

			buttonTramitadas = FindViewById<Button>(Resource.Id.buttonTramitadas);
			buttonTramitadas.Click += (sender, e) =>
			{
				StartActivity (typeof(TramitadosActivity));

			};

			buttonReportarVenta = FindViewById<Button>(Resource.Id.buttonReportarVenta);
			buttonReportarVenta.Click += (sender, e) =>
			{
				StartActivity (typeof(ProductosActivity));
			};

			buttonPV = FindViewById<Button>(Resource.Id.buttonPV);
			buttonPV.Click += (sender, e) =>
			{
				StartActivity (typeof(PVsActivity));
			};

			buttonPendientes = FindViewById<Button>(Resource.Id.buttonPendientes);
			buttonPendientes.Click += (sender, e) =>
			{
				// The send runs on a pool thread. Every view change is posted back through
				// RunOnUiThread, because views may only be touched on the UI thread.
				ThreadPool.QueueUserWorkItem(obj =>
				{
					RunOnUiThread(() =>{
						progressBarLoading.Visibility = ViewStates.Visible;
						buttonLogs.Enabled = false;
						buttonPendientes.Enabled = false;
						buttonPV.Enabled = false;
						buttonReportarVenta.Enabled = false;
					});

					// Any result other than "OK" is shown to the user as a long toast.
					String res = Varios.enviarVentasPendientes ();

					ThreadPool.QueueUserWorkItem(o => RunOnUiThread(() =>{
						if (res != "OK")
						{
							Toast.MakeText(this, res, ToastLength.Long).Show();
						}

						progressBarLoading.Visibility = ViewStates.Invisible;
						buttonLogs.Enabled = true;
						buttonPendientes.Enabled = true;
						buttonPV.Enabled = true;
						buttonReportarVenta.Enabled = true;

						// This runs after the buttons are re-enabled, so a count that has dropped
						// to zero hides the pending button again.
						OcultarBotonPendientes();
					}));

				});
			};

			buttonLogs = FindViewById<Button>(Resource.Id.buttonLogs);
			buttonLogs.Click += (sender, e) =>
			{
				ThreadPool.QueueUserWorkItem(obj =>
				{
					RunOnUiThread(() =>{
						progressBarLoading.Visibility = ViewStates.Visible;
						buttonLogs.Enabled = false;
						buttonPendientes.Enabled = false;
						buttonPV.Enabled = false;
						buttonReportarVenta.Enabled = false;
					});

					// Same flow as the pending button, but it calls Varios.SendLog and does not
					// refresh the pending count.
					String res = Varios.SendLog ();

					ThreadPool.QueueUserWorkItem(o => RunOnUiThread(() =>{
						if (res != "OK")
						{
							Toast.MakeText(this, res, ToastLength.Long).Show();
						}

						progressBarLoading.Visibility = ViewStates.Invisible;
						buttonLogs.Enabled = true;
						buttonPendientes.Enabled = true;
						buttonPV.Enabled = true;
						buttonReportarVenta.Enabled = true;
					}));

				});
			};

			// check if any pending sales and send them
            if (Varios.GetConnection())
            {
                ThreadPool.QueueUserWorkItem(obj =>
                {
                    RunOnUiThread(() =>
                    {
                        progressBarLoading.Visibility = ViewStates.Visible;
                        buttonLogs.Enabled = false;
                        buttonPendientes.Enabled = false;
                        buttonPV.Enabled = false;
                        buttonReportarVenta.Enabled = false;
                    });

                    String res = Varios.enviarVentasPendientes();
                    // Here the pending-button refresh runs before the UI hop; it is posted through
                    // RunOnUiThread inside OcultarBotonPendientes.
                    OcultarBotonPendientes();

                    ThreadPool.QueueUserWorkItem(o => RunOnUiThread(() =>
                    {
                        if (res != "OK")
                        {
                            Toast.MakeText(this, res, ToastLength.Long).Show();
                        }

                        progressBarLoading.Visibility = ViewStates.Invisible;
                        buttonLogs.Enabled = true;
                        buttonPendientes.Enabled = true;
                        buttonPV.Enabled = true;
                        buttonReportarVenta.Enabled = true;
                    }));

                });
            }
            else
            {
                // Without a connection nothing is sent, but the button is still hidden or
                // relabelled with the current pending count.
                OcultarBotonPendientes();
            }
		}

		/// <summary>
		/// The whole body, including the count query, runs on the UI thread, so pool threads can
		/// call this directly. A count of 0 hides the button, and a count of 4 relabels it "Enviar
		/// 4 Ventas Pendientes". Nothing here makes the button visible again.
		/// </summary>
		private void OcultarBotonPendientes()
		{
			RunOnUiThread(() =>{
				int Numpendientes = Varios.NumVentasPendientes();
				if( Numpendientes == 0 )
				{ 	buttonPendientes.Visibility = ViewStates.Invisible; }
				else
				{	buttonPendientes.Text = "Enviar "+Numpendientes+" Ventas Pendientes"; }

			});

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
					// The log is sent on the pool thread, so the screen does not wait for it.
					Varios.SendLog();
				});

			}

				break;
			case Resource.Id.menu_logout:
				{
					// Setting Logged to false is posted to the UI thread, while Finish and
					// StartActivity are called from the pool thread right after posting it.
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



			// Both handled items still fall through to the base handler, and its result is
			// returned.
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
			// The dialog cannot be dismissed by tapping outside it or pressing back; only Salir or
			// Cancelar closes it.
			RunOnUiThread(() => {

				AlertDialog.Builder builder = new AlertDialog.Builder(this);
				builder	.SetMessage("¿Desea salir de la Aplicación?").SetCancelable (false)
						.SetPositiveButton("Salir", (object sender, DialogClickEventArgs args)=>{
							// Salir clears both Logged and Varios.errorLoadData before returning
							// to MainActivity. Cancelar only closes the dialog.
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
