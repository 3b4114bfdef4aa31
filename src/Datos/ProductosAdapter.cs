/*
 * Feeds a list view with product rows loaded once from Varios.ListaProductos when the adapter is
 * built. Each row shows a product name and keeps the product ID in the name view's tag. Tapping a
 * row closes the activity and opens VentasActivity with that ID.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Widget;
using Java.Lang;
using System.Collections.Generic;
using Android.Graphics;
using Android.App;

namespace LorlaLio.Datos
{
	class ProductosAdapter : BaseAdapter
	{
		Android.App.Activity _activity;
		private List<Varios.View_AND_Productos> ListaProductos;

		public ProductosAdapter(Android.App.Activity activity)
		{
			_activity = activity;
			fillProductos();
		}

		void fillProductos()
		{
			 ListaProductos =  Varios.ListaProductos();
		}

		public override int Count
		{
			get { return ListaProductos.Count; }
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
			var view = convertView;
			if (view == null)
			{
				view = _activity.LayoutInflater.Inflate(Resource.Layout.ProductosRow, parent, false);
				// The handler is attached only when a row is first inflated, so a recycled row
				// never gets a second handler.
				view.Click += view_Click;
			}

			view.SetBackgroundResource(Resource.Layout.ProductosBgColor);

			var title = view.FindViewById<TextView>(Resource.Id.productosID);

			var desc = view.FindViewById<TextView>(Resource.Id.productosNombre);
			desc.Text = ListaProductos[position].Producto;
			// view_Click reads this tag back, so the ID must be set on every bind, recycled rows
			// included.
			desc.Tag = ListaProductos[position].IDProducto;

			return view;
		}

		void view_Click (object sender, EventArgs e)
		{
			// This is emulating the onListItemClick callback
			var desc = ((View)sender).FindViewById<TextView>(Resource.Id.productosNombre) ;
			string IdProducto = desc.Tag.ToString();

			Intent intent = new Intent (_activity, typeof(VentasActivity));
			intent.PutExtra("IDProducto", IdProducto);

			_activity.Finish ();
			_activity.StartActivity (intent);
		}
	}
}
