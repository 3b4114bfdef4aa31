#pragma warning disable 1591

namespace LorlaLio
{
	/// <summary>
	///  Clase que almacena todos los Id de los Recursos en tiempo de diseño.
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public partial class Resource
	{
		static Resource()
		{
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}

		public static void UpdateIdValues()
		{
			global::Gcm.Client.Resource.String.library_name = global::LorlaLio.Resource.String.library_name;
		}

		public partial class Attribute
		{
			
			static Attribute()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Attribute()
			{
			}
		}
		
		public partial class Drawable
		{
			
			// aapt resource value: 0x7f020006
			public const int Alerta = 2130837510;
			
			// aapt resource value: 0x7f020000
			public const int error = 2130837504;
			
			// aapt resource value: 0x7f020001
			public const int Home = 2130837505;
			
			// aapt resource value: 0x7f020002
			public const int Icon = 2130837506;
			
			// aapt resource value: 0x7f020003
			public const int logo = 2130837507;
			
			// aapt resource value: 0x7f020004
			public const int logocliente = 2130837508;
			
			// aapt resource value: 0x7f020005
			public const int Mail = 2130837509;
			
			static Drawable()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable()
			{
			}
		}
		
		public partial class Id
		{
			
			// aapt resource value: 0x7f060080
			public const int ButtonClose = 2131099776;
			
			// aapt resource value: 0x7f060073
			public const int Descripcion = 2131099763;
			
			// aapt resource value: 0x7f060079
			public const int IDPV = 2131099769;
			
			// aapt resource value: 0x7f060077
			public const int IDProducto = 2131099767;
			
			// aapt resource value: 0x7f06007c
			public const int IDUsuario = 2131099772;
			
			// aapt resource value: 0x7f060082
			public const int LL_loading = 2131099778;
			
			// aapt resource value: 0x7f060081
			public const int LVNotificaciones = 2131099777;
			
			// aapt resource value: 0x7f060071
			public const int LogOut = 2131099761;
			
			// aapt resource value: 0x7f06007f
			public const int MainPageLayout = 2131099775;
			
			// aapt resource value: 0x7f06007d
			public const int NomApe = 2131099773;
			
			// aapt resource value: 0x7f06007a
			public const int PV = 2131099770;
			
			// aapt resource value: 0x7f060078
			public const int Producto = 2131099768;
			
			// aapt resource value: 0x7f060070
			public const int SendLog = 2131099760;
			
			// aapt resource value: 0x7f060072
			public const int Titulo = 2131099762;
			
			// aapt resource value: 0x7f060083
			public const int TvDescripcion = 2131099779;
			
			// aapt resource value: 0x7f060084
			public const int TvTitulo = 2131099780;
			
			// aapt resource value: 0x7f060085
			public const int action_logout = 2131099781;
			
			// aapt resource value: 0x7f060086
			public const int action_senddata = 2131099782;
			
			// aapt resource value: 0x7f060060
			public const int buttonEnviar = 2131099744;
			
			// aapt resource value: 0x7f060068
			public const int buttonLog = 2131099752;
			
			// aapt resource value: 0x7f060087
			public const int buttonLogs = 2131099783;
			
			// aapt resource value: 0x7f060076
			public const int buttonOK = 2131099766;
			
			// aapt resource value: 0x7f06006d
			public const int buttonPV = 2131099757;
			
			// aapt resource value: 0x7f06006e
			public const int buttonPendientes = 2131099758;
			
			// aapt resource value: 0x7f060088
			public const int buttonReportarVenta = 2131099784;
			
			// aapt resource value: 0x7f06006f
			public const int buttonTramitadas = 2131099759;
			
			// aapt resource value: 0x7f06006c
			public const int buttonVenta = 2131099756;
			
			// aapt resource value: 0x7f060089
			public const int button_notitication_menu = 2131099785;
			
			// aapt resource value: 0x7f060022
			public const int checkBox_KIT = 2131099682;
			
			// aapt resource value: 0x7f060067
			public const int editTextPass = 2131099751;
			
			// aapt resource value: 0x7f060065
			public const int editTextUsuario = 2131099749;
			
			// aapt resource value: 0x7f060019
			public const int editText_Acreditacion = 2131099673;
			
			// aapt resource value: 0x7f060040
			public const int editText_CODCap = 2131099712;
			
			// aapt resource value: 0x7f060058
			public const int editText_CODCliente = 2131099736;
			
			// aapt resource value: 0x7f06004f
			public const int editText_CODContrato = 2131099727;
			
			// aapt resource value: 0x7f06004c
			public const int editText_CODEvaluacion = 2131099724;
			
			// aapt resource value: 0x7f06005b
			public const int editText_CODVenta = 2131099739;
			
			// aapt resource value: 0x7f06003a
			public const int editText_CiaDonante = 2131099706;
			
			// aapt resource value: 0x7f060010
			public const int editText_Comuna = 2131099664;
			
			// aapt resource value: 0x7f06000a
			public const int editText_Direccion = 2131099658;
			
			// aapt resource value: 0x7f06002e
			public const int editText_Equipo = 2131099694;
			
			// aapt resource value: 0x7f06000d
			public const int editText_FechaNacimiento = 2131099661;
			
			// aapt resource value: 0x7f060016
			public const int editText_FechaVenciCedula = 2131099670;
			
			// aapt resource value: 0x7f060055
			public const int editText_IDCATTributaria = 2131099733;
			
			// aapt resource value: 0x7f060052
			public const int editText_IDCiclo = 2131099730;
			
			// aapt resource value: 0x7f06003d
			public const int editText_IDPortabilidad = 2131099709;
			
			// aapt resource value: 0x7f06001f
			public const int editText_IMEI = 2131099679;
			
			// aapt resource value: 0x7f06002b
			public const int editText_IMEIKIT = 2131099691;
			
			// aapt resource value: 0x7f060043
			public const int editText_MantieneNum = 2131099715;
			
			// aapt resource value: 0x7f060004
			public const int editText_NombreCliente = 2131099652;
			
			// aapt resource value: 0x7f060046
			public const int editText_NumAbonado = 2131099718;
			
			// aapt resource value: 0x7f060049
			public const int editText_NumBaja = 2131099721;
			
			// aapt resource value: 0x7f06005e
			public const int editText_Observaciones = 2131099742;
			
			// aapt resource value: 0x7f060025
			public const int editText_Plan = 2131099685;
			
			// aapt resource value: 0x7f06001c
			public const int editText_PreChequeo = 2131099676;
			
			// aapt resource value: 0x7f060007
			public const int editText_RUTCliente = 2131099655;
			
			// aapt resource value: 0x7f060034
			public const int editText_SIM = 2131099700;
			
			// aapt resource value: 0x7f060013
			public const int editText_TlfContactoCliente = 2131099667;
			
			// aapt resource value: 0x7f060031
			public const int editText_ValorIMEI = 2131099697;
			
			// aapt resource value: 0x7f060028
			public const int editText_ValorPlan = 2131099688;
			
			// aapt resource value: 0x7f060037
			public const int editText_ValorSIM = 2131099703;
			
			// aapt resource value: 0x7f06007e
			public const int header = 2131099774;
			
			// aapt resource value: 0x7f06006b
			public const int linearLayout1 = 2131099755;
			
			// aapt resource value: 0x7f060063
			public const int linearLayoutLogin = 2131099747;
			
			// aapt resource value: 0x7f060062
			public const int linearLayoutPrincipal = 2131099746;
			
			// aapt resource value: 0x7f06007b
			public const int listView1 = 2131099771;
			
			// aapt resource value: 0x7f06008a
			public const int listViewTramitadas = 2131099786;
			
			// aapt resource value: 0x7f06008b
			public const int lista_PVs = 2131099787;
			
			// aapt resource value: 0x7f06006a
			public const int logout = 2131099754;
			
			// aapt resource value: 0x7f06008c
			public const int menu_logout = 2131099788;
			
			// aapt resource value: 0x7f06008d
			public const int menu_send_log = 2131099789;
			
			// aapt resource value: 0x7f06008e
			public const int productosID = 2131099790;
			
			// aapt resource value: 0x7f06008f
			public const int productosNombre = 2131099791;
			
			// aapt resource value: 0x7f060069
			public const int progressBar1 = 2131099753;
			
			// aapt resource value: 0x7f060000
			public const int scrollView1 = 2131099648;
			
			// aapt resource value: 0x7f060001
			public const int tableLayoutVenta = 2131099649;
			
			// aapt resource value: 0x7f060090
			public const int tableLayoutVentas = 2131099792;
			
			// aapt resource value: 0x7f060017
			public const int tableRow_Acreditacion = 2131099671;
			
			// aapt resource value: 0x7f06003e
			public const int tableRow_CODCap = 2131099710;
			
			// aapt resource value: 0x7f060056
			public const int tableRow_CODCliente = 2131099734;
			
			// aapt resource value: 0x7f06004d
			public const int tableRow_CODContrato = 2131099725;
			
			// aapt resource value: 0x7f06004a
			public const int tableRow_CODEvaluacion = 2131099722;
			
			// aapt resource value: 0x7f060059
			public const int tableRow_CODVenta = 2131099737;
			
			// aapt resource value: 0x7f060038
			public const int tableRow_CiaDonante = 2131099704;
			
			// aapt resource value: 0x7f06000e
			public const int tableRow_Comuna = 2131099662;
			
			// aapt resource value: 0x7f060008
			public const int tableRow_Direccion = 2131099656;
			
			// aapt resource value: 0x7f06005f
			public const int tableRow_Enviar = 2131099743;
			
			// aapt resource value: 0x7f06002c
			public const int tableRow_Equipo = 2131099692;
			
			// aapt resource value: 0x7f06000b
			public const int tableRow_FechaNacimiento = 2131099659;
			
			// aapt resource value: 0x7f060014
			public const int tableRow_FechaVenciCedula = 2131099668;
			
			// aapt resource value: 0x7f060053
			public const int tableRow_IDCATTributaria = 2131099731;
			
			// aapt resource value: 0x7f060050
			public const int tableRow_IDCiclo = 2131099728;
			
			// aapt resource value: 0x7f06003b
			public const int tableRow_IDPortabilidad = 2131099707;
			
			// aapt resource value: 0x7f06001d
			public const int tableRow_IMEI = 2131099677;
			
			// aapt resource value: 0x7f060029
			public const int tableRow_IMEIKIT = 2131099689;
			
			// aapt resource value: 0x7f060020
			public const int tableRow_KIT = 2131099680;
			
			// aapt resource value: 0x7f060041
			public const int tableRow_MantieneNum = 2131099713;
			
			// aapt resource value: 0x7f060002
			public const int tableRow_NombreCliente = 2131099650;
			
			// aapt resource value: 0x7f060044
			public const int tableRow_NumAbonado = 2131099716;
			
			// aapt resource value: 0x7f060047
			public const int tableRow_NumBaja = 2131099719;
			
			// aapt resource value: 0x7f06005c
			public const int tableRow_Observaciones = 2131099740;
			
			// aapt resource value: 0x7f060023
			public const int tableRow_Plan = 2131099683;
			
			// aapt resource value: 0x7f06001a
			public const int tableRow_PreChequeo = 2131099674;
			
			// aapt resource value: 0x7f060005
			public const int tableRow_RUTCliente = 2131099653;
			
			// aapt resource value: 0x7f060032
			public const int tableRow_SIM = 2131099698;
			
			// aapt resource value: 0x7f060011
			public const int tableRow_TlfContactoCliente = 2131099665;
			
			// aapt resource value: 0x7f06002f
			public const int tableRow_ValorIMEI = 2131099695;
			
			// aapt resource value: 0x7f060026
			public const int tableRow_ValorPlan = 2131099686;
			
			// aapt resource value: 0x7f060035
			public const int tableRow_ValorSIM = 2131099701;
			
			// aapt resource value: 0x7f060061
			public const int textView1 = 2131099745;
			
			// aapt resource value: 0x7f060091
			public const int textView2 = 2131099793;
			
			// aapt resource value: 0x7f060075
			public const int textViewDesc = 2131099765;
			
			// aapt resource value: 0x7f060066
			public const int textViewPass = 2131099750;
			
			// aapt resource value: 0x7f060074
			public const int textViewTitle = 2131099764;
			
			// aapt resource value: 0x7f060064
			public const int textViewUsuario = 2131099748;
			
			// aapt resource value: 0x7f060092
			public const int textView_notitication_menu_desc = 2131099794;
			
			// aapt resource value: 0x7f060093
			public const int textView_notitication_menu_title = 2131099795;
			
			// aapt resource value: 0x7f060018
			public const int text_Acreditacion = 2131099672;
			
			// aapt resource value: 0x7f06003f
			public const int text_CODCap = 2131099711;
			
			// aapt resource value: 0x7f060057
			public const int text_CODCliente = 2131099735;
			
			// aapt resource value: 0x7f06004e
			public const int text_CODContrato = 2131099726;
			
			// aapt resource value: 0x7f06004b
			public const int text_CODEvaluacion = 2131099723;
			
			// aapt resource value: 0x7f06005a
			public const int text_CODVenta = 2131099738;
			
			// aapt resource value: 0x7f060039
			public const int text_CiaDonante = 2131099705;
			
			// aapt resource value: 0x7f06000f
			public const int text_Comuna = 2131099663;
			
			// aapt resource value: 0x7f060009
			public const int text_Direccion = 2131099657;
			
			// aapt resource value: 0x7f06002d
			public const int text_Equipo = 2131099693;
			
			// aapt resource value: 0x7f06000c
			public const int text_FechaNacimiento = 2131099660;
			
			// aapt resource value: 0x7f060015
			public const int text_FechaVenciCedula = 2131099669;
			
			// aapt resource value: 0x7f060054
			public const int text_IDCATTributaria = 2131099732;
			
			// aapt resource value: 0x7f060051
			public const int text_IDCiclo = 2131099729;
			
			// aapt resource value: 0x7f06003c
			public const int text_IDPortabilidad = 2131099708;
			
			// aapt resource value: 0x7f06001e
			public const int text_IMEI = 2131099678;
			
			// aapt resource value: 0x7f06002a
			public const int text_IMEIKIT = 2131099690;
			
			// aapt resource value: 0x7f060021
			public const int text_KIT = 2131099681;
			
			// aapt resource value: 0x7f060042
			public const int text_MantieneNum = 2131099714;
			
			// aapt resource value: 0x7f060003
			public const int text_NombreCliente = 2131099651;
			
			// aapt resource value: 0x7f060045
			public const int text_NumAbonado = 2131099717;
			
			// aapt resource value: 0x7f060048
			public const int text_NumBaja = 2131099720;
			
			// aapt resource value: 0x7f06005d
			public const int text_Observaciones = 2131099741;
			
			// aapt resource value: 0x7f060024
			public const int text_Plan = 2131099684;
			
			// aapt resource value: 0x7f06001b
			public const int text_PreChequeo = 2131099675;
			
			// aapt resource value: 0x7f060006
			public const int text_RUTCliente = 2131099654;
			
			// aapt resource value: 0x7f060033
			public const int text_SIM = 2131099699;
			
			// aapt resource value: 0x7f060012
			public const int text_TlfContactoCliente = 2131099666;
			
			// aapt resource value: 0x7f060030
			public const int text_ValorIMEI = 2131099696;
			
			// aapt resource value: 0x7f060027
			public const int text_ValorPlan = 2131099687;
			
			// aapt resource value: 0x7f060036
			public const int text_ValorSIM = 2131099702;
			
			// aapt resource value: 0x7f060094
			public const int tra_btnClose = 2131099796;
			
			// aapt resource value: 0x7f060095
			public const int ven_btnEnviar = 2131099797;
			
			// aapt resource value: 0x7f060096
			public const int ven_checkKIT = 2131099798;
			
			// aapt resource value: 0x7f060097
			public const int ven_spinnerPlan = 2131099799;
			
			// aapt resource value: 0x7f060098
			public const int ven_txtFechaNacimiento = 2131099800;
			
			// aapt resource value: 0x7f060099
			public const int ven_txtFechaVenciCedula = 2131099801;
			
			// aapt resource value: 0x7f06009a
			public const int ven_txtIMEIKIT = 2131099802;
			
			static Id()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Id()
			{
			}
		}
		
		public partial class Layout
		{
			
			// aapt resource value: 0x7f030000
			public const int FichaVenta = 2130903040;
			
			// aapt resource value: 0x7f030001
			public const int layout1 = 2130903041;
			
			// aapt resource value: 0x7f030002
			public const int Main = 2130903042;
			
			// aapt resource value: 0x7f030011
			public const int MainMenu = 2130903057;
			
			// aapt resource value: 0x7f030003
			public const int Menu = 2130903043;
			
			// aapt resource value: 0x7f030004
			public const int MenuMain = 2130903044;
			
			// aapt resource value: 0x7f030012
			public const int MenuRowItemLayout = 2130903058;
			
			// aapt resource value: 0x7f030005
			public const int MenuSendLog = 2130903045;
			
			// aapt resource value: 0x7f030006
			public const int Notificacion = 2130903046;
			
			// aapt resource value: 0x7f030007
			public const int Notification = 2130903047;
			
			// aapt resource value: 0x7f030008
			public const int Producto = 2130903048;
			
			// aapt resource value: 0x7f030013
			public const int ProductosBgColor = 2130903059;
			
			// aapt resource value: 0x7f030014
			public const int ProductosRow = 2130903060;
			
			// aapt resource value: 0x7f030009
			public const int PV = 2130903049;
			
			// aapt resource value: 0x7f030015
			public const int PVs = 2130903061;
			
			// aapt resource value: 0x7f03000a
			public const int Reportar = 2130903050;
			
			// aapt resource value: 0x7f03000b
			public const int ScrollView = 2130903051;
			
			// aapt resource value: 0x7f03000c
			public const int Selector = 2130903052;
			
			// aapt resource value: 0x7f030016
			public const int selectorMenu = 2130903062;
			
			// aapt resource value: 0x7f03000d
			public const int Supervisor = 2130903053;
			
			// aapt resource value: 0x7f03000e
			public const int textlines = 2130903054;
			
			// aapt resource value: 0x7f03000f
			public const int Title = 2130903055;
			
			// aapt resource value: 0x7f030017
			public const int Tramitada = 2130903063;
			
			// aapt resource value: 0x7f030018
			public const int TramitadosLayout = 2130903064;
			
			// aapt resource value: 0x7f030019
			public const int VentasLayout = 2130903065;
			
			// aapt resource value: 0x7f030010
			public const int VerTramitadas = 2130903056;
			
			static Layout()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout()
			{
			}
		}
		
		public partial class Menu
		{
			
			// aapt resource value: 0x7f070000
			public const int MainMenu = 2131165184;
			
			static Menu()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Menu()
			{
			}
		}
		
		public partial class String
		{
			
			// aapt resource value: 0x7f040002
			public const int ApplicationName = 2130968578;
			
			// aapt resource value: 0x7f040004
			public const int BD = 2130968580;
			
			// aapt resource value: 0x7f04000a
			public const int CARPETA = 2130968586;
			
			// aapt resource value: 0x7f040001
			public const int Hello = 2130968577;
			
			// aapt resource value: 0x7f040007
			public const int NumTablas = 2130968583;
			
			// aapt resource value: 0x7f040006
			public const int Pass = 2130968582;
			
			// aapt resource value: 0x7f040003
			public const int Server = 2130968579;
			
			// aapt resource value: 0x7f04000b
			public const int URLNOTIFIC = 2130968587;
			
			// aapt resource value: 0x7f040009
			public const int URLUpload = 2130968585;
			
			// aapt resource value: 0x7f040005
			public const int User = 2130968581;
			
			// aapt resource value: 0x7f04000c
			public const int database = 2130968588;
			
			// aapt resource value: 0x7f04000d
			public const int db = 2130968589;
			
			// aapt resource value: 0x7f040000
			public const int library_name = 2130968576;
			
			// aapt resource value: 0x7f04000e
			public const int password = 2130968590;
			
			// aapt resource value: 0x7f04000f
			public const int server = 2130968591;
			
			// aapt resource value: 0x7f040008
			public const int sqliteFilename = 2130968584;
			
			// aapt resource value: 0x7f040010
			public const int user_code = 2130968592;
			
			static String()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String()
			{
			}
		}
		
		public partial class Style
		{
			
			// aapt resource value: 0x7f050000
			public const int MyTheme = 2131034112;
			
			static Style()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style()
			{
			}
		}
	}
}
#pragma warning restore 1591
