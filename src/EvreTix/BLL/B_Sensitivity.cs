/*
 * Masks sensitive words from ZL_Sensitivity, reading the whole table on each call.
 */
using System;
using System.Data;
using EvreTix.SQLDAL;

namespace EvreTix.BLL
{
    /// <summary>敏感词(表ZL_Sensitivity)</summary>
    public class B_Sensitivity
    {
        /// <summary>把文本中的敏感词换成同样长度的*</summary>
        public string ProcessSen(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            foreach (DataRow dr in SqlHelper.ExecuteTable("SELECT keyname FROM ZL_Sensitivity").Rows)
            {
                string word = dr["keyname"].ToString();
                if (word != "")
                    text = text.Replace(word, new string('*', word.Length));
            }
            return text;
        }
    }
}
