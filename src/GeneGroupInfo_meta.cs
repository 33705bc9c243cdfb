/*
 * Holds one named, coloured gene group for a report: a selection flag, its gene IDs and its
 * values.
 */
using System.Collections.Generic;
using System.Windows.Media;

namespace ExcelAddIn1
{
    public class GeneGroupInfo_meta
    {
        public bool IsSelected { get; set; } = false;            // 선택여부
        public string GroupName { get; set; } = "New Group";     // 그룹명
        public List<string> GroupIDs { get; set; } = null;       // 그룹 유전자아이디 리스트
        public List<string> GroupValues { get; set; } = null;
        public System.Windows.Media.Color GroupColor { get; set; } = Colors.OrangeRed; // 리포트상의 그룹컬러

        public GeneGroupInfo_meta(string groupName, List<string> groupIds, System.Windows.Media.Color groupColor)
        {
            GroupName = groupName;
            GroupColor = groupColor;
            if (groupIds != null)
            {
                // The IDs are copied, so later changes to the caller's list do not reach the
                // group; a null argument leaves GroupIDs null.
                GroupIDs = new List<string>(groupIds);
            }
        }
    }
}
