/*
 * Static helpers, plus one instance method, that reshape strings for web pages: URL slugs, tab and
 * newline padding, emptied XML replies, UK postcode spacing, re-reading mis-decoded UTF-8 text,
 * Roman numerals, and paging. All three paging methods that count pages use the same rule: the
 * ceiling of the item total over items per page, worked in decimal so a partial page counts. The
 * paging link lists are "kind:number" strings, such as "middle:5", given in first, previous,
 * middle, next, last order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace _m
{
    public class _Strings
    {
        public string createSEOTitle(string m_strText)
        {
            // Function will create proper SEO Title
            m_strText = System.Text.RegularExpressions.Regex.Replace(m_strText, "[^\\w]", "-");
            // Each non-word character became its own dash, so "Tea & Cake!" is now "Tea---Cake-".
            // One Replace pass turns "---" into "--", so the loop repeats until no pair remains.
            do
            {
                m_strText = m_strText.Replace("--", "-");
            }
            while (m_strText.Contains("--"));

            // After collapsing, at most one dash is left at each end. "Tea-Cake-" ends as
            // "tea-cake", and input made only of symbols becomes "".
            if (m_strText.EndsWith("-")) m_strText = m_strText.Substring(0, m_strText.Length - 1);
            if (m_strText.StartsWith("-")) m_strText = m_strText.Substring(1, m_strText.Length - 1);

            return m_strText.ToLower();
        }

        public static string NL()
        {
            return Environment.NewLine;
        }
        public static string Tab(int count)
        {
            string str = "";
            // A count of zero or less returns "".
            for (int i = 0; i < count; i++)
            {
                str += "\t";
            }
            return str;
        }

       public static string FirstCapital(string str)
        {
            // This follows the current culture's casing rules, and it leaves words that are wholly
            // upper case as they are.
            return System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(str);
        }
       public static string MakeEmptyXml(string xml)
       {
           string strXml = xml.Replace("<items></items>", "");
           strXml = strXml.Replace("<items/>", "");

           // Any reply holding an error element counts as empty. Empty items elements are removed
           // first, so a reply holding only those also ends as "".
           if (strXml.Contains("<error>") && strXml.Contains("</error>"))
           {
               strXml = "";
           }
           return strXml.Trim();
       }
       public static string UkPostcode(string str)
       {
           if (str.Length > 3)
           {
               // This puts a space before the last three characters, so "SW1A1AA" becomes "SW1A
               // 1AA". Strings of three characters or fewer come back unchanged.
               str = str.Substring(0, str.Length - 3) + " " + str.Substring(str.Length - 3, 3);
           }
           return str;
       }

     

        public static string ValidSEO(string str)
        {
            return str.Replace("&amp;", "&");
        }
       public static string RemoveSpecialChar(string str)
        {
            return System.Text.RegularExpressions.Regex.Replace(str, @"[^0-9a-zA-Z]+", "");
        }

       public static int SlashCount(string url)
       {
           // Split gives one more piece than there are separators, so "/a/b" yields 3 pieces and a
           // count of 2.
           return url.Split('/').Length - 1;
       }
       public static bool HasDot(string url)
       {
           if (url.Contains(".")) return true;
           else return false;
       }


       public static string UTF8(string data)
       {
           string generatedUTF8 = string.Empty;



           // The characters are written out with Encoding.Default and read back as UTF-8. The
           // converted text is kept only if every byte sequence decoded cleanly. Any U+FFFD
           // replacement character means the bytes were not valid UTF-8, and the input is returned
           // instead.
           byte[] b = Encoding.Default.GetBytes(data);
           string _utf8 = System.Text.Encoding.UTF8.GetString(b);
           if (!_utf8.Contains("�"))
           {
               generatedUTF8 = _utf8;
           }
           else
           {
               generatedUTF8 = data;
           }

           return generatedUTF8;
       }


       public static string ToRoman(int number)
       {
           if ((number < 0) || (number > 3999)) throw new ArgumentOutOfRangeException("insert value betwheen 1 and 3999");
           // Zero yields "", which also ends the recursion. For example, 1994 becomes M + CM + XC
           // + IV, which is "MCMXCIV".
           if (number < 1) return string.Empty;
           if (number >= 1000) return "M" + ToRoman(number - 1000);
           if (number >= 900) return "CM" + ToRoman(number - 900);
           if (number >= 500) return "D" + ToRoman(number - 500);
           if (number >= 400) return "CD" + ToRoman(number - 400);
           if (number >= 100) return "C" + ToRoman(number - 100);
           if (number >= 90) return "XC" + ToRoman(number - 90);
           if (number >= 50) return "L" + ToRoman(number - 50);
           if (number >= 40) return "XL" + ToRoman(number - 40);
           if (number >= 10) return "X" + ToRoman(number - 10);
           if (number >= 9) return "IX" + ToRoman(number - 9);
           if (number >= 5) return "V" + ToRoman(number - 5);
           if (number >= 4) return "IV" + ToRoman(number - 4);
           if (number >= 1) return "I" + ToRoman(number - 1);
           throw new ArgumentOutOfRangeException("something bad happened");
       }
       public static List<string> PagingLinksAll(int _totalCount, int _noOfRecordPerPage, int _pageno, int _horizontalIndex)
       {
           int totalCount = _totalCount;
           int recPerPage = _noOfRecordPerPage;
           int horizontalIndex = _horizontalIndex;
           int pageno = _pageno;

           List<string> links = new List<string>();
           List<string> firstLinks = new List<string>();
           List<string> middleLinks = new List<string>();
           List<string> lastLinks = new List<string>();

           // Zero records gives a page count of 0. Zero records per page makes the decimal
           // division throw DivideByZeroException.
           int pageCount = Convert.ToInt32(Math.Ceiling(Convert.ToDecimal(totalCount) / recPerPage));
           // A page past the end, such as an old link after items were removed, gets the last
           // page's links.
           if (pageno > pageCount)
               pageno = pageCount;


           int minPageNo = 1;

           // With 100 records, 10 per page and a window of 5, page 7 gives first:1, previous:4,
           // middle:5 to 9 and next:10. Page 1 skips this block and gives middle:1 to 5, next:6
           // and last:10.
           if (pageno > (horizontalIndex - 2))
           {
               if (pageno > 4)
               {
                   firstLinks.Add("first:" + 1.ToString());
               }
               // Centres the window two pages before the current one: page 7 starts the window at
               // 5, and the previous link points to 4. A window that starts at page 1 has no
               // previous link.
               minPageNo = pageno - 2;
               if (minPageNo > 1)
               {
                   firstLinks.Add("previous:" + (minPageNo - 1).ToString());
               }

           }

           bool isLast = false;
           for (int i = minPageNo; i < minPageNo + horizontalIndex; i++)
           {
               if (i > 0 && i <= pageCount)
               {
                   middleLinks.Add("middle:" + i.ToString());
                   // This marks that the final page already sits inside the window, so no next or
                   // last link is added.
                   if (i == pageCount && totalCount > recPerPage)
                   {
                       isLast = true;
                   }
               }


           }

           if (!isLast && totalCount > recPerPage)
           {

               // Next points one past the last middle page shown, not one past the current page.
               int nextNo = Convert.ToInt32(middleLinks[middleLinks.Count - 1].Split(':')[1]) + 1;
               lastLinks.Add("next:" + nextNo.ToString());
               // A last link appears only when the current page is more than three pages from the
               // end.
               if (pageno < pageCount-3)
               {
                   lastLinks.Add("last:" + pageCount.ToString());
               }
           }



           foreach (string str in firstLinks)
           {
               links.Add(str);
           }
           foreach (string str in middleLinks)
           {
               links.Add(str);
           }
           foreach (string str in lastLinks)
           {
               links.Add(str);
           }
           return links;
       }

       public static List<string> PagingLinksNP(int _totalCount, int _noOfRecordPerPage, int _pageno)
       {
           int pageCount = Convert.ToInt32(Math.Ceiling(Convert.ToDecimal(_totalCount) / _noOfRecordPerPage));
           List<string> links = new List<string>();
          

           // Pages from 1 to one before the last get a next link, and pages above 1 also get a
           // previous link.
           if (_pageno < pageCount && _pageno > 0)
           {
               if (_pageno== 1)
               {
                   links.Add("next:" + (_pageno + 1).ToString());
                   
               }
               else
               {
                   links.Add("previous:" + (_pageno - 1).ToString());
                   links.Add("next:" + (_pageno + 1).ToString());
               }
             
           }
           else
           {
               // The last page gets only a previous link, unless it is page 1. A single page of
               // results therefore gets no links.
               if (_pageno != 1)
               {
                links.Add("previous:" + (_pageno - 1).ToString());
               }
           }

           return links;
         
       }

       public static int TotalPageCount(int _totalitemCount, int _noOfRecordPerPage)
       {
          
             // With 25 items and 10 per page, 2.5 rounds up to 3.
             return Convert.ToInt32(Math.Ceiling(Convert.ToDecimal(_totalitemCount) / _noOfRecordPerPage));

       }


       public static string pagingSummary(int _totalCount, int _noOfRecordPerPage, int _pageno)
       {
           string str_result = "{0}-{1} out of " + _totalCount;
           // Page 3 with 10 per page over 25 items gives a start of 21 and an end of 30. The end
           // is clamped to 25, giving "21-25 out of 25".
           int start = ((_pageno * _noOfRecordPerPage) - _noOfRecordPerPage) + 1;
           int end = (_pageno * _noOfRecordPerPage);


           if (end > _totalCount)
               end = _totalCount;

           str_result = string.Format(str_result, start, end);
           return str_result;
       }
    }
}
