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
		// Names the callers use for the codes above.
		Authentification = PACK_AUTH,
		AckEx_Cl        = ACK_EX_CL,
		CommMessage     = PACK_SN_COM,
		BinaryData      = PACK_SN_QU,
		// Command id of storing a PACK_INFO batch, not a wire code: own value so Enum.GetName names it.
		SetDataGps      = 9,
	}

}
