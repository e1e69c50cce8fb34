/*
 * Holds a pointer to an unmanaged connection-receive wrapper, null after construction.
 */
namespace SyriTec
{
	public unsafe class CNetwork
	{
		SyriTec_UNMANAGED.CConRecvWrapper* m_pConRecvWrapper = null;

		public CNetwork()
		{
		}
	}
}
