using Xamarin.Forms.Xaml;

// Every XAML file is compiled, so its errors show at build time.
[assembly: XamlCompilation(XamlCompilationOptions.Compile)]
