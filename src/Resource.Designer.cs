using Android.Runtime;

[assembly: global::Android.Runtime.ResourceDesignerAttribute("NotVPR_Remote.Resource", IsApplication=true)]

namespace NotVPR_Remote
{
	[Android.Runtime.PreserveAttribute(AllMembers=true)]
	public class Resource : global::_Microsoft.Android.Resource.Designer.ResourceConstant
	{
	}
}
