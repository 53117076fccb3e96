/*
 * Builds and parses the command-answer packet: a type code, the total length, the message id and
 * the client command id, each ATR_LENGTH bytes apart, then one answer-code byte and the command
 * text. Both AssemblePacket forms write that layout, one from the arguments and one from the
 * fields. DisassemblePacket reads it back from a buffer at an offset and returns the declared
 * length.
 */
using System;
using System.Text;
using TransitServisLib;

namespace RALRIRO.Protocol.Online
{
	public class PacketAnswCommand : Packet
	{
		private byte answer_code;
		private int id_commandCl;
		private byte[] comtext; 

		public PacketAnswCommand():base()
		{}

		public PacketAnswCommand(Int32 message_id, Int32 id_comCl, byte answ_code, byte[] com_text)
		{
			MessageID = message_id;
			id_commandCl = id_comCl;
			answer_code = answ_code;		
			comtext = com_text;
		}
		public byte Answer_code
		{
			get{return answer_code;}
			set{answer_code = value;}
		}
 
		public int ID_CommandCl
		{
			get{return id_commandCl;}
			set{id_commandCl = value;}
		}

		public byte[] ComText
		{
			get{return comtext;}
			set{comtext = value;}
		}

		internal byte[] AssemblePacket(int message_id, int id_comCl,byte answ_cod, byte[] com_text)
		{ 
			 byte[] PackAnswCom = new byte[ATR_LENGTH*4+1
				                         +com_text.Length];
			 
			 PACK_ANSW_COM.CopyTo(PackAnswCom, 0);
			 // The length counts the whole packet with its header: with ATR_LENGTH 4 and 3 bytes
			 // of text, 4*4+1+3 = 20.
			 BitConverter.GetBytes(PackAnswCom.Length).CopyTo(PackAnswCom, ATR_LENGTH);
			 BitConverter.GetBytes(message_id).CopyTo(PackAnswCom,ATR_LENGTH*2);
			 BitConverter.GetBytes(id_comCl).CopyTo(PackAnswCom,ATR_LENGTH*3);	
			 PackAnswCom[ATR_LENGTH*4] = answ_cod;
			 com_text.CopyTo(PackAnswCom, ATR_LENGTH*4+1);
					    
			 return PackAnswCom;
		}

		override public byte[] AssemblePacket()
		{
			byte[] PackAnswCom = new byte[ATR_LENGTH*4+1 + comtext.Length];
			 
			PACK_ANSW_COM.CopyTo(PackAnswCom, 0);
			BitConverter.GetBytes(PackAnswCom.Length).CopyTo(PackAnswCom, ATR_LENGTH);
			BitConverter.GetBytes(message_id).CopyTo(PackAnswCom,ATR_LENGTH*2);
			BitConverter.GetBytes(id_commandCl).CopyTo(PackAnswCom,ATR_LENGTH*3);
			PackAnswCom[ATR_LENGTH*4] = answer_code;
			comtext.CopyTo(PackAnswCom, ATR_LENGTH*4+1);
					    
			return PackAnswCom;
		}

		override public int DisassemblePacket(byte[] incomPack, int pos)
		{
			try
			{
				int pack_length = BitConverter.ToInt32(incomPack, ATR_LENGTH+pos);
				// A length below the fixed header size is rejected.
				if(pack_length < ATR_LENGTH*4+1)
					throw new PacketDisassemblingException(string.Format("Invalid packet length {0}", pack_length));
				// If the buffer holds only part of the packet, the fields stay unchanged but the
				// length is still returned; the long cast keeps pos + length from overflowing.
				if((long)pos + pack_length <= incomPack.Length)
				{
					MessageID = BitConverter.ToInt32(incomPack, ATR_LENGTH*2+pos);
					ID_CommandCl = BitConverter.ToInt32(incomPack, ATR_LENGTH*3+pos);
					answer_code = incomPack[ATR_LENGTH*4+pos];
					// The text is all bytes after the header, so it may be empty.
					int comLen = pack_length - (ATR_LENGTH*4+1);
					byte[] comtext = new byte[comLen];	
					Array.Copy(incomPack, ATR_LENGTH*4+1+pos, 
											comtext, 0, comLen);
					ComText = comtext;
				}
 
				return pack_length;
			}
			catch(Exception ex)
			{
				// Any failure, such as a read past the buffer end, surfaces as
				// PacketDisassemblingException carrying only the inner message.
				throw new PacketDisassemblingException(string.Format("PacketAnswCommand.\r\n {0}.", ex.Message));
			}
		}
	}
}
