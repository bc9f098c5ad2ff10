/*
 * Finds a font's family name, either from a file downloaded from a URL or from bytes passed in
 * with their extension. Both entry points choose a path by the file type. TTF, OTF, WOFF and WOFF2
 * data goes to the GrapeCity Font reader. SVG data is loaded as XML, and the id of a font element
 * under defs is returned. The web paths share one helper that buffers the whole response in memory
 * before parsing, and unrecognized types give an empty string.
 */
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Xml;
using GrapeCity.Documents.Text;

namespace Belrovan.FontReaderUtil
{
    /// <summary>
    /// フォントファイル読み取りクラス
    /// </summary>
    public class FontReader
    {
        /// <summary>
        /// Webからフォントファイルのコンテンツをもとにフォントファミリー名を取得する
        /// </summary>
        /// <param name="url">フォントへのURL</param>
        /// <returns>フォントファミリー名</returns>
        public static async Task<string> GetFontNameWebAsync(string url)
        {
            // ttfファイルやotfファイル
            if (url.EndsWith(".ttf") || url.EndsWith(".otf") || url.EndsWith(".woff") || url.EndsWith(".woff2"))
            {
                // The URL is the only input here, so the download and the parse both happen inside
                // the helper.
                var fontFamilyName = await GetFontNameOnWebAsync(url);
                return fontFamilyName;
            }
            else if (url.EndsWith(".svg"))
            {
                var fontFamilyName = await GetSvgFontNameOnWebAsync(url);
                return fontFamilyName;
            }
            // EndsWith checks the raw URL, which is case-sensitive and includes any query string,
            // so "a.TTF" or "a.ttf?v=1" lands here.
            return "";
        }

        /// <summary>
        /// フォントファイルのコンテンツをもとにフォントファミリー名を取得する
        /// </summary>
        /// <param name="byt">フォントファイルを配列化したもの</param>
        /// <param name="fileExt">フォントファイルの拡張子</param>
        /// <returns>フォントファミリー名</returns>
        public static string GetFontName(byte[] byt, string fileExt)
        {
            // Unlike the URL check, the extension is expected without a leading dot and is matched
            // case-sensitively, so ".ttf" or "TTF" returns an empty string.
            if (fileExt == "ttf" || fileExt == "otf" || fileExt == "woff" || fileExt == "woff2")
            {
                return GetFontName(byt);
            }
            else if (fileExt == "svg")
            {
                return GetSvgFontName(byt);
            }
            return "";
        }



        #region TTF

        /// <summary>
        /// 指定したURLのフォントファイルのバイトデータを取得する
        /// </summary>
        /// <param name="url">フォントファイルの保存されたURL</param>
        /// <returns>フォントファイルのバイトデータ</returns>
        private static async Task<byte[]> GetFontFileOnWebAsync(string url)
        {
            HttpWebRequest webreq = (HttpWebRequest)WebRequest.Create(url);
            WebResponse webres = await webreq.GetResponseAsync();
            using Stream stream = webres.GetResponseStream();
            using MemoryStream ms = new MemoryStream();
            // The loop reads in 1024-byte chunks and writes only the bytes actually read. For a
            // 2500-byte body it writes 1024, 1024 and 452 bytes, and the fourth read returns 0,
            // which ends the loop.
            int read_size = 0;
            do
            {
                byte[] bytes = new byte[1024];
                read_size = stream.Read(bytes, 0, 1024);
                ms.Write(bytes, 0, read_size);
            } while (stream.CanRead && read_size > 0);
            // The result holds the whole response body, which both the font parser and the SVG
            // parser need in full.
            return ms.ToArray();
        }

        /// <summary>
        /// ttfファイル・otfファイルの中身からフォントファミリー名を取得します。
        /// </summary>
        /// <param name="filebyte">フォントファイルを配列化したもの</param>
        /// <returns>フォントファミリー名</returns>
        private static string GetFontName(byte[] filebyte)
        {
            //フォントファイルを読み込むとフォントファミリー名が取得できる
            var font = Font.FromArray(filebyte, false);
            return font.FontFamilyName;
        }

        /// <summary>
        /// Webからフォントファイルのバイトデータをもとにフォントファミリー名を取得する
        /// </summary>
        /// <param name="url">フォントファイルのURL</param>
        /// <returns>フォントファミリー名</returns>
        private static async Task<string> GetFontNameOnWebAsync(string url)
        {
            var filebyte = await GetFontFileOnWebAsync(url);
            var fontFamilyName = GetFontName(filebyte);
            return fontFamilyName;
        }

        #endregion

        #region SVG

        /// <summary>
        /// svgファイルからフォントファミリー名を取得します
        /// </summary>
        /// <param name="byt">フォントファイルを配列化したもの</param>
        /// <returns>フォントファミリー名</returns>
        private static string GetSvgFontName(byte[] byt)
        {
            using (var ms = new MemoryStream(byt))
            {
                var xmlDoc = new XmlDocument();
                // With no resolver, DTDs and other external resources referenced by the SVG are
                // not fetched while loading.
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(ms);
                return ParsingSvgFontName(xmlDoc);
            }
        }

        /// <summary>
        /// Svgフォントファイルからフォントファミリー名を取得します
        /// </summary>
        /// <param name="fileName">フォントファイルのURL</param>
        /// <returns>フォントファミリー名</returns>
        private static async Task<string> GetSvgFontNameOnWebAsync(string fileName)
        {
            var byt = await GetFontFileOnWebAsync(fileName);
            return GetSvgFontName(byt);
        }

        /// <summary>
        /// svgファイルからフォントファミリー名を取得する
        /// </summary>
        /// <param name="xmlDoc">svgドキュメント</param>
        /// <returns>フォントファミリー名</returns>
        private static string ParsingSvgFontName(XmlDocument xmlDoc)
        {
            // Namespaceを復元する（名前を解決するnamespaceの場所を提供するクラス）
            var mgr = new XmlNamespaceManager(xmlDoc.NameTable);
            mgr.AddNamespace("ns", "http://www.w3.org/2000/svg");
            // The "ns" prefix is bound to the SVG namespace because SVG elements usually sit in a
            // default namespace, and an unprefixed XPath "//svg" would not match them. The first
            // svg element in document order is used.
            XmlNode svgNodes = xmlDoc.SelectSingleNode("//ns:svg", mgr);

            // 指定したパスから子ノードを取得(svg>defs)
            XmlNodeList svgNodelist = svgNodes.ChildNodes;
            // Children are matched by qualified Name, so a prefixed "svg:defs" or "svg:font" is
            // not recognized.
            foreach (XmlNode chNode in svgNodelist)
            {
                // defsノードがある場合
                if (chNode.Name == "defs")
                {
                    var defsNodes = chNode.ChildNodes;
                    foreach (XmlNode defsNode in defsNodes)
                    {
                        // The type test skips text, whitespace and comment nodes inside defs.
                        if (defsNode is XmlElement fontElement && fontElement.Name == "font")
                        {
                            // GetAttribute returns an empty string when there is no id, so a font
                            // without one yields "" rather than moving on to the next font.
                            var fontNodeId = fontElement.GetAttribute("id").ToString();
                            return fontNodeId;
                        }
                    }
                }
            }
            // This is reached when no defs child contains a font element.
            return "";
        }

        #endregion
    }
}
