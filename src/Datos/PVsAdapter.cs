/*
 * Shows the entries returned by Varios.ListaPVs as rows in an Android list, with each row showing
 * the entry's PV text and keeping its IDPV and IDSuperior in a tag. Tapping a row saves those
 * three values through Varios.SetConfig, finishes the hosting activity and opens MenuMainActivity.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;

namespace LorlaLio.Datos
{
    class PVsAdapter : BaseAdapter
    {
        Activity _activity;
        /// <summary>
        /// Filled once by the constructor; Count reads it, so it must be set before the list asks
        /// for rows.
        /// </summary>
        List<Varios.View_AND_PVs> ListaPVs;

        public PVsAdapter(Activity activity)
        {
            _activity = activity;
            fillPVs();
        }

        private void fillPVs()
        {
            ListaPVs = Varios.ListaPVs();
        }

        public override int Count
        {
            get { return ListaPVs.Count; }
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
            View view = convertView ?? _activity.LayoutInflater.Inflate(Resource.Layout.MenuRowItemLayout, parent, false);

            view.SetBackgroundResource(Resource.Layout.selectorMenu);

            TextView txtTitle = view.FindViewById<TextView>(Resource.Id.textView1);
            TextView txtPV = view.FindViewById<TextView>(Resource.Id.textView2);

            txtPV.Text = ListaPVs[position].PV;
            // Joins the two IDs with an underscore, e.g. "7_3"; view_Click splits on it, so an
            // IDPV containing an underscore would shift the parts.
            txtPV.Tag = ListaPVs[position].IDPV + "_" + ListaPVs[position].IDSuperior.ToString();
            // A recycled row already has the handler attached, so removing it first keeps one tap
            // from firing twice.
            view.Click -= new EventHandler(view_Click);
            view.Click += new EventHandler(view_Click);

            return view;
        }

        void view_Click(object sender, EventArgs e)
        {
            TextView tv = ((View)sender).FindViewById<TextView>(Resource.Id.textView2);

            string[] pv = tv.Tag.ToString().Split('_');

            // Set PV
            Varios.SetConfig("PV", tv.Text);
            Varios.SetConfig("IDPV", pv[0]);
            Varios.SetConfig("IDSuperior", pv[1]);

            // Close activity
            _activity.Finish();

            //Open the menu form
            _activity.StartActivity(typeof(MenuMainActivity));
        }
    }
}
