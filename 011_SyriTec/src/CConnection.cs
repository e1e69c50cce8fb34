/*
 * Wraps a native connection pointer and lets managed code attach an IDataReceiver by passing its
 * COM IUnknown pointer to the unmanaged receive wrapper.
 */
using System.Runtime.InteropServices;

using Microsoft.DirectX;
using Direct3D = Microsoft.DirectX.Direct3D;

namespace SyriTec
{
	public unsafe class CConnection
	{
		TVNetwork.IConnection* m_pNativeCon = null;
		SyriTec_UNMANAGED.CDataRecvWrapper* m_pDataRecvWrapper = null;

		public void SetDataReceiver( IDataReceiver pDataReceiver )
		{
			// Without a wrapper the call does nothing.
			if( m_pDataRecvWrapper != null )
			{
				// Marshal.GetIUnknownForObject adds a COM reference to the receiver, and the
				// resulting pointer is cast to the unmanaged receiver type.
				m_pDataRecvWrapper->pReceiver = (IDataReceiver_UNMANAGED*)Marshal.GetIUnknownForObject(pDataReceiver).ToPointer();
			}
		}

		public CDDObject GetRemoteInfo()
		{
			return null;
		}
	}
}
