/*
 * Converts diagnoses between the pipe-separated string form and Diagnosis lists, and searches the
 * sorted diagnosis list held by systemDmn.Instance. GetDiagnoses picks either a name-based or a
 * pinyin-based strategy, then runs four match passes through AddMatches. All passes append to one
 * shared result list, so earlier passes fill it first: exact hits rank ahead of prefix hits, then
 * substring hits, then looser ones. GetSimilarIndex scores an in-order character match, which the
 * last Chinese pass uses.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using RALTEVEX.Domain;
using RALTEVEX.Domain.WebService;

namespace RALTEVEX.Tools
{
    /// <summary>
    /// 诊断的字符串形式和检索。字符串形式与inquiryDmn.TentativeDiagnosisString相同: "名称:备注|名称"
    /// </summary>
    public class DiagnosisHelper
    {
        /// <summary>
        /// 每次检索最多返回的条数
        /// </summary>
        private const int maxCount = 20;
        /// <summary>
        /// Matches any run of CJK unified ideographs, so one such character anywhere in the keyword
        /// selects the name-based passes.
        /// </summary>
        private static Regex cn = new Regex("[\u4e00-\u9fa5]+");

        /// <summary>
        /// 解析"名称:备注|名称", 每项只取前两段(名称和备注)。null或空串返回空列表
        /// </summary>
        public static List<Diagnosis> GetDiagnosisesFromString(string str)
        {
            List<Diagnosis> lst = new List<Diagnosis>();
            if (string.IsNullOrEmpty(str))
            {
                return lst;
            }
            // Empty segments, as in "a||b", are skipped. A segment such as "a:b:c" yields name a
            // and remark b, and the third part is dropped.
            foreach (string s in str.Split('|'))
            {
                if (string.IsNullOrEmpty(s))
                {
                    continue;
                }
                string[] parts = s.Split(':');
                Diagnosis diag = new Diagnosis();
                diag.name = parts[0];
                diag.remark = parts.Length >= 2 ? parts[1] : "";
                lst.Add(diag);
            }
            return lst;
        }

        /// <summary>
        /// 显示用的诊断文字, 如"感冒(轻度),咳嗽"。null返回空串
        /// </summary>
        public static string GetDiagnosisesStringFromList(List<Diagnosis> list)
        {
            if (list == null)
            {
                return "";
            }
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < list.Count; i++)
            {
                sb.Append(list[i].name);
                if (!string.IsNullOrEmpty(list[i].remark))
                {
                    sb.Append("(" + list[i].remark + ")");
                }
                if (i < list.Count - 1)
                {
                    sb.Append(",");
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// 按输入字符顺序匹配: keyword的字符依次在text中出现的个数占keyword长度的比例(0到1)
        /// </summary>
        public static double GetSimilarIndex(string keyword, string text)
        {
            if (string.IsNullOrEmpty(keyword) || string.IsNullOrEmpty(text))
            {
                return 0;
            }
            int matched = 0;
            int pos = 0;
            // Each character is searched for only after the previous hit, and a miss leaves pos
            // unchanged. Example: keyword "abcd" in text "axbyd" matches a at 0 and b at 2, misses
            // c, then matches d at 4, giving 3/4 = 0.75.
            foreach (char c in keyword)
            {
                int idx = text.IndexOf(c, pos);
                if (idx >= 0)
                {
                    matched++;
                    pos = idx + 1;
                }
            }
            return (double)matched / keyword.Length;
        }

        /// <summary>
        /// 在本地诊断库(systemDmn.diagnosisSorted)中检索, 最多20条。含汉字时按名称: 全字, 前缀, 包含, 相似度不低于0.8;
        /// 否则按拼音首字母: 全字, 前缀, 包含, 再按全拼包含。编号不足4位的是分类, 不参与检索
        /// </summary>
        public List<Diagnosis> GetDiagnoses(string text)
        {
            List<Diagnosis> diagList = new List<Diagnosis>();
            List<Diagnosis> diags = systemDmn.Instance.diagnosisSorted;
            if (string.IsNullOrEmpty(text) || diags == null)
            {
                return diagList;
            }
            // Only the keyword is lowercased; names and pinyin are compared exactly as stored.
            string keyword = text.Trim().ToLower();
            if (cn.IsMatch(keyword))
            {
                AddMatches(diagList, diags, d => d.name, (s) => s == keyword);
                AddMatches(diagList, diags, d => d.name, (s) => s.StartsWith(keyword));
                // Position 0 is excluded because those entries were already taken by the prefix
                // pass.
                AddMatches(diagList, diags, d => d.name, (s) => s.IndexOf(keyword) > 0);
                AddMatches(diagList, diags, d => d.name, (s) => GetSimilarIndex(keyword, s) >= 0.8);
            }
            else
            {
                AddMatches(diagList, diags, d => d.pinyin, (s) => s == keyword);
                AddMatches(diagList, diags, d => d.pinyin, (s) => s.StartsWith(keyword));
                AddMatches(diagList, diags, d => d.pinyin, (s) => s.IndexOf(keyword) > 0);
                // Spaces are removed from the full spelling so that a keyword typed without spaces
                // can match. A null full spelling yields null, which AddMatches skips.
                AddMatches(diagList, diags, d => d.allspell?.Replace(" ", ""), (s) => s.IndexOf(keyword) >= 0);
            }
            return diagList;
        }

        private static void AddMatches(List<Diagnosis> diagList, List<Diagnosis> diags, Func<Diagnosis, string> field, Func<string, bool> match)
        {
            foreach (Diagnosis diag in diags)
            {
                // This is checked before each candidate, so the shared list never exceeds maxCount
                // across all passes, and later passes add nothing once it is full.
                if (diagList.Count >= maxCount)
                {
                    return;
                }
                string s = field(diag);
                // Contains stops an entry found by an earlier pass from being added a second time.
                if (s != null && diag.id != null && diag.id.Length > 3 && match(s) && !diagList.Contains(diag))
                {
                    diagList.Add(diag);
                }
            }
        }
    }
}
