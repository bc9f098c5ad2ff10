/*
 * Reads a CSV stream character by character into rows of string cells, using the configured or
 * default line delimiter, column delimiter, quote mark and code page. A quote at the start of a
 * cell opens quoted text, in which delimiters are literal and a doubled quote stands for one
 * quote. sbQuoteDistinguish holds characters read ahead for such checks and is replayed before the
 * stream is read again. The first row fixes the column count: later rows are padded with null or
 * lose surplus cells, and empty cells become null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;

namespace GrapeCity.Enterprise.Data.DataSource.Csv.Internal
{
	internal class CsvParser
	{
		private CsvParseConfiguration _csvParseConfiguration;

		private const int DefaultCodepage = 65001;

		private const string DefaultColumnDelimiter = ",";

		private const string DefaultQuoteMark = "\"";


		private readonly string DefaultLineDelimiter = "\n";

		public CsvParser(CsvParseConfiguration csvParseConfiguration)
		{
			this._csvParseConfiguration = csvParseConfiguration;
		}

		/// <summary>
		///  解析Csv文件
		///   双引号包含，双引号内部转义用两个双引号来表示；
		///   数据中使用了的分隔符
		///  支持分隔单元格的标识符 是""
		/// </summary>
		public IEnumerable<string[]> Parse(Stream stream)
		{
			var lineDelimiter = string.IsNullOrEmpty(this._csvParseConfiguration?.LineDelimiter)
				? this.DefaultLineDelimiter
				: this._csvParseConfiguration?.LineDelimiter;
			var columnDelimter = string.IsNullOrEmpty(this._csvParseConfiguration?.ColumnDelimiter)
				? DefaultColumnDelimiter
				: this._csvParseConfiguration?.ColumnDelimiter;
			var quoteMark = string.IsNullOrEmpty(this._csvParseConfiguration?.QuoteMark)
				? DefaultQuoteMark
				: this._csvParseConfiguration?.QuoteMark;

			var allDatas = new List<string[]>();
			//default 1024 for performance
			var dataRow = new string[1024];
			var sbData = new StringBuilder();
			var sbQuoteDistinguish = new StringBuilder();
			// True while inside quoted text, where column and line delimiters are treated as
			// ordinary characters.
			var contentStart = false;
			var quoteLength = quoteMark.Length;
			var lineDelimiterLength = lineDelimiter.Length;
			var columnDelimterLength = columnDelimter.Length;
			
			int i;
			// Set right after a column delimiter ends a cell, so input ending in a delimiter still
			// yields its final empty cell at end of stream.
			var isDataContentEnd = false;
			// Width of the first row, left at -1 until that row ends; every later row is cut or
			// padded to it.
			int columnNum = -1;
			// Index of the next cell to fill in dataRow.
			int iColumun = 0;
			using (var streamReader = new StreamReader(stream,
				Encoding.GetEncoding(this._csvParseConfiguration.Codepage ?? DefaultCodepage)))
			{
				if (streamReader.Peek() == -1)
				{
					throw new GcException(GcErrorCode.EmptyCsvFileLoaded);
				}

				while (true)
				{
					// Look-ahead characters from an earlier quote or delimiter check are consumed
					// first, one per pass, before new input is read.
					if (sbQuoteDistinguish.Length == 0)
					{
						i = streamReader.Read();

						// A single carriage return is dropped, so \r\n endings match the default
						// \n delimiter; this also drops a lone \r inside quoted text.
						if (i == 13) // skip \r
						{
							i = streamReader.Read();
						}

						if (i == -1)
						{
							// At end of input the pending cell is stored if it has text or follows
							// a delimiter, and the row is padded and added; "a,b\nc" ends with row
							// {c, null}, while a trailing line delimiter adds no empty row.
							if (sbData.Length > 0 || isDataContentEnd)
							{
								// should deal the last data
								if (columnNum == -1 || (columnNum != -1 && columnNum > iColumun))
								{
									dataRow[iColumun++] =
										string.IsNullOrEmpty(sbData.ToString()) ? null : (sbData.ToString());
								}
								if (columnNum == -1)
								{
									columnNum = iColumun;
								}
								else if (columnNum > iColumun)
								{
									while (columnNum > iColumun)
									{
										dataRow[iColumun++] = null;
									}
								}

								// Only the first row still uses the 1024-slot scratch buffer, so
								// it is trimmed to its filled cells.
								if (dataRow.Count() == 1024)
								{
									allDatas.Add(dataRow.Where((s, i) => i < iColumun).ToArray());
								}
								else
								{
									allDatas.Add(dataRow);
								}

								sbData.Remove(0, sbData.Length); // clear stringbuilder

							}

							break;
						}

						sbData.Append((char) i);
					}
					else
					{
						sbData.Append(sbQuoteDistinguish[0]);
						sbQuoteDistinguish.Remove(0, 1); //remove the first char
					}

					isDataContentEnd = false;

					// if the input char is a quote then judge wether the string is enclosed by quote
					if (sbData.Length >= quoteLength && quoteMark.Equals(sbData.ToString(sbData.Length - quoteLength, quoteLength)))
					{
						if (contentStart)
						{
							// Inside quotes, reading ahead decides between a doubled quote and the
							// closing quote; "a""b" yields a"b.
							for (var j = sbQuoteDistinguish.Length; j < quoteLength; j++)
							{
								var tmp = streamReader.Read();

								if (tmp == -1)
								{
									break;
								}

								sbQuoteDistinguish.Append((char) tmp);
							}

							// the first QuoteMark was matched
							if (sbQuoteDistinguish.ToString() == quoteMark)
							{
								// clear the second QuoteMark chars of QuoteMarks
								sbQuoteDistinguish.Clear();
							}
							else
							{
								// this is quoted term end, remove the quote data only once
								sbData.Remove(sbData.Length - quoteLength, quoteLength);
								// Non-matching read-ahead characters stay buffered and are
								// processed next, such as the comma after a closing quote.
								contentStart = !contentStart;
							}
						}
						else if (!contentStart)
						{
							// Outside quotes, a quote opens quoted text only at the start of a
							// cell; in ab"c it stays literal.
							if (sbData.ToString().IndexOf(quoteMark) == 0)
							{
								// this is quoted term start,remove the quote data only once
								sbData.Remove(sbData.Length - quoteLength, quoteLength);
								contentStart = !contentStart;
							}
						}
					}
					else
					{
						// not the case that quote mark found
						if (!contentStart && sbData.Length >= columnDelimterLength && columnDelimter.Equals(sbData.ToString(sbData.Length - columnDelimterLength, columnDelimterLength)))
						{
							// if the input char is a , then mark the position of the end of a cell and build the cell value into a string
							sbData.Remove(sbData.Length - columnDelimterLength, columnDelimterLength);
							// Cells beyond the first row's width are discarded.
							if (columnNum == -1 || (columnNum != -1 && columnNum > iColumun))
							{
								dataRow[iColumun++] = sbData.Length == 0 ? null : (sbData.ToString());
							}
							sbData.Remove(0, sbData.Length);

							isDataContentEnd = true;
							// Once 513 cells are stored in one row, parsing stops with
							// UnsupportNumberOfFields.
							if (iColumun > 512)
							{
								throw new GcException(GcErrorCode.UnsupportNumberOfFields);
							}

							// The delimiter is consumed, so the line-delimiter check is skipped
							// for this character.
							continue;
						}

						if (!contentStart && sbData.Length >= lineDelimiterLength && lineDelimiter.Equals(sbData.ToString(sbData.Length - lineDelimiterLength, lineDelimiterLength)))
						{
							// if the input char is end of line,build the strings and progress into a string array as a row
							sbData.Remove(sbData.Length - lineDelimiterLength, lineDelimiterLength);
							if (columnNum == -1 || (columnNum != -1 && columnNum > iColumun))
							{
								dataRow[iColumun++] = sbData.Length == 0 ? null : (sbData.ToString());
							}
							if (columnNum == -1)
							{
								columnNum = iColumun;
							}else if (columnNum > iColumun)
							{
								while (columnNum > iColumun)
								{
									dataRow[iColumun++] = null;
								}
							}

							if (dataRow.Count() == 1024)
							{
								// Later rows get a fresh array of exactly columnNum slots, so this
								// trimming happens only for the first row.
								allDatas.Add(dataRow.Where((s, i) => i < columnNum).ToArray());
							}
							else
							{
								allDatas.Add(dataRow);
							}

							dataRow = new string[columnNum];
							iColumun = 0;

							sbData.Remove(0, sbData.Length);
						}
						else if (contentStart)
						{
							// For a custom column delimiter inside quotes, characters are read
							// ahead; if the buffered text equals the delimiter it is discarded,
							// otherwise it is replayed.
							if (columnDelimter != CultureInfo.InvariantCulture.TextInfo.ListSeparator)
							{
								for (int j = 0; j < columnDelimterLength - sbQuoteDistinguish.Length; j++)
								{
									var tmp = streamReader.Read();

									if (tmp == -1)
									{
										break;
									}

									sbQuoteDistinguish.Append((char)tmp);
								}

								// the first columnDelimiter was matched
								if (sbQuoteDistinguish.ToString() == columnDelimter)
								{
									// clear the second chars of columnDelimiter
									sbQuoteDistinguish.Clear();
								}
							}
						}
					}
				}
			}

			// Input ended inside quoted text; the current row is added unless the end-of-input
			// step already added it.
			if (contentStart)
			{
				// terminate the reading cos of a none closed quote sign is found out
				if (iColumun > 0 && !allDatas.Contains(dataRow))
				{
					if (columnNum == -1)
					{
						columnNum = iColumun;
					}
					else if (columnNum > iColumun)
					{
						while (columnNum > iColumun)
						{
							dataRow[iColumun++] = null;
						}
					}

					if (dataRow.Count() == 1024)
					{
						allDatas.Add(dataRow.Where((s, i) => i < iColumun).ToArray());
					}
					else
					{
						allDatas.Add(dataRow);
					}
				}

				var dataString = sbData.ToString();
				if (!string.IsNullOrEmpty(dataString))
				{
					// Leftover text loses every column delimiter and then one trailing line
					// delimiter.
					dataString = dataString.Replace(columnDelimter, "");
					if(CsvDataStringEndsWith(dataString,lineDelimiter))
					{
						dataString = dataString.Substring(0, dataString.Length - lineDelimiter.Length);
					}

					if (allDatas.Count >= 1)
					{
						var lastRow = allDatas[allDatas.Count - 1];
						lastRow[lastRow.Length] = dataString;
					}
					else
					{
						// With no rows parsed yet, the leftover text forms a one-cell row.
						allDatas.Add(new[] {dataString});
					}
				}
			}

			return allDatas;
		}

		/// <summary>
		/// 做判断Ends时，不可以使用string.Ends() 方法，会在ends为\r时，结果反馈出异常
		/// </summary>
		private static bool CsvDataStringEndsWith(string str, string ends)
		{
			// Compares characters from the end by exact char value; an empty ends gives true and
			// an ends longer than str gives false.
			if (str == null || ends == null)
			{

				throw new GcException(GcErrorCode.ParameterNullOrEmpty).AddInfo("ParameterNames", new[] { "str", "ends" });
			}
			if (ends.Length > str.Length)
			{
				return false;
			}
			var endsLenth = ends.Length-1;
			var strLenth = str.Length-1;
			while (endsLenth >= 0)
			{
				if (ends[endsLenth] != str[strLenth])
				{
					return false;
				}
				endsLenth--;
				strLenth--;
			}
			return true;
		}
	}
}
