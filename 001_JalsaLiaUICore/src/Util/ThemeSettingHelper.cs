/*
 * Loads XAML theme files into the application's merged resources and rewrites font entries on the
 * way. Each theme file is loaded as a ResourceDictionary and also parsed as XML to find keyed
 * FontFamily elements. For each such font, the theme's EUDC entries are dropped and the EUDC font
 * location from the current user's registry is appended; the result replaces the keyed entry.
 * SetDefaultTheme adds the base theme, and for some OS version numbers the XP theme after it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;

namespace JalsaLia.UI.Core.Util
{
    /// <summary>
    /// テーマを設定するクラス
    /// </summary>
    public class ThemeSettingHelper
    {

        private const string THEME_DEFAULT_DIR = "AppResource\\Theme";
        private const string THEME_FILE_BASE = "ThemeBase.xaml";
        private const string THEME_FILE_XP = "ThemeXP.xaml";
        /// <summary>
        /// XML names in Clark notation for the FontFamily element of the WPF presentation namespace
        /// and for the x:Key attribute.
        /// </summary>
        private const string fontFamilyElement = "{http://schemas.microsoft.com/winfx/2006/xaml/presentation}FontFamily";
        private const string keyAttribute = "{http://schemas.microsoft.com/winfx/2006/xaml}Key";

        //------------------------------------------------------------
        #region Private variables

        private int _version;
        /// <summary>
        /// Folder that SetDefaultTheme and the one-argument AddTheme read from.
        /// </summary>
        private string _themeRootFolder;

        #endregion

        //------------------------------------------------------------
        #region Constructor

        public ThemeSettingHelper()
        {
            // The OS version number is read once here and later decides whether SetDefaultTheme
            // adds the XP theme.
            _version = WindowsAPI.GetSystemOSVersion();
            Assembly assy = System.Reflection.Assembly.GetExecutingAssembly();
            string assemblyPath = Path.GetDirectoryName(assy.Location);
            // The default root is AppResource\Theme under the folder of this assembly.
            _themeRootFolder = Path.Combine(assemblyPath, THEME_DEFAULT_DIR);
        }
        public ThemeSettingHelper(string themeRootFolder)
        {
            _version = WindowsAPI.GetSystemOSVersion();
            _themeRootFolder = themeRootFolder;
        }

        #endregion

        //------------------------------------------------------------
        #region Public Methods

        /// <summary>
        /// デフォルトのテーマをスキンにセットします。
        /// </summary>
        public void SetDefaultTheme()
        {
            AddTheme(_themeRootFolder, THEME_FILE_BASE);
            // Only for version numbers from 1 to 599 is the XP theme added. It is merged after the
            // base theme, so its keys take precedence in lookups.
            if (_version > 0 && _version < 600)
            {
                AddTheme(_themeRootFolder, THEME_FILE_XP);
            }
        }

        public void AddTheme(string themeFileName)
        {
            AddTheme(_themeRootFolder, themeFileName);
        }

        /// <summary>
        /// スキンにテーマを追加します。
        /// </summary>
        /// <param name="folderPath"></param>
        /// <param name="themeFileName"></param>
        public void AddTheme(string folderPath, string themeFileName)
        {
            // Empty strings are rejected the same way as null, with ArgumentNullException.
            if (string.IsNullOrEmpty(folderPath))
            {
                throw new ArgumentNullException("folderPath");
            }
            if (string.IsNullOrEmpty(themeFileName))
            {
                throw new ArgumentNullException("themeFileName");
            }

            string themePath = Path.Combine(folderPath, themeFileName);
            if (!File.Exists(themePath))
            {
                throw new FileNotFoundException(themePath);
            }

            var resource = new ResourceDictionary();
            // Setting Source loads the whole theme. The file is read again below as XML only to
            // find the fonts.
            resource.Source = new Uri(themePath, UriKind.RelativeOrAbsolute);

            // フォントを設定する.
            string fontStyleName = null;
            string fontName = null;
            XElement fontXML = XElement.Load(themePath);
            // Only FontFamily elements directly under the root are scanned.
            var elements = fontXML.Elements(fontFamilyElement);
            foreach (var element in elements)
            {
                foreach (var attribute in element.Attributes(keyAttribute))
                {
                    // <FontFamily x:Key="FONT-KEY">Arial,"EUDC,はんなり明朝体Ｌ</FontFamily> 
                    // → <FontFamily x:Key="FONT-KEY">Arial, file://C://WINDOWS//Fonts//#EUDC</FontFamily> 等に変更する
                    fontStyleName = attribute.Value;
                    fontName = element.Value;
                    string[] aryFontStyle = fontName.Split(',');
                    fontName = null;
                    // Rebuilds the font list without any entry that contains EUDC; for example,
                    // Arial,EUDC gives Arial. If every entry contains EUDC, fontName stays null.
                    foreach (var s in aryFontStyle)
                    {
                        // EUDCを探します.
                        int index = s.IndexOf("EUDC");
                        if (index == -1)
                        {
                            if (fontName == null)
                            {
                                fontName = s;
                            }
                            else
                            {
                                fontName = fontName + "," + s;
                            }
                        }
                    }

                    List<string> fontNamIncludedEUDC = new List<string>();
                    using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"EUDC\932"))
                    {
                        fontNamIncludedEUDC.Add(fontName);
                        // With no key or no value only the theme's fonts are used. A bare file name,
                        // like EUDC.TTE, lies in the Windows Fonts folder.
                        string systemDefaultEUDCFont = key == null ? null : (string)key.GetValue("SystemDefaultEUDCFont");
                        if (String.Compare(systemDefaultEUDCFont, "EUDC.TTE", true) == 0
                            || (systemDefaultEUDCFont != null && Path.GetDirectoryName(systemDefaultEUDCFont) == string.Empty))
                        {
                            fontNamIncludedEUDC.Add(System.Environment.GetEnvironmentVariable("windir") + "//Fonts//#EUDC");
                        }
                        else if (systemDefaultEUDCFont != null)
                        {
                            string path = Path.GetDirectoryName(systemDefaultEUDCFont);
                            fontNamIncludedEUDC.Add(string.Format("file:///{0}", Path.Combine(path, "#EUDC").Replace(@"\", "//")));
                        }
                    }
                    // 結果
                    var fname = new System.Windows.Media.FontFamily(String.Join(", ", fontNamIncludedEUDC.ToArray<string>()));

                    // Removing first lets Add replace the entry the dictionary loaded from the
                    // file under the same key.
                    resource.Remove(fontStyleName);
                    resource.Add(fontStyleName, fname);
                }
            }

            // Requires a running Application. Every call adds one more merged dictionary.
            System.Windows.Application.Current.Resources.MergedDictionaries.Add(resource);
        }


        #endregion

    }


}
