/*
 * Shows the "title" and "desc" extras that the push notification's pending intent carries, using
 * empty text when either extra is missing. The button only closes the screen.
 */
using Android.App;
using Android.OS;
using Android.Widget;

namespace LorlaLio
{
	[Activity(Label = "NotificationActivity")]
	public class NotificationActivity : Activity
	{
		private TextView textViewDesc;
		private TextView textViewTitle;
		private Button buttonOK;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			SetContentView(Resource.Layout.Notification);

			// Instanciamos todas las variables.
			textViewTitle = FindViewById<TextView>(Resource.Id.textView_notitication_menu_title);
			textViewDesc = FindViewById<TextView>(Resource.Id.textView_notitication_menu_desc);
			buttonOK = FindViewById<Button>(Resource.Id.button_notitication_menu);

			textViewTitle.Text = Intent.GetStringExtra("title") ?? "";
			textViewDesc.Text = Intent.GetStringExtra("desc") ?? "";

			buttonOK.Click += delegate
			{
				Finish();
			};
		}
	}
}
