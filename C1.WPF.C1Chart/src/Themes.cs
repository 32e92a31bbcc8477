/*
 * Exposes the chart's built-in themes. Each static property loads a XAML resource dictionary from
 * this assembly the first time it is read and caches the resulting ThemeInfo in a matching static
 * field. A ThemeInfo bundles the dictionary, the theme name and a DynamicResourceExtension keyed
 * by a ComponentResourceKey on the C1Chart type with that same name, so a theme can be looked up
 * dynamically as well as used directly. GetAvailableThemes reads its listed properties, so its
 * first call loads every listed theme; Default and Grayscale are not in that list.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace C1.WPF.C1Chart
{
	/// <summary>
	/// Provides information about a theme.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class ThemeInfo
	{
		/// <summary>
		/// All three fields are set only in the constructor, and no member changes them afterward.
		/// </summary>
		ResourceDictionary theme;
		String name;
		DynamicResourceExtension resourceReference;

		/// <summary>
		/// The constructor is internal, so instances come from LoadTheme.
		/// </summary>
		internal ThemeInfo(ResourceDictionary theme, String name, DynamicResourceExtension theme_reference)
		{
			this.theme = theme; this.name = name; this.resourceReference = theme_reference;
		}

		/// <summary>
		/// Gets a <see cref="ResourceDictionary"/> that stores the theme's resources.
		/// </summary>
		public ResourceDictionary Theme
		{
			get { return this.theme; }
		}

		/// <summary>
		/// Gets the display name of the theme.
		/// </summary>
		public String DisplayName
		{
			get { return name; }
		}

		/// <summary>
		/// Gets the reference that represents a dynamic lookup of the theme resources.
		/// </summary>
		public DynamicResourceExtension ResourceReference
		{
			get { return resourceReference; }
		}
	}

	/// <summary>
	/// Provides access to the predefined themes.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class Themes
	{
		/// <summary>
		/// Gets all available themes.
		/// </summary>
		public static ThemeInfo[] GetAvailableThemes()
		{
			// Each entry is read through its property, so any listed theme not yet cached is
			// loaded here. A new array is built on every call, but the ThemeInfo objects inside
			// are the cached ones.
			return new ThemeInfo[] { 
			DuskBlue,
			DuskGreen,
			MediaPlayer,
			Office2003Blue,
			Office2003Classic,
			Office2003Olive,
			Office2003Royale,
			Office2003Silver,
			Office2007Black,
			Office2007Blue,
			Office2007Silver,
			Vista };
		}

		/// <summary>
		/// Each cache field stays null until its property (the same name without the trailing 1) is
		/// first read.
		/// </summary>
		static ThemeInfo Default1;
		static ThemeInfo Grayscale1;
		static ThemeInfo DuskBlue1;
		static ThemeInfo DuskGreen1;
		static ThemeInfo MediaPlayer1;
		static ThemeInfo Office2003Blue1;
		static ThemeInfo Office2003Classic1;
		static ThemeInfo Office2003Olive1;
		static ThemeInfo Office2003Royale1;
		static ThemeInfo Office2003Silver1;
		static ThemeInfo Office2007Black1;
		static ThemeInfo Office2007Blue1;
		static ThemeInfo Office2007Silver1;
		static ThemeInfo Vista1;

		/// <summary>
		/// Builds a relative component URI from the name; "Default" becomes
		/// C1.WPF.C1Chart;component/Themes/Default.xaml. The same name serves as the display name
		/// and as the resource key. LoadComponent throws if the resource is missing, and the cast
		/// throws if the XAML root isn't a ResourceDictionary.
		/// </summary>
		static ThemeInfo LoadTheme(String name)
		{
			Uri uri = new Uri("C1.WPF.C1Chart;component/Themes/" + name + ".xaml",
				UriKind.Relative);
			ResourceDictionary temp = (ResourceDictionary)Application.LoadComponent(uri);
			return new ThemeInfo(temp, name, new DynamicResourceExtension(new ComponentResourceKey(typeof(C1Chart), name)));
		}

		/// <summary>
		/// Gets a theme providing the default appearance.
		/// </summary>
		public static ThemeInfo Default
		{
			// If LoadTheme throws, nothing is cached, so the next read tries the load again. Every
			// theme property below follows the same pattern.
			get { if (Default1 == null) Default1 = LoadTheme("Default"); return Default1; }
		}

		/// <summary>
		/// Gets a theme for rendering black and white controls.
		/// </summary>
		public static ThemeInfo Grayscale
		{
			get { if (Grayscale1 == null) Grayscale1 = LoadTheme("Grayscale"); return Grayscale1; }
		}

		/// <summary>
		/// Gets a theme based on Visual Studio 2008 Dusk Blue theme.
		/// </summary>
		public static ThemeInfo DuskBlue
		{
			get { if (DuskBlue1 == null) DuskBlue1 = LoadTheme("DuskBlue"); return DuskBlue1; }
		}

		/// <summary>
		/// Gets a theme based on Visual Studio 2008 Dusk Green theme.
		/// </summary>
		public static ThemeInfo DuskGreen
		{
			get { if (DuskGreen1 == null) DuskGreen1 = LoadTheme("DuskGreen"); return DuskGreen1; }
		}

		/// <summary>
		/// Gets a theme based on the MediaPlayer theme.
		/// </summary>
		public static ThemeInfo MediaPlayer
		{
			get { if (MediaPlayer1 == null) MediaPlayer1 = LoadTheme("MediaPlayer"); return MediaPlayer1; }
		}

		/// <summary>
		/// Gets a theme based on the Office 2003 Blue theme.
		/// </summary>
		public static ThemeInfo Office2003Blue
		{
			get { if (Office2003Blue1 == null) Office2003Blue1 = LoadTheme("Office2003Blue"); return Office2003Blue1; }
		}

		/// <summary>
		/// Gets a theme based on the Office 2003 Classic theme.
		/// </summary>
		public static ThemeInfo Office2003Classic
		{
			get { if (Office2003Classic1 == null) Office2003Classic1 = LoadTheme("Office2003Classic"); return Office2003Classic1; }
		}

		/// <summary>
		/// Gets a theme based on the Office 2003 Olive theme.
		/// </summary>
		public static ThemeInfo Office2003Olive
		{
			get { if (Office2003Olive1 == null) Office2003Olive1 = LoadTheme("Office2003Olive"); return Office2003Olive1; }
		}

		/// <summary>
		/// Gets a theme based on the Office 2003 Royale theme.
		/// </summary>
		public static ThemeInfo Office2003Royale
		{
			get { if (Office2003Royale1 == null) Office2003Royale1 = LoadTheme("Office2003Royale"); return Office2003Royale1; }
		}

		/// <summary>
		/// Gets a theme based on the Office 2003 Silver theme.
		/// </summary>
		public static ThemeInfo Office2003Silver
		{
			get { if (Office2003Silver1 == null) Office2003Silver1 = LoadTheme("Office2003Silver"); return Office2003Silver1; }
		}

		/// <summary>
		/// Gets a theme based on the Office 2007 Black theme.
		/// </summary>
		public static ThemeInfo Office2007Black
		{
			get { if (Office2007Black1 == null) Office2007Black1 = LoadTheme("Office2007Black"); return Office2007Black1; }
		}

		/// <summary>
		/// Gets a theme based on the Office 2007 Blue theme.
		/// </summary>
		public static ThemeInfo Office2007Blue
		{
			get { if (Office2007Blue1 == null) Office2007Blue1 = LoadTheme("Office2007Blue"); return Office2007Blue1; }
		}

		/// <summary>
		/// Gets a theme based on the Office 2007 Silver theme.
		/// </summary>
		public static ThemeInfo Office2007Silver
		{
			get { if (Office2007Silver1 == null) Office2007Silver1 = LoadTheme("Office2007Silver"); return Office2007Silver1; }
		}

		/// <summary>
		/// Gets a theme based on Microsoft's new Vista user interface.
		/// </summary>
		public static ThemeInfo Vista
		{
			get { if (Vista1 == null) Vista1 = LoadTheme("Vista"); return Vista1; }
		}

	}
}
