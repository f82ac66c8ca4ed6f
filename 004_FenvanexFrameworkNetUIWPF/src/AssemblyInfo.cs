using System.Windows;

// Les styles par défaut des contrôles (DefaultStyleKey) sont dans Themes/Generic.xaml de cet assembly.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
