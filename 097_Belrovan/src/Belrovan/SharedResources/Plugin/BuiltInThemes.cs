/*
 * Holds built-in report themes as static lookup tables: two dictionaries map a theme name to a
 * complete XML theme document, and two map the same names to GUID strings. The CN tables have 9
 * entries and the EN tables 12, and each name table has exactly the same key set as its ID table,
 * so a name found in one can be looked up in the other. Every document has a Colors section
 * (Dark1, Dark2, Light1, Light2, six accents, hyperlink colours and, in most entries, scrollbar
 * colours) and a Fonts section whose MajorFont and MinorFont each give Family, Style, Size and
 * Weight. Nothing here parses the XML; callers receive the raw text.
 */
using System.Collections.Generic;

namespace Belrovan.SharedResources.Plugin;

/// <summary>
/// All four fields are built once, in textual order, when the type is first touched, and none reads
/// another. A repeated key in any initializer makes Dictionary.Add throw during type
/// initialization, so the first access to any field fails with a TypeInitializationException.
/// static readonly only fixes the field reference: the dictionaries stay mutable, so an Add or
/// Remove anywhere in the assembly changes what every later caller sees. Lookups use the default
/// ordinal comparer, so "theme1" does not find "Theme1"; the indexer throws KeyNotFoundException
/// for an unknown name, while TryGetValue returns false.
/// </summary>
internal static class BuiltInThemes
{
    /// <summary>
    /// Each raw string literal drops the newline after its opening quotes and strips the
    /// indentation of its closing quotes from every line, so each value begins exactly with the XML
    /// declaration; XML parsers reject a declaration preceded by whitespace, so content lines must
    /// never be indented less than the closing quotes. Dark1 and Light1 are not always dark and
    /// light: Theme4 sets Dark1 to #f8f8f8 and Light1 to #0c1f4b, and 西湖夜色 equals 西湖春色 except that
    /// #f0f0f0 and #060606 trade places in Dark1 and Light1. Theme4, Theme1 and 004-深色 have no
    /// ScrollbarThumb or ScrollbarTrack, so readers must handle their absence.
    /// </summary>
    public static readonly Dictionary<string, string> CNThemes  = new Dictionary<string, string>
    {
        { "Theme4", """
                    <?xml version="1.0"?>
                    <Theme xmlns="http://www.datadynamics.com/sidewinder/theme">
                      <Colors>
                        <Dark1>#f8f8f8</Dark1>
                        <Dark2>#ffffff</Dark2>
                        <Light1>#0c1f4b</Light1>
                        <Light2>#262731</Light2>
                        <Accent1>#3afffc</Accent1>
                        <Accent2>#3bdef5</Accent2>
                        <Accent3>#02b7ff</Accent3>
                        <Accent4>#0253fe</Accent4>
                        <Accent5>#8e46ee</Accent5>
                        <Accent6>#7382f7</Accent6>
                        <Hyperlink>#1251ff</Hyperlink>
                        <HyperlinkFollowed>#5c74d6</HyperlinkFollowed>
                      </Colors>
                      <Fonts>
                        <MajorFont>
                          <Family>微软雅黑</Family>
                          <Style>Normal</Style>
                          <Size>14pt</Size>
                          <Weight>Normal</Weight>
                        </MajorFont>
                        <MinorFont>
                          <Family>微软雅黑</Family>
                          <Style>Normal</Style>
                          <Size>10pt</Size>
                          <Weight>Normal</Weight>
                        </MinorFont>
                      </Fonts>
                    </Theme>
                    """ },
        { "西湖夜色", """
                 <?xml version="1.0"?>
                 <Theme xmlns="http://www.datadynamics.com/sidewinder/theme">
                   <Colors>
                     <Dark1>#f0f0f0</Dark1>
                     <Dark2>#f0f0f0</Dark2>
                     <Light1>#060606</Light1>
                     <Light2>#778495</Light2>
                     <Accent1>#509dea</Accent1>
                     <Accent2>#08bc9b</Accent2>
                     <Accent3>#8c7df2</Accent3>
                     <Accent4>#f5ba1a</Accent4>
                     <Accent5>#fe6c43</Accent5>
                     <Accent6>#f84d4d</Accent6>
                     <Hyperlink>#4472c4</Hyperlink>
                     <HyperlinkFollowed>#bfbfbf</HyperlinkFollowed>
                     <ScrollbarThumb>#242424</ScrollbarThumb>
                     <ScrollbarTrack>#666666</ScrollbarTrack>
                   </Colors>
                   <Fonts>
                     <MajorFont>
                       <Family>微软雅黑</Family>
                       <Style>Normal</Style>
                       <Size>12pt</Size>
                       <Weight>Normal</Weight>
                     </MajorFont>
                     <MinorFont>
                       <Family>微软雅黑</Family>
                       <Style>Normal</Style>
                       <Size>10pt</Size>
                       <Weight>Normal</Weight>
                     </MinorFont>
                   </Fonts>
                 </Theme>
                 """},
        { "深蓝炫动", """
                  <?xml version="1.0"?>
                  <Theme xmlns="http://www.datadynamics.com/sidewinder/theme">
                    <Colors>
                      <Dark1>#ffffff</Dark1>
                      <Dark2>#ffd348</Dark2>
                      <Light1>#05092e</Light1>
                      <Light2>#05092e</Light2>
                      <Accent1>#5edfff</Accent1>
                      <Accent2>#ffd348</Accent2>
                      <Accent3>#47f4c6</Accent3>
                      <Accent4>#66a3ff</Accent4>
                      <Accent5>#f38044</Accent5>
                      <Accent6>#8484ee</Accent6>
                      <Hyperlink>#38a8f2</Hyperlink>
                      <HyperlinkFollowed>#92d4ff</HyperlinkFollowed>
                      <ScrollbarThumb>#303E56</ScrollbarThumb>
                      <ScrollbarTrack>#677184</ScrollbarTrack>
                    </Colors>
                    <Fonts>
                      <MajorFont>
                        <Family>微软雅黑</Family>
                        <Style>Normal</Style>
                        <Size>14pt</Size>
                        <Weight>Normal</Weight>
                      </MajorFont>
                      <MinorFont>
                        <Family>微软雅黑</Family>
                        <Style>Normal</Style>
                        <Size>10pt</Size>
                        <Weight>Normal</Weight>
                      </MinorFont>
                    </Fonts>
                  </Theme>
                  """},
        { "Theme3", """
                    <?xml version="1.0"?>
                    <Theme xmlns="http://www.datadynamics.com/sidewinder/theme">
                      <Colors>
                        <Dark1>#0c1d3b</Dark1>
                        <Dark2>#262731</Dark2>
                        <Light1>#f8f8f8</Light1>
                        <Light2>#ffffff</Light2>
                        <Accent1>#5bd2b3</Accent1>
                        <Accent2>#96d62b</Accent2>
                        <Accent3>#5948b3</Accent3>
                        <Accent4>#0684ca</Accent4>
                        <Accent5>#fc8915</Accent5>
                        <Accent6>#ffcd10</Accent6>
                        <Hyperlink>#1251ff</Hyperlink>
                        <HyperlinkFollowed>#5c74d6</HyperlinkFollowed>
                        <ScrollbarThumb>#CFCFCF</ScrollbarThumb>
                        <ScrollbarTrack>#E3E3E3</ScrollbarTrack>
                      </Colors>
                      <Fonts>
                        <MajorFont>
                          <Family>微软雅黑</Family>
                          <Style>Normal</Style>
                          <Size>14pt</Size>
                          <Weight>Normal</Weight>
                        </MajorFont>
                        <MinorFont>
                          <Family>微软雅黑</Family>
                          <Style>Normal</Style>
                          <Size>10pt</Size>
                          <Weight>Normal</Weight>
                        </MinorFont>
                      </Fonts>
                    </Theme>
                    """ },
        { "西湖春色", """
                  <?xml version="1.0"?>
                  <Theme xmlns="http://www.datadynamics.com/sidewinder/theme">
                    <Colors>
                      <Dark1>#060606</Dark1>
                      <Dark2>#f0f0f0</Dark2>
                      <Light1>#f0f0f0</Light1>
                      <Light2>#778495</Light2>
                      <Accent1>#509dea</Accent1>
                      <Accent2>#08bc9b</Accent2>
                      <Accent3>#8c7df2</Accent3>
                      <Accent4>#f5ba1a</Accent4>
                      <Accent5>#fe6c43</Accent5>
                      <Accent6>#f84d4d</Accent6>
                      <Hyperlink>#4472c4</Hyperlink>
                      <HyperlinkFollowed>#bfbfbf</HyperlinkFollowed>
                      <ScrollbarThumb>#242424</ScrollbarThumb>
                      <ScrollbarTrack>#666666</ScrollbarTrack>
                    </Colors>
                    <Fonts>
                      <MajorFont>
                        <Family>微软雅黑</Family>
                        <Style>Normal</Style>
                        <Size>12pt</Size>
                        <Weight>Normal</Weight>
                      </MajorFont>
                      <MinorFont>
                        <Family>微软雅黑</Family>
                        <Style>Normal</Style>
                        <Size>10pt</Size>
                        <Weight>Normal</Weight>
                      </MinorFont>
                    </Fonts>
                  </Theme>
                  """},
        { "Theme5", """
                    <?xml version="1.0"?>
                    <Theme xmlns="http://www.datadynamics.com/sidewinder/theme">
                      <Colors>
                        <Dark1>#f8f8f8</Dark1>
                        <Dark2>#ffffff</Dark2>
                        <Light1>#131a50</Light1>
                        <Light2>#262731</Light2>
                        <Accent1>#17d4ff</Accent1>
                        <Accent2>#ff60d4</Accent2>
                        <Accent3>#fea260</Accent3>
                        <Accent4>#0297fb</Accent4>
                        <Accent5>#0bdad0</Accent5>
                        <Accent6>#9473f7</Accent6>
                        <Hyperlink>#1251ff</Hyperlink>
                        <HyperlinkFollowed>#5c74d6</HyperlinkFollowed>
                        <ScrollbarThumb>#303E56</ScrollbarThumb>
                        <ScrollbarTrack>#677184</ScrollbarTrack>
                      </Colors>
                      <Fonts>
                        <MajorFont>
                          <Family>微软雅黑</Family>
                          <Style>Normal</Style>
                          <Size>14pt</Size>
                          <Weight>Normal</Weight>
                        </MajorFont>
                        <MinorFont>
                          <Family>微软雅黑</Family>
                          <Style>Normal</Style>
                          <Size>10pt</Size>
                          <Weight>Normal</Weight>
                        </MinorFont>
                      </Fonts>
                    </Theme>
                    """ },
        { "Theme2", """
                    <?xml version="1.0"?>
                    <Theme xmlns="http://www.datadynamics.com/sidewinder/theme">
                      <Colors>
                        <Dark1>#1e1e37</Dark1>
                        <Dark2>#1a1b1f</Dark2>
                        <Light1>#f8f8f8</Light1>
                        <Light2>#ffffff</Light2>
                        <Accent1>#9f74fb</Accent1>
                        <Accent2>#02d3fd</Accent2>
                        <Accent3>#fea25f</Accent3>
                        <Accent4>#6581fb</Accent4>
                        <Accent5>#4cd584</Accent5>
                        <Accent6>#fd6fb7</Accent6>
                        <Hyperlink>#2b9de9</Hyperlink>
                        <HyperlinkFollowed>#358ab6</HyperlinkFollowed>
                        <ScrollbarThumb>#CFCFCF</ScrollbarThumb>
                        <ScrollbarTrack>#E3E3E3</ScrollbarTrack>
                      </Colors>
                      <Fonts>
                        <MajorFont>
                          <Family>微软雅黑</Family>
                          <Style>Normal</Style>
                          <Size>14pt</Size>
                          <Weight>Normal</Weight>
                        </MajorFont>
                        <MinorFont>
                          <Family>微软雅黑</Family>
                          <Style>Normal</Style>
                          <Size>10pt</Size>
                          <Weight>Normal</Weight>
                        </MinorFont>
                      </Fonts>
                    </Theme>
                    """ },
        { "Theme1", """
                    <?xml version="1.0"?>
                    <Theme xmlns="http://www.datadynamics.com/sidewinder/theme">
                      <Colors>
                        <Dark1>#ffffff</Dark1>
                        <Dark2>#f8f8f8</Dark2>
                        <Light1>#1e1e37</Light1>
                        <Light2>#1a1b1f</Light2>
                        <Accent1>#1eebeb</Accent1>
                        <Accent2>#1eb4f8</Accent2>
                        <Accent3>#ffbf70</Accent3>
                        <Accent4>#fd7192</Accent4>
                        <Accent5>#4670ff</Accent5>
                        <Accent6>#fa52e7</Accent6>
                        <Hyperlink>#2b9de9</Hyperlink>
                        <HyperlinkFollowed>#358ab6</HyperlinkFollowed>
                      </Colors>
                      <Fonts>
                        <MajorFont>
                          <Family>微软雅黑</Family>
                          <Style>Normal</Style>
                          <Size>14pt</Size>
                          <Weight>Normal</Weight>
                        </MajorFont>
                        <MinorFont>
                          <Family>微软雅黑</Family>
                          <Style>Normal</Style>
                          <Size>10pt</Size>
                          <Weight>Normal</Weight>
                        </MinorFont>
                      </Fonts>
                    </Theme>
                    """ },
        { "004-深色", """
                    <?xml version="1.0"?>
                    <Theme xmlns="http://www.datadynamics.com/sidewinder/theme">
                      <Colors>
                        <Dark1>#f8f8f8</Dark1>
                        <Dark2>#f8f8f8</Dark2>
                        <Light1>#1b2638</Light1>
                        <Light2>#675E47</Light2>
                        <Accent1>#44C6C9</Accent1>
                        <Accent2>#4AA3DD</Accent2>
                        <Accent3>#82BA4D</Accent3>
                        <Accent4>#FFB437</Accent4>
                        <Accent5>#ED4B79</Accent5>
                        <Accent6>#9371BD</Accent6>
                        <Hyperlink>#D25814</Hyperlink>
                        <HyperlinkFollowed>#849A0A</HyperlinkFollowed>
                      </Colors>
                      <Fonts>
                        <MajorFont>
                          <Family>微软雅黑</Family>
                          <Style>Normal</Style>
                          <Size>12pt</Size>
                          <Weight>Normal</Weight>
                        </MajorFont>
                        <MinorFont>
                          <Family>微软雅黑</Family>
                          <Style>Normal</Style>
                          <Size>10pt</Size>
                          <Weight>Normal</Weight>
                        </MinorFont>
                      </Fonts>
                    </Theme>
                    """ }
    };
	/// <summary>
	/// Every entry here includes ScrollbarThumb #CFCFCF and ScrollbarTrack #E3E3E3, unlike the CN
	/// table. Hex digits mix upper and lower case across entries (Crisp uses #e6e6e6, Casual
	/// #E6E6E6), so colour values should be compared case-insensitively or normalised first. Each
	/// MajorFont is Bold and each MinorFont Normal; Active is the only entry with a different minor
	/// family and an 11pt major size, the rest use 10pt for both. The space in "&lt;Colors &gt;"
	/// and the tab after Active's Colors tag are whitespace allowed in XML and change nothing once
	/// parsed.
	/// </summary>
	public static readonly Dictionary<string, string> ENThemes  = new Dictionary<string, string>
    {
        {"Active",
            """
            <?xml version="1.0"?>
            <Theme xmlns="http://www.datadynamics.com/sidewinder/theme">
              <Colors>	
                <Dark1>#000000</Dark1>
                <Dark2>#1F497D</Dark2>
                <Light1>#FFFFFF</Light1>
                <Light2>#EEECE1</Light2>
                <Accent1>#4F81BD</Accent1>
                <Accent2>#C0504D</Accent2>
                <Accent3>#9BBB59</Accent3>
                <Accent4>#8064A2</Accent4>
                <Accent5>#4BACC6</Accent5>
                <Accent6>#F79646</Accent6>
                <Hyperlink>#0000FF</Hyperlink>
                <HyperlinkFollowed>#800080</HyperlinkFollowed>
                <ScrollbarThumb>#CFCFCF</ScrollbarThumb>
                <ScrollbarTrack>#E3E3E3</ScrollbarTrack>
              </Colors>
              <Fonts>
                <MajorFont>
                  <Family>Arial</Family>
                  <Style>Normal</Style>
                  <Size>11pt</Size>
                  <Weight>Bold</Weight>
                </MajorFont>
                <MinorFont>
                  <Family>Times New Roman</Family>
                  <Style>Normal</Style>
                  <Size>10pt</Size>
                  <Weight>Normal</Weight>
                </MinorFont>
              </Fonts>
            </Theme>
            """
        },
        {
            "Casual",
            """
            <?xml version="1.0"?>
            <Theme xmlns="http://www.datadynamics.com/sidewinder/theme">
              <Colors >
                <Dark1>#333333</Dark1>
                <Dark2>#E6E6E6</Dark2>
                <Light1>#F2F2F2</Light1>
                <Light2>#FFFFFF</Light2>
                <Accent1>#B6D1D6</Accent1>
                <Accent2>#F7ECBC</Accent2>
                <Accent3>#EBD554</Accent3>
                <Accent4>#5DA1AC</Accent4>
                <Accent5>#DF8545</Accent5>
                <Accent6>#EDBC90</Accent6>
                <Hyperlink>#5B79AE</Hyperlink>
                <HyperlinkFollowed>#8A5BAE</HyperlinkFollowed>
                <ScrollbarThumb>#CFCFCF</ScrollbarThumb>
                <ScrollbarTrack>#E3E3E3</ScrollbarTrack>
              </Colors>
              <Fonts >
                <MajorFont>
                  <Family>Arial</Family>
                  <Style>Normal</Style>
                  <Size>10pt</Size>
                  <Weight>Bold</Weight>
                </MajorFont>
                <MinorFont>
                  <Family>Arial</Family>
                  <Style>Normal</Style>
                  <Size>10pt</Size>
                  <Weight>Normal</Weight>
                </MinorFont>
              </Fonts>
            </Theme>
            """
        },
        {
            "Cheerful",
            """
            <?xml version="1.0"?>
            <Theme xmlns="http://www.datadynamics.com/sidewinder/theme">
              <Colors >
                <Dark1>#474747</Dark1>
                <Dark2>#F5F5F5</Dark2>
                <Light1>#F2F3F4</Light1>
                <Light2>#FFFFFF</Light2>
                <Accent1>#F4811F</Accent1>
                <Accent2>#CBC6A7</Accent2>
                <Accent3>#5D6879</Accent3>
                <Accent4>#85C240</Accent4>
                <Accent5>#40C2BD</Accent5>
                <Accent6>#487EDB</Accent6>
                <Hyperlink>#487EDB</Hyperlink>
                <HyperlinkFollowed>#C548DB</HyperlinkFollowed>
                <ScrollbarThumb>#CFCFCF</ScrollbarThumb>
                <ScrollbarTrack>#E3E3E3</ScrollbarTrack>
              </Colors>
              <Fonts >
                <MajorFont>
                  <Family>Arial</Family>
                  <Style>Normal</Style>
                  <Size>10pt</Size>
                  <Weight>Bold</Weight>
                </MajorFont>
                <MinorFont>
                  <Family>Arial</Family>
                  <Style>Normal</Style>
                  <Size>10pt</Size>
                  <Weight>Normal</Weight>
                </MinorFont>
              </Fonts>
            </Theme>
            """

        },
        {
            "Coral",
            """
            <?xml version="1.0"?>
            <Theme xmlns="http://www.datadynamics.com/sidewinder/theme">
              <Colors >
                <Dark1>#333333</Dark1>
                <Dark2>#E6E6E6</Dark2>
                <Light1>#F2F2F2</Light1>
                <Light2>#FFFFFF</Light2>
                <Accent1>#84D0E0</Accent1>
                <Accent2>#F48256</Accent2>
                <Accent3>#E8A6CA</Accent3>
                <Accent4>#95C68B</Accent4>
                <Accent5>#BA8452</Accent5>
                <Accent6>#AB95C2</Accent6>
                <Hyperlink>#3B98DF</Hyperlink>
                <HyperlinkFollowed>#A75BDE</HyperlinkFollowed>
                <ScrollbarThumb>#CFCFCF</ScrollbarThumb>
                <ScrollbarTrack>#E3E3E3</ScrollbarTrack>
              </Colors>
              <Fonts >
                <MajorFont>
                  <Family>Arial</Family>
                  <Style>Normal</Style>
                  <Size>10pt</Size>
                  <Weight>Bold</Weight>
                </MajorFont>
                <MinorFont>
                  <Family>Arial</Family>
                  <Style>Normal</Style>
                  <Size>10pt</Size>
                  <Weight>Normal</Weight>
                </MinorFont>
              </Fonts>
            </Theme>
            """

        },
        {
            "Crisp",
            """
            <?xml version="1.0"?>
            <Theme xmlns="http://www.datadynamics.com/sidewinder/theme">
              <Colors>
                <Dark1>#333333</Dark1>
                <Dark2>#e6e6e6</Dark2>
                <Light1>#ededed</Light1>
                <Light2>#ffffff</Light2>
                <Accent1>#0072c6</Accent1>
                <Accent2>#24a7d4</Accent2>
                <Accent3>#dfdbac</Accent3>
                <Accent4>#a6d400</Accent4>
                <Accent5>#ded03c</Accent5>
                <Accent6>#d45200</Accent6>
                <Hyperlink>#0072c6</Hyperlink>
                <HyperlinkFollowed>#9e00c6</HyperlinkFollowed>
                <ScrollbarThumb>#CFCFCF</ScrollbarThumb>
                <ScrollbarTrack>#E3E3E3</ScrollbarTrack>
              </Colors>
              <Fonts>
                <MajorFont>
                  <Family>Arial</Family>
                  <Style>Normal</Style>
                  <Size>10pt</Size>
                  <Weight>Bold</Weight>
                </MajorFont>
                <MinorFont>
                  <Family>Arial</Family>
                  <Style>Normal</Style>
                  <Size>10pt</Size>
                  <Weight>Normal</Weight>
                </MinorFont>
              </Fonts>
            </Theme>
            """
        },
        {
            "High Contrast",
            """
            <?xml version="1.0"?>
            <Theme xmlns="http://www.datadynamics.com/sidewinder/theme">
              <Colors >
                <Dark1>#000000</Dark1>
                <Dark2>#F2F2F2</Dark2>
                <Light1>#F2F2F2</Light1>
                <Light2>#FFFFFF</Light2>
                <Accent1>#0093AD</Accent1>
                <Accent2>#AC1F23</Accent2>
                <Accent3>#72B4C1</Accent3>
                <Accent4>#10AD4B</Accent4>
                <Accent5>#F0A32F</Accent5>
                <Accent6>#EBE096</Accent6>
                <Hyperlink>#005EFF</Hyperlink>
                <HyperlinkFollowed>#D800FF</HyperlinkFollowed>
                <ScrollbarThumb>#CFCFCF</ScrollbarThumb>
                <ScrollbarTrack>#E3E3E3</ScrollbarTrack>
              </Colors>
              <Fonts >
                <MajorFont>
                  <Family>Arial</Family>
                  <Style>Normal</Style>
                  <Size>10pt</Size>
                  <Weight>Bold</Weight>
                </MajorFont>
                <MinorFont>
                  <Family>Arial</Family>
                  <Style>Normal</Style>
                  <Size>10pt</Size>
                  <Weight>Normal</Weight>
                </MinorFont>
              </Fonts>
            </Theme>
            """

        },
        {
            "Material",
            """
            <?xml version="1.0"?>
            <Theme xmlns="http://www.datadynamics.com/sidewinder/theme">
              <Colors >
                <Dark1>#333333</Dark1>
                <Dark2>#E6E6E6</Dark2>
                <Light1>#F2F2F2</Light1>
                <Light2>#FFFFFF</Light2>
                <Accent1>#EA1861</Accent1>
                <Accent2>#6934B4</Accent2>
                <Accent3>#0AA7F1</Accent3>
                <Accent4>#009689</Accent4>
                <Accent5>#FFC22B</Accent5>
                <Accent6>#FF5724</Accent6>
                <Hyperlink>#3949AB</Hyperlink>
                <HyperlinkFollowed>#6934B4</HyperlinkFollowed>
                <ScrollbarThumb>#CFCFCF</ScrollbarThumb>
                <ScrollbarTrack>#E3E3E3</ScrollbarTrack>
              </Colors>
              <Fonts >
                <MajorFont>
                  <Family>Arial</Family>
                  <Style>Normal</Style>
                  <Size>10pt</Size>
                  <Weight>Bold</Weight>
                </MajorFont>
                <MinorFont>
                  <Family>Arial</Family>
                  <Style>Normal</Style>
                  <Size>10pt</Size>
                  <Weight>Normal</Weight>
                </MinorFont>
              </Fonts>
            </Theme>
            """

        },
        {
            "Muted",
            """
            <?xml version="1.0"?>
            <Theme xmlns="http://www.datadynamics.com/sidewinder/theme">
              <Colors >
                <Dark1>#333333</Dark1>
                <Dark2>#e6e6e6</Dark2>
                <Light1>#f2f3f5</Light1>
                <Light2>#ffffff</Light2>
                <Accent1>#828da5</Accent1>
                <Accent2>#bbb5a4</Accent2>
                <Accent3>#a891a7</Accent3>
                <Accent4>#7a8f8c</Accent4>
                <Accent5>#8f95ab</Accent5>
                <Accent6>#afb397</Accent6>
                <Hyperlink>#828da5</Hyperlink>
                <HyperlinkFollowed>#a891a7</HyperlinkFollowed>
                <ScrollbarThumb>#CFCFCF</ScrollbarThumb>
                <ScrollbarTrack>#E3E3E3</ScrollbarTrack>
              </Colors>
              <Fonts >
                <MajorFont>
                  <Family>Arial</Family>
                  <Style>Normal</Style>
                  <Size>10pt</Size>
                  <Weight>Bold</Weight>
                </MajorFont>
                <MinorFont>
                  <Family>Arial</Family>
                  <Style>Normal</Style>
                  <Size>10pt</Size>
                  <Weight>Normal</Weight>
                </MinorFont>
              </Fonts>
            </Theme>
            """
        },
        {
            "Organic",
            """
            <?xml version="1.0"?>
            <Theme xmlns="http://www.datadynamics.com/sidewinder/theme">
              <Colors >
                <Dark1>#333333</Dark1>
                <Dark2>#E6E6E6</Dark2>
                <Light1>#F2F2F2</Light1>
                <Light2>#FFFFFF</Light2>
                <Accent1>#6A5D4A</Accent1>
                <Accent2>#61BBD8</Accent2>
                <Accent3>#90AB3C</Accent3>
                <Accent4>#C5B399</Accent4>
                <Accent5>#8FC4C1</Accent5>
                <Accent6>#9B88C0</Accent6>
                <Hyperlink>#61BBD8</Hyperlink>
                <HyperlinkFollowed>#6F67DD</HyperlinkFollowed>
                <ScrollbarThumb>#CFCFCF</ScrollbarThumb>
                <ScrollbarTrack>#E3E3E3</ScrollbarTrack>
              </Colors>
              <Fonts >
                <MajorFont>
                  <Family>Arial</Family>
                  <Style>Normal</Style>
                  <Size>10pt</Size>
                  <Weight>Bold</Weight>
                </MajorFont>
                <MinorFont>
                  <Family>Arial</Family>
                  <Style>Normal</Style>
                  <Size>10pt</Size>
                  <Weight>Normal</Weight>
                </MinorFont>
              </Fonts>
            </Theme>
            """
        },
        {
            "Utility",
            """
            <?xml version="1.0"?>
            <Theme xmlns="http://www.datadynamics.com/sidewinder/theme">
              <Colors >
                <Dark1>#333333</Dark1>
                <Dark2>#E6E6E6</Dark2>
                <Light1>#F2F2F2</Light1>
                <Light2>#FFFFFF</Light2>
                <Accent1>#88BDE6</Accent1>
                <Accent2>#FBB258</Accent2>
                <Accent3>#90CD97</Accent3>
                <Accent4>#F6AAC9</Accent4>
                <Accent5>#BFA554</Accent5>
                <Accent6>#EDDD46</Accent6>
                <Hyperlink>#1440D0</Hyperlink>
                <HyperlinkFollowed>#7514D0</HyperlinkFollowed>
                <ScrollbarThumb>#CFCFCF</ScrollbarThumb>
                <ScrollbarTrack>#E3E3E3</ScrollbarTrack>
              </Colors>
              <Fonts >
                <MajorFont>
                  <Family>Arial</Family>
                  <Style>Normal</Style>
                  <Size>10pt</Size>
                  <Weight>Bold</Weight>
                </MajorFont>
                <MinorFont>
                  <Family>Arial</Family>
                  <Style>Normal</Style>
                  <Size>10pt</Size>
                  <Weight>Normal</Weight>
                </MinorFont>
              </Fonts>
            </Theme>
            """
        },
        {
            "Vibrant",
            """
            <?xml version="1.0"?>
            <Theme xmlns="http://www.datadynamics.com/sidewinder/theme">
              <Colors >
                <Dark1>#333333</Dark1>
                <Dark2>#E6E6E6</Dark2>
                <Light1>#F2F2F2</Light1>
                <Light2>#FFFFFF</Light2>
                <Accent1>#0D4B88</Accent1>
                <Accent2>#CF3F3A</Accent2>
                <Accent3>#FF9300</Accent3>
                <Accent4>#643F8B</Accent4>
                <Accent5>#3784CB</Accent5>
                <Accent6>#9DC420</Accent6>
                <Hyperlink>#3784CB</Hyperlink>
                <HyperlinkFollowed>#643F8B</HyperlinkFollowed>
                <ScrollbarThumb>#CFCFCF</ScrollbarThumb>
                <ScrollbarTrack>#E3E3E3</ScrollbarTrack>
              </Colors>
              <Fonts >
                <MajorFont>
                  <Family>Arial</Family>
                  <Style>Normal</Style>
                  <Size>10pt</Size>
                  <Weight>Bold</Weight>
                </MajorFont>
                <MinorFont>
                  <Family>Arial</Family>
                  <Style>Normal</Style>
                  <Size>10pt</Size>
                  <Weight>Normal</Weight>
                </MinorFont>
              </Fonts>
            </Theme>
            """
        },
        {
            "Warm",
            """
            <?xml version="1.0"?>
            <Theme xmlns="http://www.datadynamics.com/sidewinder/theme">
              <Colors >
                <Dark1>#333333</Dark1>
                <Dark2>#e6e6e6</Dark2>
                <Light1>#F5F2F0</Light1>
                <Light2>#ffffff</Light2>
                <Accent1>#672D2C</Accent1>
                <Accent2>#8C796F</Accent2>
                <Accent3>#BDA478</Accent3>
                <Accent4>#80778E</Accent4>
                <Accent5>#798F8B</Accent5>
                <Accent6>#5B662C</Accent6>
                <Hyperlink>#2C3467</Hyperlink>
                <HyperlinkFollowed>#672C57</HyperlinkFollowed>
                <ScrollbarThumb>#CFCFCF</ScrollbarThumb>
                <ScrollbarTrack>#E3E3E3</ScrollbarTrack>
              </Colors>
              <Fonts >
                <MajorFont>
                  <Family>Arial</Family>
                  <Style>Normal</Style>
                  <Size>10pt</Size>
                  <Weight>Bold</Weight>
                </MajorFont>
                <MinorFont>
                  <Family>Arial</Family>
                  <Style>Normal</Style>
                  <Size>10pt</Size>
                  <Weight>Normal</Weight>
                </MinorFont>
              </Fonts>
            </Theme>
            """
        }
    };

	/// <summary>
	/// Declared as IDictionary rather than Dictionary, so callers see only the interface members,
	/// though the object behind it is still a mutable Dictionary. Its keys are the nine CNThemes
	/// names, listed in a different order; Dictionary enumeration order is not a contract, so
	/// pairing a name with its document and its ID must go through the key, never by position. Each
	/// value is a string in the standard 8-4-4-4-12 GUID form that Guid.Parse accepts, and no value
	/// repeats here or in ENThemesId.
	/// </summary>
	public static readonly IDictionary<string, string> CNThemesId  = new Dictionary<string, string>
	{
	    { "西湖夜色", "6cbfce1f-40ee-4b80-b01d-691e417ab0f5" },
		{ "004-深色", "c5963d33-7143-4414-86fb-afa12b6603f1" },
        { "深蓝炫动", "76c9340b-eace-4202-a00c-00e8696b1aa2" },
        { "西湖春色", "750e3280-6e7e-4952-8575-12a7b7aa8898" },
        { "Theme1", "c43c70c4-60ee-4452-99cd-75585d983190" },
        { "Theme2", "c8d0cecb-6453-4ed6-9314-53f0caed71cb" },
        { "Theme3", "92a993e9-afdd-4459-9fcc-114fa18a10c1" },
        { "Theme4", "ce125aa7-b1ff-4f29-aa5d-8cc8b39b9ff9" },
        { "Theme5", "36770916-ce66-47c0-98cc-8f64aef67247" },
    };
	/// <summary>
	/// Holds the twelve ENThemes names, in the same order, each mapped to its own GUID-format
	/// string. A theme added to ENThemes needs a matching entry here under the identical key, with
	/// the same case and spacing ("High Contrast" includes its space), or an ID lookup by that name
	/// throws KeyNotFoundException.
	/// </summary>
	public static readonly Dictionary<string, string> ENThemesId  = new Dictionary<string, string>
    {
        { "Active", "a59a0c2e-0f3c-4bc6-9cc5-acf18738035a" },
        { "Casual", "d898988e-af3f-4e9b-beb0-016c388d4ce8" },
        { "Cheerful", "42a7a5c0-e72c-440b-980b-c99f1fbc62f4" },
        { "Coral", "c8a5ddae-1a0a-4bf0-8394-b2bacffd3d73" },
        { "Crisp", "76525861-9147-4104-8d1b-a7f9a4d87536" },
        { "High Contrast", "ea5b3889-ab99-4a78-8cb6-4591f06e968e" },
        { "Material", "b9ff269c-beea-48de-b114-eb40ef5ef57a" },
        { "Muted", "e3ca1d37-64ef-48fb-ac41-c239f610d402" },
        { "Organic", "92ad73a5-40e3-4931-925a-0eba831dd1af" },
        { "Utility", "3e541c60-197e-400d-bb42-25b9cf6fe2e3" },
        { "Vibrant", "01f0f9ab-e9dc-4d90-b312-b6a195bcd4f3" },
        { "Warm", "bb1157d1-7378-4f3a-a856-de0e144e6095" },
    };
}
