/*
 * Static helpers that turn an int into a Roman numeral and test whether text parses as an integer,
 * float or double. The checks call the framework Parse method inside try/catch and treat any
 * exception as "not a number". The array helpers reuse IsIntergerPositive on each element. No
 * format provider is passed, so parsing follows the current culture.
 */
using System;
using System.Linq;
using System.Text;

namespace VelleNix.Common
{
    public class NumberUtility
    {
        /// <summary>
        /// Greedily subtracts values from largest to smallest. Each subtractive pair (CM, CD, XC,
        /// XL, IX, IV) needs only one if/else per decade because it can occur at most once. For
        /// example, 1994 gives M, then CM leaves 94, XC leaves 4 and IV leaves 0, producing
        /// MCMXCIV. Zero or negative input yields an empty string.
        /// </summary>
        public static string ChangeDecimalToRoman(int pDecimal)
        {
            StringBuilder romanizedValue = new StringBuilder();

            while (pDecimal >= 1000)
            {
                pDecimal -= 1000;
                romanizedValue.Append("M");
            }

            // After this branch less than 400 remains, so the loop below appends at most three C.
            if (pDecimal >= 900)
            {
                pDecimal -= 900;
                romanizedValue.Append("CM");
            }
            else if (pDecimal >= 500)
            {
                pDecimal -= 500;
                romanizedValue.Append("D");
            }
            else if (pDecimal >= 400)
            {
                pDecimal -= 400;
                romanizedValue.Append("CD");
            }

            while (pDecimal >= 100)
            {
                pDecimal -= 100;
                romanizedValue.Append("C");
            }

            if (pDecimal >= 90)
            {
                pDecimal -= 90;
                romanizedValue.Append("XC");
            }
            else if (pDecimal >= 50)
            {
                pDecimal -= 50;
                romanizedValue.Append("L");
            }
            else if (pDecimal >= 40)
            {
                pDecimal -= 40;
                romanizedValue.Append("XL");
            }

            while (pDecimal >= 10)
            {
                pDecimal -= 10;
                romanizedValue.Append("X");
            }

            if (pDecimal >= 9)
            {
                pDecimal -= 9;
                romanizedValue.Append("IX");
            }
            else if (pDecimal >= 5)
            {
                pDecimal -= 5;
                romanizedValue.Append("V");
            }
            else if (pDecimal >= 4)
            {
                pDecimal -= 4;
                romanizedValue.Append("IV");
            }

            while (pDecimal >= 1)
            {
                pDecimal -= 1;
                romanizedValue.Append("I");
            }

            return romanizedValue.ToString();
        }

        /// <summary>
        /// Removes commas and periods before parsing, so "1,234" passes and "12.5" passes as 125.
        /// </summary>
        public static bool IsInterger(string pInput)
        {
            string[] replaceString = { ",", "." };
            return IsInteger(pInput, replaceString);
        }

        /// <summary>
        /// Null returns false. Otherwise the object's ToString text is checked the same way.
        /// </summary>
        public static bool IsInterger(object pInput)
        {
            if (pInput == null)
                return false;
            string[] replaceString = { ",", "." };
            return IsInteger(pInput.ToString(), replaceString);
        }

        /// <summary>
        /// Removes every separator listed in pReplaceString, then reports whether int.Parse accepts
        /// what is left. It returns false for null or empty input, for values outside the int
        /// range, and for text that is empty after stripping.
        /// </summary>
        public static bool IsInteger(string pInput, string[] pReplaceString)
        {
            if (!string.IsNullOrEmpty(pInput))
            {
                foreach (string s in pReplaceString)
                {
                    pInput = pInput.Replace(s, string.Empty);
                }

                try
                {
                    int.Parse(pInput);
                    return true;
                }
                catch
                {
                }
            }

            return false;
        }

        /// <summary>
        /// Nothing is stripped here, so "1,000" fails the default integer parse. Zero counts as
        /// positive.
        /// </summary>
        public static bool IsIntergerPositive(string pInput)
        {
            if (!string.IsNullOrEmpty(pInput))
            {
                try
                {
                    int iValue = int.Parse(pInput);
                    if (iValue >= 0)
                    {
                        return true;
                    }
                }
                catch (Exception)
                {
                }
            }

            return false;
        }

        public static bool IsFloat(string pInput)
        {
            string[] replaceString = { ",", "." };
            return IsFloat(pInput, replaceString);
        }

        /// <summary>
        /// Same strip-then-parse approach as IsInteger, but using float.Parse. Because the decimal
        /// point is removed as well, "3.5" is read as 35.
        /// </summary>
        public static bool IsFloat(string pInput, string[] pReplaceString)
        {
            if (!string.IsNullOrEmpty(pInput))
            {
                try
                {
                    foreach (string s in pReplaceString)
                    {
                        pInput = pInput.Replace(s, string.Empty);
                    }

                    float.Parse(pInput);
                    return true;
                }
                catch
                {
                }
            }

            return false;
        }

        /// <summary>
        /// Returns false at the first element that is not a non-negative integer. An empty array
        /// returns true.
        /// </summary>
        public static bool isArrayNumberPositive(string[] pArray)
        {
            foreach (string s in pArray)
            {
                if (!IsIntergerPositive(s))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Unlike IsFloat, nothing is removed before double.Parse.
        /// </summary>
        public static bool IsDouble(string pInput)
        {
            if (!string.IsNullOrEmpty(pInput))
            {
                try
                {
                    double.Parse(pInput);
                    return true;
                }
                catch (Exception)
                {
                }
            }

            return false;
        }

        /// <summary>
        /// Uses a strict greater-than, so zero fails, unlike IsIntergerPositive. Separators are
        /// removed first, so "0.5" becomes "05" and passes as 5.
        /// </summary>
        public static bool IsFloatPositive(string pInput)
        {
            if (!string.IsNullOrEmpty(pInput))
            {
                try
                {
                    pInput = pInput.Replace(",", string.Empty).Replace(".", string.Empty);
                    float value = float.Parse(pInput);
                    if (value > 0)
                    {
                        return true;
                    }
                }
                catch (Exception)
                {
                }
            }

            return false;
        }

        /// <summary>
        /// Adds only the entries that pass IsIntergerPositive and skips the rest. For example,
        /// {"3", "-2", "x", "4"} gives 7.
        /// </summary>
        public static int GetTotalIntPositive(string[] pArrays)
        {
            int iTotal = 0;
            foreach (string s in pArrays)
            {
                if (IsIntergerPositive(s))
                {
                    iTotal += int.Parse(s);    
                }
            }

            return iTotal;
        }
    }
}
