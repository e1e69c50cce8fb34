// Plain stand-in for the native half of SyriTec so the project's code builds here: its classes are
// only pointed at (never allocated), so they stand as empty structs.
public struct IDataReceiver_UNMANAGED
{
}

namespace SyriTec_UNMANAGED
{
	public struct CConRecvWrapper
	{
	}

	public unsafe struct CDataRecvWrapper
	{
		public IDataReceiver_UNMANAGED* pReceiver;
	}
}
