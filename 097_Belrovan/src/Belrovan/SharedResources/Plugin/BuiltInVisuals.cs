/*
 * Holds a fixed table of 44 built-in visuals, each entry pairing a template code with a display
 * name and a resource identifier string. The table is built once, the first time the class is
 * used, and the code shown here never changes it. Because it is a list rather than a dictionary,
 * any lookup by template code or by resource id scans the tuples in order.
 */
using System.Collections.Generic;

namespace Belrovan.SharedResources.Plugin;

/// <summary>
/// A static holder with no instance state; the mapping below is its only member.
/// </summary>
internal static class BuiltInVisuals
{
    /// <summary>
    /// Template codes run from visual1 to visual44 in list order, so the entry at index i has the
    /// code visual(i+1): index 0 is visual1 and index 43 is visual44. Some resource ids are written
    /// in upper-case hex and others in lower-case, so matching one by ordinal string equality needs
    /// the exact casing stored here. The field cannot be reassigned, but the List behind it still
    /// accepts Add and Remove, and nothing in the type rejects a duplicate code.
    /// </summary>
    public static readonly IList<(string TemplateCode, string DisplayName, string BuiltInResource)> CNVisualMapping = new List<(string TemplateCode, string DisplayName, string BuiltInResource)>()
    {
        ("visual1", "3D倾斜旋转KPI", "3E9ADEE6-93A1-8E58-78B3-6797570F197B"),
        ("visual2", "3D四棱锥", "86C9898F-9D2C-5C4E-6CD9-70067F07CE39"),
        ("visual3", "3D旋转KPI", "8D5E58D2-2E37-4C14-B8DA-1E5F0ADF1915"),
        ("visual4", "3D旋转三棱锥", "AC6ACB26-2B6D-1357-1152-5A3CDE5CBC28"),
        ("visual5", "3D漏斗图", "0c906625-8f3a-41a4-a5a3-a91d321ce5b8"),
        ("visual6", "3D色阶地图", "65ce7fc7-8c3a-4055-be78-518bc1abff71"),
        ("visual7", "仪表盘", "4d830f95-3a13-49a3-822d-6349ea4edd99"),
        ("visual8", "动态数字", "07DE12F1-8CE9-C935-0FFB-6DC645C8D5BD"),
        ("visual9", "图片旋转2D", "97ac4852-0a47-43bc-984d-685d2394f33d"),
        ("visual10", "图片旋转3D", "ed317384-6c86-49c3-b7b1-5b05374e4271"),
        ("visual11", "圆环指示器", "5d5c2171-96d8-4889-b718-50797065c2bb"),
        ("visual12", "天气预报", "81297bfc-fa9c-4d9c-ab8e-c5e7ebe5f74e"),
        ("visual13", "对比条形图", "06793a19-1d04-49d0-98c9-68bf60f9e60a"),
        ("visual14", "帕累托图", "32597B75-5886-B73F-BCFA-20DB92B9400E"),
        ("visual15", "扩展饼图", "BF28FFE5-CC65-8368-C18A-1CE6B5186CAE"),
        ("visual16", "扩展折线图", "1CB5936C-2687-5A00-579E-D3E7E94B8343"),
        ("visual17", "扩展柱状图", "945C8659-AED0-4907-1876-92FAFAE9ADE6"),
        ("visual18", "水球图", "00fb936e-b1ee-49cf-bdc9-bdd79dda5946"),
        ("visual19", "流向地图", "c9f48f2d-92ac-42ad-a00a-b504f0d1e6a1"),
        ("visual20", "滚动文本", "6694d0a9-b365-4121-9412-4c06931a3394"),
        ("visual21", "瀑布图", "9cc307a4-108b-41ed-a308-613b75ce55cc"),
        ("visual22", "热力散点图", "F3E2E2CA-2291-B626-26A5-FCEFA51890F0"),
        ("visual23", "热力日历图", "BB516F71-B125-7F40-25E8-F0B834A68FFF"),
        ("visual24", "直方图", "39659C3F-C3A6-D833-6B6C-FEE5C67B8010"),
        ("visual25", "组合地图", "7AC7CEC0-5408-7C0D-2CAC-1D02FB5BA459"),
        ("visual26", "色阶地图", "5E1271B9-B04F-E30D-B91B-99868816BC0D"),
        ("visual27", "视频播放", "b4ca12d1-c3ac-4c58-bc89-c497793fcb4d"),
        ("visual28", "词云2D", "5cfe7102-98dd-44a6-8cac-fb9bc98bec28"),
        ("visual29", "词云3D", "4755afaf-53bc-4208-b402-63d2e63f2fbd"),
        ("visual30", "图片呼吸效果", "31055e14-8a3b-4ecd-bb7f-6a0436008572"),
        ("visual31", "日期时间", "b9e95b6b-8771-4d1c-a2cc-06d7e4a75c4c"),
        ("visual32", "动态标题", "7dfc27a8-ac41-489d-ad55-83945c3ea84e"),
        ("visual33", "KPI卡片图", "21e309d9-2bf2-48fd-8bbb-66e842aae028"),
        ("visual34", "关系图", "acec37ad-b3d1-413f-b382-16e94ed250a1"),
        ("visual35", "桑基图", "7167afc3-def5-4c08-beb3-54419a31ef5d"),
        ("visual36", "四象限分布图", "11cafd6c-fd18-4dd2-951a-09fd23cab1c8"),
        ("visual37", "图片轮播", "7b92353e-923f-4ff5-9cfb-ce6b4e88bc88"),
        ("visual38", "箱线图", "324c94f1-958a-4f31-b57a-ce0c87bc7bb8"),
        ("visual39", "组织结构图", "8a980da0-03e8-4a71-99d2-fb2d8ee25098"),
        ("visual40", "3D柱状地图", "851a61d5-5bb2-403b-b932-d696857b894d"),
        ("visual41", "里程碑图", "7f1c75d9-0094-4e07-a9df-b5ebf6d88198"),
        ("visual42", "嵌套饼图", "f350921d-5044-4d73-9252-025cc097ca67"),
        ("visual43", "组合饼图", "f7a23850-8a4a-411c-b645-39258cebece4"),
        ("visual44", "3D模型", "63f54d9b-80f8-47a8-8574-85fc21f55882")
    };
}
