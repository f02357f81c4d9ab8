#pragma warning disable 1591

namespace MW_App
{
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public partial class Resource
	{
		static Resource()
		{
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
		
		public static void UpdateIdValues()
		{
		}
		
		public partial class Array
		{
			
			// aapt resource value: 0x7f050000
			public const int Unitformat = 2131034112;
			
			// aapt resource value: 0x7f050001
			public const int index = 2131034113;
			
			// aapt resource value: 0x7f050002
			public const int Visible = 2131034114;
			
			static Array()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Array()
			{
			}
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
		
		public partial class Color
		{
			
			// aapt resource value: 0x7f070001
			public const int Header_TextColor = 2131165185;
			
			// aapt resource value: 0x7f070002
			public const int Value_TextColor = 2131165186;
			
			// aapt resource value: 0x7f070005
			public const int listViewPrefs = 2131165189;
			
			// aapt resource value: 0x7f070004
			public const int prefs_bg = 2131165188;
			
			// aapt resource value: 0x7f070006
			public const int textColorSecondary = 2131165190;
			
			// aapt resource value: 0x7f070003
			public const int text_color = 2131165187;
			
			// aapt resource value: 0x7f070000
			public const int theme_black_notitlebar_background = 2131165184;
			
			static Color()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Color()
			{
			}
		}
		
		public partial class Drawable
		{
			
			// aapt resource value: 0x7f020000
			public const int ArrowLeft = 2130837504;
			
			// aapt resource value: 0x7f020001
			public const int ArrowRight = 2130837505;
			
			// aapt resource value: 0x7f020002
			public const int Icon = 2130837506;
			
			// aapt resource value: 0x7f020003
			public const int Icon_old = 2130837507;
			
			// aapt resource value: 0x7f020004
			public const int SOLDERA_transparent = 2130837508;
			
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
			
			// aapt resource value: 0x7f090002
			public const int HeaderLayout = 2131296258;
			
			// aapt resource value: 0x7f090004
			public const int RelativeLayout3 = 2131296260;
			
			// aapt resource value: 0x7f090001
			public const int button1 = 2131296257;
			
			// aapt resource value: 0x7f090007
			public const int frameLayout1 = 2131296263;
			
			// aapt resource value: 0x7f09000a
			public const int imageView1 = 2131296266;
			
			// aapt resource value: 0x7f09000c
			public const int imageView2 = 2131296268;
			
			// aapt resource value: 0x7f090005
			public const int imageView3 = 2131296261;
			
			// aapt resource value: 0x7f090008
			public const int linearLayout1 = 2131296264;
			
			// aapt resource value: 0x7f090009
			public const int linearLayout2 = 2131296265;
			
			// aapt resource value: 0x7f090000
			public const int linearLayout3 = 2131296256;
			
			// aapt resource value: 0x7f09000b
			public const int listView1 = 2131296267;
			
			// aapt resource value: 0x7f090006
			public const int space1 = 2131296262;
			
			// aapt resource value: 0x7f090003
			public const int space2 = 2131296259;
			
			// aapt resource value: 0x7f09000f
			public const int textView1 = 2131296271;
			
			// aapt resource value: 0x7f09000d
			public const int txtHeader = 2131296269;
			
			// aapt resource value: 0x7f09000e
			public const int txtValue = 2131296270;
			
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
			public const int Config = 2130903040;
			
			// aapt resource value: 0x7f030001
			public const int ConfigItem = 2130903041;
			
			// aapt resource value: 0x7f030002
			public const int Main = 2130903042;
			
			// aapt resource value: 0x7f030003
			public const int MessurmentItem = 2130903043;
			
			// aapt resource value: 0x7f030004
			public const int Setup = 2130903044;
			
			static Layout()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout()
			{
			}
		}
		
		public partial class String
		{
			
			// aapt resource value: 0x7f060000
			public const int ApplicationName = 2131099648;
			
			// aapt resource value: 0x7f06000a
			public const int Back = 2131099658;
			
			// aapt resource value: 0x7f060007
			public const int Calibration = 2131099655;
			
			// aapt resource value: 0x7f060015
			public const int Cancel = 2131099669;
			
			// aapt resource value: 0x7f060010
			public const int DCC_Address = 2131099664;
			
			// aapt resource value: 0x7f060002
			public const int Distance = 2131099650;
			
			// aapt resource value: 0x7f060016
			public const int Firmware = 2131099670;
			
			// aapt resource value: 0x7f060003
			public const int Grade = 2131099651;
			
			// aapt resource value: 0x7f060011
			public const int Loco_Address = 2131099665;
			
			// aapt resource value: 0x7f060013
			public const int Loco_Address_Auto = 2131099667;
			
			// aapt resource value: 0x7f060005
			public const int LokSpeed = 2131099653;
			
			// aapt resource value: 0x7f060017
			public const int MW_Firmware = 2131099671;
			
			// aapt resource value: 0x7f06000c
			public const int Metric = 2131099660;
			
			// aapt resource value: 0x7f06000d
			public const int NonMetric = 2131099661;
			
			// aapt resource value: 0x7f060014
			public const int OK = 2131099668;
			
			// aapt resource value: 0x7f060009
			public const int Properties = 2131099657;
			
			// aapt resource value: 0x7f06000e
			public const int QCalibrate = 2131099662;
			
			// aapt resource value: 0x7f06000f
			public const int QResetDistance = 2131099663;
			
			// aapt resource value: 0x7f060008
			public const int ResetDistance = 2131099656;
			
			// aapt resource value: 0x7f060004
			public const int Slope = 2131099652;
			
			// aapt resource value: 0x7f060001
			public const int Speed = 2131099649;
			
			// aapt resource value: 0x7f06000b
			public const int Unitformat = 2131099659;
			
			// aapt resource value: 0x7f060012
			public const int Visible = 2131099666;
			
			// aapt resource value: 0x7f060006
			public const int Voltage = 2131099654;
			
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
			
			// aapt resource value: 0x7f080001
			public const int PrefsTheme = 2131230721;
			
			// aapt resource value: 0x7f080000
			public const int Theme_Custom = 2131230720;
			
			static Style()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style()
			{
			}
		}
		
		public partial class Xml
		{
			
			// aapt resource value: 0x7f040000
			public const int PreferenceControl = 2130968576;
			
			static Xml()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Xml()
			{
			}
		}
	}
}
#pragma warning restore 1591
