// Stand-in for Xamarin.Android.Net.AndroidMessageHandler (Android's HTTP stack) and the generated
// _Microsoft.Android.Resource.Designer.ResourceConstant that the app's Resource class derives from.
namespace Xamarin.Android.Net
{
    /// <summary>HTTP through .NET's own handler, with its certificate validation callback.</summary>
    public class AndroidMessageHandler : HttpClientHandler { }
}

namespace _Microsoft.Android.Resource.Designer
{
    /// <summary>The app's resource ids; the code reads none.</summary>
    public class ResourceConstant { }
}
