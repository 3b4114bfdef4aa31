/*
 * Lists the notifications that Varios.VerTramitadas returns for the stored IDUsuario and one sale
 * date, fetched once when the adapter is built. Rows reuse a view holder stored in the view's tag.
 * In both text fields every '|' is shown as a line break.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Widget;
using Java.Lang;
using System.Collections.Generic;
using Android.App;

namespace LorlaLio.Datos
{
	class TramitadasAdapter : BaseAdapter
	{
		Activity _activity;
		List<Varios.Notificaciones> ListaNotificaciones;

		public TramitadasAdapter(Activity activity, DateTime FechaVenta )
		{
			_activity = activity;
			fillTramitadas( FechaVenta );
		}

		void fillTramitadas( DateTime FechaVenta )
		{
			string IDUsuario = Varios.GetConfig("IDUsuario");
			// The date goes to the query as day/month/year text, with a two-digit day and month
			// and a four-digit year.
			string FechaVentaMostrar = FechaVenta.ToString("dd/MM/yyyy");
			ListaNotificaciones =  Varios.VerTramitadas(IDUsuario,FechaVentaMostrar);
		}

		public override int Count
		{
			get { return ListaNotificaciones.Count; }
		}

		public override Java.Lang.Object GetItem(int position)
		{
			return 0;
		}

		public override long GetItemId(int position)
		{
			return 0;
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			MyViewHolder holder = new MyViewHolder();
			var view = convertView; 
			if (view != null)
			{
				holder = view.Tag as MyViewHolder;
			}

			// A freshly created holder has no title view, so a null here means no recycled row was
			// supplied and a new one is inflated.
			if (holder.mTitulo == null)
			{
				holder = new MyViewHolder();
				view = _activity.LayoutInflater.Inflate(Resource.Layout.Tramitada, null);
				holder.mTitulo = view.FindViewById<TextView>(Resource.Id.TvTitulo);
				holder.mDescripcion = view.FindViewById<TextView>(Resource.Id.TvDescripcion);

				view.Tag = holder;
			}

			holder.mTitulo.Text = ListaNotificaciones[position].Titulo.ToString().Replace("|",System.Environment.NewLine);
			holder.mDescripcion.Text = ListaNotificaciones[position].Descripcion.Replace("|",System.Environment.NewLine);

			return view;
		}

		private class MyViewHolder : Java.Lang.Object {
			public TextView mTitulo { get; set; }
			public TextView mDescripcion { get; set; }
		}
	}

}
