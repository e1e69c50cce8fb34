// Plain stand-in for the native TVNetwork library so the project's code builds here: its connection
// class is only pointed at (never allocated), so it stands as an empty struct.
namespace TVNetwork
{
	public struct IConnection
	{
	}
}
