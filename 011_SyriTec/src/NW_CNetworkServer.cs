/*
 * Callback interfaces for the network layer: IDataReceiver gets each received CDataStream with its
 * CConnection, and IConnectionReceiver hears of connects, disconnects and failed attempts.
 */
using System.Runtime.InteropServices;

using Microsoft.DirectX;
using Direct3D = Microsoft.DirectX.Direct3D;

namespace SyriTec
{
	public interface IDataReceiver
	{
		void OnReceive( CDataStream pStream, CConnection pConnection );
	}

	public interface IConnectionReceiver
	{
		[return: MarshalAs(UnmanagedType.U1)]
		bool OnConnect( CConnection pCon, string sID );

		void OnDisconnect( CConnection pCon );

		void OnConnectFail( string sID );
	}
}
