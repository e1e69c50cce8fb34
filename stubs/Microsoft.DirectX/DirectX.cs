// Plain stand-in for Managed DirectX so the project's code builds here: the parts name its
// namespaces in usings only and use none of its types. A namespace only exists in an assembly
// through a type, so each holds one internal placeholder.
namespace Microsoft.DirectX
{
	internal class Placeholder
	{
	}
}

namespace Microsoft.DirectX.Direct3D
{
	internal class Placeholder
	{
	}
}
