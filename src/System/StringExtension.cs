/*
 * Extension helpers for strings: they cut out text between two markers, strip line breaks, split
 * by regex, remove tax-office words from names and turn Unix timestamps into local DateTime
 * values. Each method works alone with no shared state.
 */
using System;
using System.Text.RegularExpressions;

namespace System 
{
    public static class StringExtension
    {
        /// <summary>
        /// 截取字符串
        /// </summary>
        /// <param name="str">当前字符串</param>
        /// <param name="tou">开始字符串</param>
        /// <param name="wei">结束字符串</param>
        /// <returns></returns>
        public static string Substring(this string str, string tou, string wei, int start = 0)
        {
            int beginIndex = start;
            if (!string.IsNullOrEmpty(tou))
            {
                // The head marker is searched from start, and the result begins just after it. For
                // example, with "a[b]c", "[" and "]", beginIndex becomes 1 + 1 = 2, the tail is
                // found at 3, and Substring(2, 1) gives "b". A missing marker gives "".
                beginIndex = str.IndexOf(tou, beginIndex);
                if (beginIndex < 0)
                {
                    return "";
                }
                beginIndex += tou.Length;
            }
            int endIndex = str.Length;//没有定义尾部位置  就移到字符串 末尾
            if (!string.IsNullOrEmpty(wei))
            {
                // The tail is searched only after the head, so a tail that appears before the head
                // is ignored.
                endIndex = str.IndexOf(wei, beginIndex);
                if (endIndex < 0)
                {
                    return "";
                }
            }

            return str.Substring(beginIndex, endIndex - beginIndex);
        }

        /// <summary>
        /// 去头部尾部所有回车换行和trim
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string TrimEnter(this string str)
        {
            if (!string.IsNullOrWhiteSpace(str))
            {
                // Trim removes the outer whitespace first. The Replace calls then remove every \r
                // and \n, including inner ones, so "a\r\nb" becomes "ab". Null or whitespace-only
                // input is returned as it is.
                str = str.Trim();
                str = str.Replace("\r", "");
                str = str.Replace("\n", "");
            }
            return str;
        }


        /// <summary>
        /// 将字符串 按照正则分割成集合->(P D A2$%AAsd)
        /// </summary>
        /// <param name="str">需要分割的字符串</param>
        /// <param name="pattern">匹配模式</param>
        /// <returns></returns>
        public static string[] Split(this string str, string pattern)
        {

            return Regex.Split(str, pattern);

        }

        //常见开头地址转字符串
        public static string jing_hua(this string str)
        {
            if (String.IsNullOrEmpty(str))
                return str;
            // Order matters: "电子税务局" is removed before "税务局", or "电子" would be left behind, and
            // the lone "局" goes after all longer phrases that contain it.
            return str.Replace("国税", "").Replace("地税", "").Replace("电子税务局", "").Replace("税务局", "").Replace("税局", "").Replace("个税", "").Replace("国家税务", "").Replace("总局", "").Replace("局", "").Replace("综合服务平台", "平台");
        }

        /// <summary>
        /// 时间戳转换为DateTime
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns> 
        public static DateTime to_DateTime(this string str)
        {
            // long.Parse throws on non-numeric input. A 10-character string counts as seconds, and
            // any other length, such as 13 digits, counts as milliseconds.
            long timeStamp = long.Parse(str);
            
            if (str.Length == 10)
            {
                // The epoch is converted to local time first, so the result is in local time.
                DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
                return startTime.AddSeconds(timeStamp);
            }
            else
            {
                DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
                return startTime.AddMilliseconds(timeStamp);
            }
        }


   


    }




}
