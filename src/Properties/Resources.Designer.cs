namespace Log.Properties
{
	// این کلاس به طور خودکار به وسیله ابزار ساخت یک کلاس
	// مثل System.Resources.Tools.StronglyTypedResourceBuilder
	// از طریق System.Resources.Tools.StronglyTypedResourceBuilder T4 در VS تولید گردیده است.
	// برای ساخت مجدد این فایل، لطفا ResX. را ویرایش نمایید سپس فایل> اجرای مجدد ابزار سفارشی
	// یا فایل را از نو در ابزارهای موجود محیط VS تولید نمایید و یا زمانیکه در محیط VS تغییرات را دخیل نموده اید،
	// تمامی موجودیت های خود را با هم برابر کنید.
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
	internal class Resources {
		
		private static global::System.Resources.ResourceManager resourceMan;
		
		private static global::System.Globalization.CultureInfo resourceCulture;
		
		[global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		internal Resources() {
		}
		
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Resources.ResourceManager ResourceManager {
			get {
				if (object.ReferenceEquals(resourceMan, null)) {
					global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Log.Properties.Resources", typeof(Resources).Assembly);
					resourceMan = temp;
				}
				return resourceMan;
			}
		}
		
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Globalization.CultureInfo Culture {
			get {
				return resourceCulture;
			}
			set {
				resourceCulture = value;
			}
		}
		
		internal static string CreateNewDatabase {
			get {
				return ResourceManager.GetString("CreateNewDatabase", resourceCulture);
			}
		}
		
		internal static string Restore {
			get {
				return ResourceManager.GetString("Restore", resourceCulture);
			}
		}
		
		internal static string RestoreFinall {
			get {
				return ResourceManager.GetString("RestoreFinall", resourceCulture);
			}
		}
	}
}
