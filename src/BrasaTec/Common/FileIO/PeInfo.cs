using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace BrasaTec.Common.FileIO
{
	/// <summary>
	/// The PE info.
	/// </summary>
	public class PeInfo
	{
		/// <summary>
		/// The pe file byte.
		/// </summary>
		internal readonly byte[] _peFileByte;
		/// <summary>
		/// The pe file index.
		/// </summary>
		internal long _peFileIndex;
		/// <summary>
		/// The dos header.
		/// </summary>
		internal DosHeader _dosHeader;
		/// <summary>
		/// The dos stub.
		/// </summary>
		internal DosStub _dosStub;
		/// <summary>
		/// The pe header.
		/// </summary>
		internal PeHeader _peHeader;
		/// <summary>
		/// Initializes a new instance of the <see cref="BrasaTec.Common.FileIO.PeInfo"/> class.
		/// </summary>
		/// <param name="fileName">File name.</param>
		public PeInfo(string fileName)
		{
			// The whole file is read into memory before parsing, so headers are decoded from a
			// byte array rather than by seeking in the stream.
			using (FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				// A file of zero bytes gives an empty array, and the first header read then throws
				// InvalidDataException.
				_peFileByte = new byte[fileStream.Length];
				fileStream.Read(_peFileByte, 0, _peFileByte.Length);

				// Order matters: each loader starts at the index the previous one left, so the
				// stub must be read before the PE header.
				LoadDosHeader();
				LoadDosStub();
				LoadPeHeader();
			}
		}
		/// <summary>
		/// Gets the architecture is64 bit.
		/// </summary>
		/// <returns><c>true</c>, if architecture is64 bit was gotten, <c>false</c> otherwise.</returns>
		public bool GetArchitectureIs64Bit()
		{
			// 0x8664 is split into little-endian bytes by BitConverter on the usual little-endian
			// hosts, giving 0x64 then 0x86 to match the file's byte order.
			byte[] fileIs64Bit = BitConverter.GetBytes(0x8664);
			// Only the one machine value counts as 64-bit; any other machine value, or no header,
			// returns false.
			bool machineIs64Bit = 
				_peHeader != null && 
				_peHeader.Machine[0] == fileIs64Bit[0] && 
				_peHeader.Machine[1] == fileIs64Bit[1];

			return machineIs64Bit;
		}

		/// <summary>
		/// Gets the long.
		/// </summary>
		/// <returns>The long.</returns>
		/// <param name="data">Data.</param>
		internal static long GetLong(byte[] data)
		{
			long result = 0;
			// Lengths other than 0, 2 and 4 fall through and return 0.
			switch (data.Length)
			{
				case 0:
					{
						result = 0;
						break;
					}
				case 2:
					{
						// Bytes are little-endian: {0x34, 0x12} gives 0x1234 = 4660.
						result = ((data[1] << 8) | data[0]) & 0xFFFF;
						break;
					}
				case 4:
					{
						// The cast to UInt32 keeps a high bit in byte 3 from making the result
						// negative: {0,0,0,0x80} gives 2147483648.
						result = (UInt32)((((data[3] << 24) | (data[2] << 16) | (data[1] << 8) | data[0]) & 0xFFFFFFFF));
						break;
					}
			}
			return result;
		}

		/// <summary>
		/// Loads the dos header.
		/// </summary>
		internal void LoadDosHeader()
		{
			_dosHeader = new DosHeader
				{
					FileStartIndex = _peFileIndex
				};

			// Fields are read in declaration order; the sizes add up to 64 bytes, so the index
			// ends at 64.
			Loadbyte(ref _dosHeader.EMagic);
			Loadbyte(ref _dosHeader.ECblp);
			Loadbyte(ref _dosHeader.ECp);
			Loadbyte(ref _dosHeader.ECrlc);
			Loadbyte(ref _dosHeader.ECparhdr);
			Loadbyte(ref _dosHeader.EMinalloc);
			Loadbyte(ref _dosHeader.EMaxalloc);
			Loadbyte(ref _dosHeader.ESs);
			Loadbyte(ref _dosHeader.ESp);
			Loadbyte(ref _dosHeader.ECsum);
			Loadbyte(ref _dosHeader.EIp);
			Loadbyte(ref _dosHeader.ECs);
			Loadbyte(ref _dosHeader.ELfarlc);
			Loadbyte(ref _dosHeader.EOvno);
			Loadbyte(ref _dosHeader.ERes);
			Loadbyte(ref _dosHeader.EOemid);
			Loadbyte(ref _dosHeader.EOeminfo);
			Loadbyte(ref _dosHeader.ERes2);
			Loadbyte(ref _dosHeader.ELfanew);
			
			_dosHeader.FileEndIndex = _peFileIndex;
		}

		/// <summary>
		/// Loads the dos stub.
		/// </summary>
		internal void LoadDosStub()
		{
			if (_dosHeader == null)
			{
				return;
			}

			// The stub runs from the end of the DOS header to the offset in ELfanew; with ELfanew
			// 128 the stub is 128 - 64 = 64 bytes.
			long dosStubLength = GetLong(_dosHeader.ELfanew) - _peFileIndex;

			// An ELfanew below the current index or past the end of the file is rejected before the
			// stub array is made, the same way a short read is.
			if (dosStubLength < 0 || _peFileIndex + dosStubLength > _peFileByte.Length)
			{
				throw new InvalidDataException(string.Format(
					"PE file is truncated or corrupt. PE header offset {0} is outside the file of {1} bytes.",
					GetLong(_dosHeader.ELfanew), _peFileByte.Length));
			}

			_dosStub = new DosStub(dosStubLength)
			{
				FileStartIndex = _peFileIndex
			};

			Loadbyte(ref _dosStub.DosStubData);

			_dosStub.FileEndIndex = _peFileIndex;
		}

		/// <summary>
		/// Loads the pe header.
		/// </summary>
		internal void LoadPeHeader()
		{
			_peHeader = new PeHeader
			{
				FileStartIndex = _peFileIndex
			};

			// Reading starts at the offset ELfanew pointed to, because the stub read moved the
			// index there.
			Loadbyte(ref _peHeader.Header);
			Loadbyte(ref _peHeader.Machine);
			Loadbyte(ref _peHeader.NumberOfSections);
			Loadbyte(ref _peHeader.TimeDateStamp);
			Loadbyte(ref _peHeader.PointerToSymbolTable);
			Loadbyte(ref _peHeader.NumberOfSymbols);
			Loadbyte(ref _peHeader.SizeOfOptionalHeader);
			Loadbyte(ref _peHeader.Characteristics);

			_peHeader.FileEndIndex = _peFileIndex;
		}

		/// <summary>
		/// Loads the byte.
		/// </summary>
		/// <param name="data">Data.</param>
		internal void Loadbyte(ref byte[] data)
		{
			// Checking before copying means a short file throws without advancing the index part
			// way.
			if (_peFileIndex + data.Length > _peFileByte.Length)
			{
				throw new InvalidDataException(string.Format(
					"PE file is truncated or corrupt. Need {0} bytes at position {1} but file is only {2} bytes.",
					data.Length, _peFileIndex, _peFileByte.Length));
			}

			// Each call fills the array in place and moves the shared index past it, so callers
			// depend on call order.
			for (int i = 0; i != data.Length; i++)
			{
				data[i] = _peFileByte[_peFileIndex];
				_peFileIndex++;
			}
		}

		#region Dos Header

		/// <summary>
		/// The dos header.
		/// </summary>
		internal class DosHeader
		{
			/// <summary>
			/// The file start index.
			/// </summary>
			public long FileStartIndex;
			/// <summary>
			/// The file end index.
			/// </summary>
			public long FileEndIndex;

			/// <summary>
			/// The e magic.
			/// </summary>
			public byte[] EMagic = new byte[2]; /*Magic number*/
			/// <summary>
			/// The E cblp.
			/// </summary>
			public byte[] ECblp = new byte[2]; /*Bytes on last page of file*/
			/// <summary>
			/// The E cp.
			/// </summary>
			public byte[] ECp = new byte[2]; /*Pages in file*/
			/// <summary>
			/// The E crlc.
			/// </summary>
			public byte[] ECrlc = new byte[2];  /*Relocations*/
			/// <summary>
			/// The E cparhdr.
			/// </summary>
			public byte[] ECparhdr = new byte[2]; /*Size of header in paragraphs*/
			/// <summary>
			/// The E minalloc.
			/// </summary>
			public byte[] EMinalloc = new byte[2]; /*Minimum extra paragraphs needed*/
			/// <summary>
			/// The E maxalloc.
			/// </summary>
			public byte[] EMaxalloc = new byte[2]; /*Maximum extra paragraphs needed*/
			/// <summary>
			/// The ES.
			/// </summary>
			public byte[] ESs = new byte[2]; /*Initial (relative) SS value*/
			/// <summary>
			/// The E sp.
			/// </summary>
			public byte[] ESp = new byte[2]; /*Initial SP value*/
			/// <summary>
			/// The E csum.
			/// </summary>
			public byte[] ECsum = new byte[2]; /*Checksum*/
			/// <summary>
			/// The E ip.
			/// </summary>
			public byte[] EIp = new byte[2]; /*Initial IP value*/
			/// <summary>
			/// The E cs.
			/// </summary>
			public byte[] ECs = new byte[2]; /*Initial (relative) CS value*/
			/// <summary>
			/// The E lfarlc.
			/// </summary>
			public byte[] ELfarlc = new byte[2]; /*File address of relocation table*/
			/// <summary>
			/// The E ovno.
			/// </summary>
			public byte[] EOvno = new byte[2]; /*Overlay number*/
			/// <summary>
			/// The E res.
			/// </summary>
			public byte[] ERes = new byte[8]; /*Reserved words*/
			/// <summary>
			/// The E oemid.
			/// </summary>
			public byte[] EOemid = new byte[2]; /*OEM identifier (for e_oeminfo)*/
			/// <summary>
			/// The E oeminfo.
			/// </summary>
			public byte[] EOeminfo = new byte[2]; /*OEM information; e_oemid specific*/
			/// <summary>
			/// The E res2.
			/// </summary>
			public byte[] ERes2 = new byte[20]; /*Reserved words*/
			/// <summary>
			/// The E lfanew.
			/// </summary>
			public byte[] ELfanew = new byte[4]; /*File address of new exe header*/
		}

		#endregion
		#region Dos Stub

		/// <summary>
		/// The dos stub.
		/// </summary>
		internal class DosStub
		{
			/// <summary>
			/// The dos stub data.
			/// </summary>
			public byte[] DosStubData;

			/// <summary>
			/// The file start index.
			/// </summary>
			public long FileStartIndex;
			/// <summary>
			/// The file end index.
			/// </summary>
			public long FileEndIndex;

			/// <summary>
			/// Initializes a new instance of the <see cref="BrasaTec.Common.FileIO.PeInfo+DosStub"/> class.
			/// </summary>
			/// <param name="size">Size.</param>
			public DosStub(long size)
			{
				// The size comes from header data; LoadDosStub keeps it within the file.
				DosStubData = new byte[size];
			}
		}

		#endregion
		#region Pe Header

		/// <summary>
		/// The pe header.
		/// </summary>
		internal class PeHeader
		{
			/// <summary>
			/// The file start index.
			/// </summary>
			public long FileStartIndex;
			/// <summary>
			/// The file end index.
			/// </summary>
			public long FileEndIndex;

			/// <summary>
			/// The header.
			/// </summary>
			public byte[] Header = new byte[4];
			/// <summary>
			/// The machine.
			/// </summary>
			public byte[] Machine = new byte[2];
			/// <summary>
			/// The number of sections.
			/// </summary>
			public byte[] NumberOfSections = new byte[2];
			/// <summary>
			/// The time date stamp.
			/// </summary>
			public byte[] TimeDateStamp = new byte[4];
			/// <summary>
			/// The pointer to symbol table.
			/// </summary>
			public byte[] PointerToSymbolTable = new byte[4];
			/// <summary>
			/// The number of symbols.
			/// </summary>
			public byte[] NumberOfSymbols = new byte[4];
			/// <summary>
			/// The size of optional header.
			/// </summary>
			public byte[] SizeOfOptionalHeader = new byte[2];
			/// <summary>
			/// The characteristics.
			/// </summary>
			public byte[] Characteristics = new byte[2];

		}

		#endregion
	}
}
