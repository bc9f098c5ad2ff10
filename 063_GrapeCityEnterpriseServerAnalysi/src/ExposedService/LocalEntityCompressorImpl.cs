/*
 * Turns a table of string cells into one Base64 string and back. CompressLocalEntityData joins the
 * cells with column and row delimiters, writing marker tokens for null and empty cells, and
 * Compress then gzips the UTF-8 text behind a four-byte length prefix. DecompressLocalEntityData
 * reverses this: UnCompress drops the prefix and gunzips, and StringTransforData splits the text
 * and maps the markers back to empty string and null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace GrapeCity.Enterprise.Server.AnalysisModel.ExposedService
{
    internal class LocalEntityCompressorImpl : GrapeCity.Enterprise.Server.AnalysisModel.InternalServices.ILocalEntityCompressor
    {
        private readonly string RowDelimiter = "%c%";
        private readonly string ColumnDelimiter = "%r%";
        private readonly string EmptySign = "%logicEmpty%";
        private readonly string NullSign = "%logicNull%";
        /// <summary>
        /// Width of the length prefix written by Compress, the size of an Int32 from BitConverter.
        /// </summary>
        private readonly int _intBytesSize = 4;

        /// <summary>
        /// 按行、列分隔符将文本拆分为行列数据
        /// </summary>
        /// <param name="data">解压后的文本</param>
        /// <returns>行列数据</returns>
        private IEnumerable<IEnumerable<string>> StringTransforData(string data)
        {
            // Rows are split first, then each row into cells, and the inner Select is deferred, so
            // markers are mapped only when a row is enumerated. Example:
            // "a%r%%logicEmpty%%c%%logicNull%" gives rows ["a", ""] and [null]. Empty text yields
            // one row holding one empty cell.
            return data.Split(RowDelimiter).Select(s => s.Split(ColumnDelimiter).Select(r =>
            {
                // Matching ignores case, so a cell reading "%LOGICNULL%" also becomes null.
                if (String.Compare(r, EmptySign, true) == 0)
                    return string.Empty;
                else if (String.Compare(r, NullSign, true) == 0)
                    return null;

                return r.ToString();
            }));
        }
        /// <summary>
        /// 将压缩后的短文本还原为原文本
        /// </summary>
        /// <param name="text">短文本</param>
        /// <returns>原文本</returns>
        private string UnCompress(ref string text)
        {
            byte[] bytes = Convert.FromBase64String(text);
            // The first four bytes hold the uncompressed length and are skipped without being
            // read. Input that decodes to fewer than four bytes gives a negative array size and
            // throws.
            byte[] requiredBytes = new byte[bytes.Length - _intBytesSize];

            Buffer.BlockCopy(bytes, _intBytesSize, requiredBytes, 0, bytes.Length - _intBytesSize);

            using (var mStream = new MemoryStream(requiredBytes))
            {
                using (GZipStream gZip = new GZipStream(mStream, CompressionMode.Decompress))
                {
                    using (StreamReader reader = new StreamReader(gZip))
                    {
                        string retVal = reader.ReadToEnd();
                        return retVal;
                    }
                }
            }


        }
        /// <summary>
        /// 将超长文本压缩成短文本
        /// </summary>
        /// <param name="text">超长文本</param>
        /// <returns>短文本</returns>
        private string Compress(string text)
        {
            var buffer = System.Text.Encoding.UTF8.GetBytes(text);

            using (var mStream = new MemoryStream())
            {
                // leaveOpen keeps mStream usable after the gzip stream is disposed. Disposing the
                // gzip stream flushes the last compressed block and footer before the length is
                // read.
                using (var gZip = new GZipStream(mStream, CompressionMode.Compress, true))
                {
                    gZip.Write(buffer, 0, buffer.Length);
                }

                mStream.Position = 0;

                var comby = new byte[mStream.Length];
                mStream.Read(comby, 0, comby.Length);

                var total = new byte[comby.Length + _intBytesSize];
                Buffer.BlockCopy(comby, 0, total, _intBytesSize, comby.Length);

                // The prefix holds the UTF-8 byte count of the uncompressed text, in the machine's
                // byte order.
                Buffer.BlockCopy(BitConverter.GetBytes(buffer.Length), 0, total, 0, _intBytesSize);
                return Convert.ToBase64String(total);
            }

        }
        public IEnumerable<IEnumerable<string>> DecompressLocalEntityData(string CompressedData)
        {
            string rs = UnCompress(ref CompressedData);
            return StringTransforData(rs);
        }

        public string CompressLocalEntityData(IEnumerable<IEnumerable<string>> data)
        {
            var d = string.Join(RowDelimiter, data.Select(n => string.Join(ColumnDelimiter, n.Select(c => ((object)c) == null ? NullSign : (c == String.Empty ? EmptySign : c)))));
            var rs = Compress(d);
            return rs;
        }
    }
}
