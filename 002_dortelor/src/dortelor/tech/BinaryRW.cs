using System.IO;

namespace dortelor.tech
{
	/// <summary>
	/// Reads and writes little-endian values in place over a fixed byte array, from its start;
	/// reads and writes share one position.
	/// </summary>
	public class BinaryRW
	{
		private readonly MemoryStream _stream;
		private readonly BinaryReader _reader;
		private readonly BinaryWriter _writer;

		public BinaryRW(byte[] bytes)
		{
			_stream = new MemoryStream(bytes, 0, bytes.Length, true);
			_reader = new BinaryReader(_stream);
			_writer = new BinaryWriter(_stream);
		}

		public int Position
		{
			get { return (int)_stream.Position; }
		}

		public byte ReadByte() { return _reader.ReadByte(); }
		public ushort ReadUInt16() { return _reader.ReadUInt16(); }
		public int ReadInt32() { return _reader.ReadInt32(); }
		public float ReadSingle() { return _reader.ReadSingle(); }

		public void Write(byte value) { _writer.Write(value); }
		public void Write(short value) { _writer.Write(value); }
		public void Write(ushort value) { _writer.Write(value); }
		public void Write(int value) { _writer.Write(value); }
		public void Write(float value) { _writer.Write(value); }

		/// <summary>
		/// Flushes what was written into the array and ends the use of the buffer.
		/// </summary>
		public void Close()
		{
			_writer.Flush();
			_stream.Dispose();
		}
	}
}
