using System.Windows;

// The theme style of ChannelControl lives in src/Themes/Generic.xaml, built as themes/generic.baml of this assembly.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
