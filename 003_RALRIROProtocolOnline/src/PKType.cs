using TransitServisLib;
using RALRIRO.Protocol.Online;

namespace RALRIRO.Protocol.Online
{
	/// <summary>
	/// These values are the packet type codes used on the wire.
	/// </summary>
	public enum PKType
	{ 
		PACK_AUTH		= 1,
		ACK_EX_SR       = 2,
		ACK_EX_CL       = 3,
		PACK_INFO		= 4,
		PACK_SN_COM     = 5,
		PACK_SN_QU		= 6,
		PACK_RES_QU     = 7,
		PACK_ANSW_COM   = 8,
	}

}
