/*
 * Copies one binary column, the first column of the first row of a query, into a Stream in
 * 4096-byte chunks. The command runs only on the first read.
 */
using System.Data;
using System.IO;

namespace LanteTec.Dal
{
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
                // SequentialAccess lets GetBytes pull the column in pieces without buffering the
                // whole row, but the requested offsets must only move forward, as they do in
                // SaveToStream.
                if (_Reader == null)
                    _Reader = _Command.ExecuteReader(CommandBehavior.SequentialAccess);
                return _Reader;
            }
        }
        private int GetBytes(long fieldOffset, byte[] buffer, int length)
        {
            int result = 0;
            // An offset of zero marks the first call, which moves to the first row; a missing row
            // or a null column closes the reader and yields zero bytes.
            if (fieldOffset == 0 && (!Reader.Read() || Reader.IsDBNull(0)))
            {
                Reader.Close();
                return result;
            }
            if (!Reader.IsClosed)
            {
                result = (int)Reader.GetBytes(0, fieldOffset, buffer, 0, length);
                // A short read means the column is used up, so the reader is closed, and the
                // IsClosed check makes any later call return 0.
                if (result < length)
                    Reader.Close();
            }
            return result;
        }

        /// <summary>
        /// 读取和保存Blob数据
        /// </summary>
        /// <param name="strm"></param>
        public void SaveToStream(Stream strm)
        {
            BinaryWriter wrt = new BinaryWriter(strm);
            try
            {
                byte[] buffer = new byte[4096];
                int dataCount = 0; //从此结果字段中读取的字节数量
                int bytes=0; //一次读取的字节数量。
                do 
                {
                    // With 10000 bytes the reads return 4096, 4096 and 1808 before the loop stops;
                    // with exactly 8192 bytes a fourth call returns 0 and nothing more is written.
                    dataCount = GetBytes(bytes, buffer, 4096);
                    bytes = bytes + dataCount;
                    wrt.Write(buffer, 0, dataCount);
                } while (dataCount == 4096);
            }
            finally
            {
                // Closing the BinaryWriter also closes strm, so the caller cannot keep writing to
                // it.
                wrt.Close();
            }
        }

        /// <summary>
        /// 把内存数据转成文本数据
        /// 请注意，尽量使用文件流，使用内存流将直接影响系统的性能
        /// </summary>
        /// <returns></returns>
        public string SaveToText()
        {
            return "";
        }
    }
}
