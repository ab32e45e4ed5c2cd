/*
 * Writes dBASE III tables: DbfHeader collects DbfColumn definitions and gives each its byte
 * offset, DbfRecord packs one value per column into a fixed-width, space-padded row, and DbfFile
 * streams the header once, then the records. Calls go Open, add every column, Write each record,
 * then Close. The header goes out on the first Write (or at Close) while the count is still 0, so
 * Close appends the 0x1A end mark and patches the real count at byte 4.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace ZalvoRa.Core
{
    /// <summary>
    /// dBASE III (.dbf) file writer used by the web's DBF export: header, columns, then records
    /// appended one by one; Close writes the record count and the end-of-file mark.
    /// </summary>
    public partial class DbfFile
    {
        private readonly Encoding _encoding;
        private FileStream _stream;
        /// <summary>
        /// Records written so far; Close stores it in the header.
        /// </summary>
        private int _count;
        /// <summary>
        /// The header is written lazily, so columns can still be added between Open and the first
        /// Write.
        /// </summary>
        private bool _headerWritten;

        public DbfFile(Encoding encoding)
        {
            _encoding = encoding;
            Header = new DbfHeader(encoding);
        }

        public DbfHeader Header { get; private set; }

        public void Open(string path, FileMode mode)
        {
            _stream = new FileStream(path, mode, FileAccess.ReadWrite);
        }

        /// <summary>Appends the record; with clearRecordAfterWrite its values are emptied after.</summary>
        public void Write(DbfRecord record, bool clearRecordAfterWrite)
        {
            if (!_headerWritten)
            {
                // _count is still 0 here, so the header carries a zero count until Close rewrites
                // it.
                WriteHeader();
            }
            byte[] data = record.ToBytes();
            _stream.Write(data, 0, data.Length);
            _count++;
            if (clearRecordAfterWrite)
            {
                // Clearing lets the same DbfRecord be refilled for the next row without values
                // left over from this one.
                record.Clear();
            }
        }

        public void Close()
        {
            // Close on a file that was never opened, or was already closed, does nothing.
            if (_stream == null)
            {
                return;
            }
            if (!_headerWritten)
            {
                // A file with no records still gets its header, making it a valid empty table.
                WriteHeader();
            }
            _stream.WriteByte(0x1A);
            _stream.Seek(4, SeekOrigin.Begin);
            // BitConverter uses the machine's byte order, which on little-endian hosts matches the
            // dBASE count field.
            _stream.Write(BitConverter.GetBytes(_count), 0, 4);
            _stream.Close();
            _stream = null;
        }

        private void WriteHeader()
        {
            byte[] header = Header.ToBytes(_count);
            _stream.Write(header, 0, header.Length);
            _headerWritten = true;
        }
    }

    public partial class DbfHeader
    {
        private readonly Encoding _encoding;
        internal readonly List<DbfColumn> Columns = new List<DbfColumn>();

        internal DbfHeader(Encoding encoding)
        {
            _encoding = encoding;
        }

        public void AddColumn(DbfColumn column)
        {
            // Offsets count from after the deletion-flag byte: RecordLength - 1 before the add is
            // the sum of earlier widths, so widths 10 and 8 give offsets 0 and 10.
            column.Offset = RecordLength - 1;
            Columns.Add(column);
        }

        /// <summary>Deletion flag byte plus every column's width.</summary>
        internal int RecordLength
        {
            get
            {
                int len = 1;
                foreach (DbfColumn c in Columns) len += c.Length;
                return len;
            }
        }

        internal Encoding Encoding
        {
            get { return _encoding; }
        }

        internal byte[] ToBytes(int recordCount)
        {
            // A 32-byte file header, one 32-byte descriptor per column and the 0x0D terminator;
            // two columns give 97 bytes.
            byte[] b = new byte[32 + 32 * Columns.Count + 1];
            DateTime now = DateTime.Today;
            // 0x03 is the dBASE III version byte for a file without memo fields; bytes 1 to 3 hold
            // the update date as years since 1900, month and day.
            b[0] = 0x03;
            b[1] = (byte)(now.Year - 1900);
            b[2] = (byte)now.Month;
            b[3] = (byte)now.Day;
            BitConverter.GetBytes(recordCount).CopyTo(b, 4);
            // Bytes 8 and 9 hold the header length and 10 and 11 the record length, so record n
            // starts at headerLength + n * recordLength.
            BitConverter.GetBytes((short)b.Length).CopyTo(b, 8);
            BitConverter.GetBytes((short)RecordLength).CopyTo(b, 10);
            for (int i = 0; i < Columns.Count; i++)
            {
                DbfColumn c = Columns[i];
                int p = 32 + 32 * i;
                byte[] name = _encoding.GetBytes(c.Name);
                // A name longer than 10 encoded bytes is cut at 10; byte 11 of the descriptor
                // stays 0.
                Array.Copy(name, 0, b, p, Math.Min(name.Length, 10));
                // Type letter at descriptor byte 11, field width at 16, decimal count at 17.
                b[p + 11] = (byte)c.TypeChar;
                b[p + 16] = (byte)c.Length;
                b[p + 17] = (byte)c.DecimalCount;
            }
            b[b.Length - 1] = 0x0D;
            return b;
        }
    }

    public partial class DbfColumn
    {
        public enum DbfColumnType { Character, Number, Integer, Date }

        /// <summary>A date column: 8 characters, yyyyMMdd.</summary>
        public DbfColumn(string name, DbfColumnType type) : this(name, type, 8, 0)
        {
        }

        /// <summary>
        /// Integer columns are written as numbers without decimals (dBASE III type N).
        /// </summary>
        public DbfColumn(string name, DbfColumnType type, int length, int decimalCount)
        {
            Name = name;
            ColumnType = type;
            // Date columns are always 8 wide and only Number columns keep decimals, whatever
            // length and decimalCount are passed.
            Length = type == DbfColumnType.Date ? 8 : length;
            DecimalCount = type == DbfColumnType.Number ? decimalCount : 0;
        }

        public string Name { get; private set; }
        public DbfColumnType ColumnType { get; private set; }
        public int Length { get; private set; }
        public int DecimalCount { get; private set; }
        /// <summary>
        /// Position of the field within a record, not counting the deletion flag; set by
        /// DbfHeader.AddColumn.
        /// </summary>
        internal int Offset;

        internal char TypeChar
        {
            // Integer maps to N as well as Number.
            get { return ColumnType == DbfColumnType.Character ? 'C' : ColumnType == DbfColumnType.Date ? 'D' : 'N'; }
        }
    }

    public partial class DbfRecord
    {
        private readonly DbfHeader _header;
        private readonly string[] _values;

        public DbfRecord(DbfHeader header)
        {
            _header = header;
            // The value array is sized from the columns present now, so a column added to the
            // header later has no slot in this record.
            _values = new string[header.Columns.Count];
        }

        /// <summary>With this set, a number with more decimals than its column holds is rounded to fit.</summary>
        public bool AllowDecimalTruncate { get; set; }

        public string this[int index]
        {
            get { return _values[index]; }
            set { _values[index] = value; }
        }

        internal void Clear()
        {
            for (int i = 0; i < _values.Length; i++) _values[i] = null;
        }

        internal byte[] ToBytes()
        {
            byte[] b = new byte[_header.RecordLength];
            // Filling with spaces gives the blank deletion flag at byte 0, which marks the record
            // as not deleted, and pads every field.
            for (int i = 0; i < b.Length; i++) b[i] = (byte)' ';
            for (int i = 0; i < _header.Columns.Count; i++)
            {
                DbfColumn c = _header.Columns[i];
                string fieldText = Format(c, _values[i] ?? "");
                byte[] v = _header.Encoding.GetBytes(fieldText);
                // Text that is too long is cut to the column width; a number or date that does not
                // fit throws rather than being altered.
                if (v.Length > c.Length)
                {
                    if (c.ColumnType != DbfColumn.DbfColumnType.Character)
                    {
                        throw new InvalidDataException("Value " + fieldText + " does not fit column " + c.Name);
                    }
                    Array.Resize(ref v, c.Length);
                }
                // Text is left-aligned and numbers and dates right-aligned; "12.50" in a width-8
                // column starts 3 bytes into the field, and the 1 + Offset below skips the
                // deletion flag.
                int start = c.ColumnType == DbfColumn.DbfColumnType.Character ? 0 : c.Length - v.Length;
                Array.Copy(v, 0, b, 1 + c.Offset + start, v.Length);
            }
            return b;
        }

        private string Format(DbfColumn c, string value)
        {
            // Blank values and any Character value pass through as given, so an empty number or
            // date stays all spaces.
            if (value.Trim() == "" || c.ColumnType == DbfColumn.DbfColumnType.Character)
            {
                return value;
            }
            if (c.ColumnType == DbfColumn.DbfColumnType.Date)
            {
                // DateTime.Parse reads the text in the current culture, while the output is always
                // yyyyMMdd.
                return DateTime.Parse(value).ToString("yyyyMMdd", CultureInfo.InvariantCulture);
            }
            decimal d = decimal.Parse(value, NumberStyles.Any, CultureInfo.InvariantCulture);
            // 1.235 in a 2-decimal column differs from its rounded value, so it throws unless
            // AllowDecimalTruncate is set, and then F2 formatting writes it rounded as 1.24.
            if (decimal.Round(d, c.DecimalCount) != d && !AllowDecimalTruncate)
            {
                throw new InvalidDataException("Value " + value + " has more decimals than column " + c.Name);
            }
            return d.ToString("F" + c.DecimalCount, CultureInfo.InvariantCulture);
        }
    }
}
