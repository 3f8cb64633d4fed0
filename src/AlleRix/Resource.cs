using _Microsoft.Android.Resource.Designer;

namespace AlleRix;

/// <summary>
/// Exposes the generated Android resource constants under the AlleRix namespace.
/// </summary>
public class Resource : ResourceConstant { }
