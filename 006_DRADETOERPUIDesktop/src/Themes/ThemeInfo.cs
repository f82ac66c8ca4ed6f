using System.Windows;

// Generic.xaml (compiled as themes/generic.xaml) holds the default templates of HeaderedGroupBox and MultipleIcon.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
