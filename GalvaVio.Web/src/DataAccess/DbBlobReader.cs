using System.Data;
using System.IO;

namespace GalvaVio.Web.DataAccess
{
	/// <summary>
	/// 描述类：DbBlobReader
	/// </summary>
	public class DbBlobReader
	{
		private IDbCommand _Command;
		private IDataReader _Reader;

		internal DbBlobReader(IDbCommand command)
		{
			_Command = command;
		}

		private IDataReader Reader
		{
			get
			{
				if (_Reader == null)
				{
					_Reader = _Command.ExecuteReader(CommandBehavior.SequentialAccess);
				}
				return _Reader;
			}
		}

		private int GetBytes(long fieldOffset, byte[] buffer, int length)
		{
			int size = 0;

			// GetBytes opens the reader on first use and moves it to the first row. The lazy Reader property is
			// the only thing that opens it.
			if (_Reader == null && !Reader.Read())
			{
				_Reader.Close();
				return size;
			}
			if (_Reader != null)
			{
				size = (int)_Reader.GetBytes(0, fieldOffset, buffer, 0, length);
				if (size < length) _Reader.Close();
			}
			return size;
		}

		public void SaveToStream(Stream strm)
		{
			BinaryWriter w = new BinaryWriter(strm);

			try
			{
				byte[] buffer = new byte[4096];
				int size = 0;
				int offset = 0;

				// The loop stops on the first short chunk, and GetBytes closes the reader then.
				// Closing the writer also closes the target stream.
				do
				{
					size = GetBytes(offset, buffer, 4096);
					offset = offset + size;
					w.Write(buffer, 0, size);
				} while (size == 4096);
			}
			finally
			{
				w.Close();
			}
		}

		public string SaveToText()
		{
			return "";
		}
	}
}
