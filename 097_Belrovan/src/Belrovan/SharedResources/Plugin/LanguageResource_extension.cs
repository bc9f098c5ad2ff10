/*
 * Converts a LanguageResource to and from CSV with CsvHelper. The first row is "key" followed by
 * one column per language, and each later row holds one key and its value in every language.
 * Writing goes to a stream the caller supplies, or to a new MemoryStream that Serialize rewinds to
 * position 0. Reading appends languages and values into the instance passed in and returns that
 * same instance. Both directions leave the caller's stream open.
 */
namespace Belrovan.SharedResources.Plugin
{
    using System.Collections.Generic;
    using System.IO;
    using System.Globalization;
    using CsvHelper;
    using System.Linq;
    using System;

    public static class LanguageResource_extension
    {
        public static Stream Serialize(this LanguageResource languageResource)
        {
            Stream stream = new MemoryStream();
            WriteStream(languageResource, stream);
            stream.Position = 0;
            return stream;
        }
        public static void WriteStream(this LanguageResource languageResource, Stream stream)
        {
            using (var streamWriter = new StreamWriter(stream, leaveOpen: true))
            using (var csvWriter = new CsvWriter(streamWriter, CultureInfo.InvariantCulture, leaveOpen: true))
            {
                var languages = languageResource.languagesList;
                var headers = languages.Select(item => item.Name).ToList();
                // Row keys come only from the first language, in its order. Keys present only in
                // other languages are not written, and an empty list writes just the "key" header.
                var rows = languages.Take(1).SelectMany(item => item.Values).Select(item => item.Key).ToList();
                csvWriter.WriteField("key");
                foreach (var header in headers)
                {
                    csvWriter.WriteField(header);
                }
                foreach (var key in rows)
                {
                    // NextRecord ends the previous line before each data row, so the header line
                    // is ended here and the last row has no line break after it.
                    csvWriter.NextRecord();
                    csvWriter.WriteField(key);
                    foreach (var language in headers)
                    {
                        // Each cell takes the first language with that name and its first value
                        // with that key. A missing key writes an empty field: en [a=Hi] and fr []
                        // give the row "a,Hi,".
                        var value = languages
                            .Where(item => item.Name.Equals(language))
                            .FirstOrDefault()
                            .Values.Where(item => item.Key.Equals(key))
                            .Select(item => item.Value)
                            .FirstOrDefault();
                        csvWriter.WriteField(value);
                    }
                }
                csvWriter.Flush();
            }
        }

        public static LanguageResource Deserialize(this LanguageResource languageResource, Stream stream)
        {
            using (var reader = new StreamReader(stream, leaveOpen: true))
            {
                languageResource = Deserialize(languageResource, reader);
                return languageResource;
            }
        }

        public static LanguageResource Deserialize(this LanguageResource languageResource, StreamReader reader)
        {
            bool isFirstRow = true;
            List<string> languageNames = new List<string>();
            using (var csv = new CsvReader(reader, CultureInfo.InvariantCulture, leaveOpen: true))
            {
                while (csv.Read())
                {
                    var record = csv.Parser.Record;
                    if (isFirstRow)
                    {
                        isFirstRow = false;
                        foreach (var item in record)
                        {
                            // "key" is skipped wherever it appears, but the values below are
                            // mapped from record[i] to languageNames[i - 1], which assumes "key"
                            // is the first column.
                            if (!item.Equals("key"))
                            {
                                Languages languages = new Languages();
                                languages.Name = item;
                                languages.Values = new List<LanguageValue>();
                                languageResource.languagesList.Add(languages);
                                //语言顺序
                                languageNames.Add(item);
                            }
                        }
                    }
                    else
                    {
                        string key = record[0];
                        // Trace: the header "key,en,fr" gives languageNames [en, fr], and the row
                        // "hi,Hello,Salut" adds hi=Hello to en and hi=Salut to fr. A row with more
                        // fields than the header sends languageNames[i - 1] out of range.
                        for (int i = 1; i < record.Length; i++)
                        {
                            LanguageValue languageValue = new LanguageValue();
                            languageValue.Key = key;
                            languageValue.Value = record[i];
                            var language = languageNames[i - 1];
                            // The name lookup uses FirstOrDefault, so if the instance already held
                            // a language with this name, the values go to that earlier entry.
                            languageResource.languagesList
                                .Where(item => item.Name.Equals(language))
                                .FirstOrDefault()
                                .Values
                                .Add(languageValue);
                        }
                    }
                }
                return languageResource;
            }
        }
    }
}
