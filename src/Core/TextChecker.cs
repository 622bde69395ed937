/*
 * Static checks for Japanese text input. Two methods look for disallowed characters: one encodes
 * each character to Shift-JIS and tests its byte codes against fixed ranges, and the other
 * searches for a fixed list of strings. The rest match a character class or a format with a regex.
 * Return values differ: IncludeXmlProhibitionCharacter returns true when a bad character is found,
 * while the others return true when the input passes. Every regex-based method accepts an empty
 * string, and every method throws on null because each reads st first.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace SigsamConsole.Core
{
    public static class TextChecker
    {
        public static string message;

        /// <summary>
        /// XMLの禁則文字が存在するかチェックするメソッド
        /// ※ AuthData属性情報（行政機関等登録パス文字列）以外で使用
        /// </summary>
        /// <param name="st">チェック対象の文字列</param>
        /// <returns>true or false</returns>
        public static bool IncludeXmlProhibitionCharacter(string st)
        {

            // This value stays false. It is returned only when every character passes, so an empty
            // string also gives false.
            bool result = false;
            // Each char is encoded to Shift-JIS on its own. A single byte from 0xA1 to 0xDF, a
            // code in the ranges below, or more than two bytes all return true at once.
            System.Text.Encoding enc = System.Text.Encoding.GetEncoding("shift-jis");

            // Every character examined is echoed to the console before it is tested.
            foreach (Char a in st)
            {

                //コードを表示
                Console.WriteLine(a);

                //バイト配列に収める
                Byte[] b = enc.GetBytes(a.ToString());

                //半角---------------------------------

                //半角は１バイトなので
                if (b.Length == 1 && b[0] > 0xa0 && b[0] < 0xe0)
                {
                    //禁則文字が見つかった場合は返す
                    return true;
                }

                //全角---------------------------------

                //全角は２バイト
                if (b.Length == 2)
                {
                    //全角のシフトJISコードを得る
                    string code = Convert.ToString(b[0], 16) + Convert.ToString(b[1], 16);
                    //シフトJISコードを10進数に直す
                    int code2 = Convert.ToInt32(code, 16);

                    // The two bytes are joined as hex text and parsed back, which gives
                    // lead*256+trail. For example, bytes 0x83,0x9F give 0x839F, which falls inside
                    // this open range and returns true. 0x839E itself does not.
                    if (code2 > 0x839e && code2 < 0x889f)
                    {
                        //禁則文字が見つかった場合返す
                        return true;
                    }

                    // Every two-byte code from 0xEAA4 upward also counts as disallowed.
                    if (code2 >= 0xeaa4)
                    {
                        //禁則文字が見つかった場合返す
                        return true;
                    }

                }

                //２バイトを超えるデータはエラー扱いで返す
                if (b.Length > 2)
                {
                    //禁則文字が見つかった場合は返す
                    return true;
                }
            }
            return result;
        }

        /// <summary>
        /// ファイル名禁則文字列存在チェックメソッド
        /// ※ AuthData属性情報（行政機関等登録パス文字列）以外で使用
        /// </summary>
        /// <param name="st">チェック対象の文字列</param>
        /// <returns>true or false</returns>
        public static bool ValidFileNameProhibitionCharacter(string st)
        {
            // Entries are whole strings matched anywhere in st. Both the half-width and the
            // full-width space are listed, so any space fails the check.
            string[] kinsoku_list = {
                "－",   // －:全角ハイフン
                "―",   // ―:全角横棒
                "∥",   // 2本の平行線
                "～",   // ～:全角チルダ
                "￠",  // 全角セント
                "￡",  // 全角ポンド
                "￢",  // 全角否定記号
                "<", ">",
                "#", "%", "”",
                "{", "}",
                "|", "¥", "^", "[", "]", "`",
                " ", // 半角スペース
                "　" // 全角スペース
            };

            // ファイル名[file_name]文字列の禁則文字チェック
            foreach (var str in kinsoku_list)
            {
                // Here true means valid: the first listed string found in st ends the scan with
                // false.
                if (st.IndexOf(str) >= 0)
                {
                    return false;
                }
            }
            // Empty input contains none of the entries, so it passes.
            return true;
        }

        /// <summary>
        /// 全角文字存在しているか判定します
        /// </summary>
        /// <param name="st">確認したい文字列</param>
        public static bool Zenkaku(string st)
        {
            System.Text.Encoding enc = System.Text.Encoding.GetEncoding("shift-jis");

            //空ではないか
            if (st.Length == 0)
            {
                // An empty string counts as passing.
                return true;
            }

            //全角スペースだけはありえないようなので
            Regex r = new Regex("　");
            // A full-width space anywhere rejects the whole string before the per-character scan.
            Match m = r.Match(st);
            if (m.Success)
            {
                return false;
            }

            foreach (Char c in st)
            {
                //バイト配列に変換
                Byte[] b = enc.GetBytes(c.ToString());

                //半角？
                if (b.Length != 2)
                {
                    // Any char whose Shift-JIS form is not exactly two bytes, such as an ASCII
                    // letter, rejects the string.
                    return false;
                }

                if (b.Length == 2)
                {
                    //全角のシフトJISコードを得る
                    String code = Convert.ToString(b[0], 16) + Convert.ToString(b[1], 16);
                    //シフトJISコードを10進数に直す
                    int code2 = Convert.ToInt32(code, 16);

                    // The code is built as in IncludeXmlProhibitionCharacter. Codes strictly
                    // between 0x839E and 0x889F move straight to the next character.
                    if (code2 > 0x839e && code2 < 0x889f)
                    {
                        //黙って次へ
                        continue;
                    }

                    if (code2 >= 0xeaa4)
                    {
                        // A code of 0xEAA4 or higher rejects the string. For example, bytes
                        // 0xEA,0xA4 give 0xEAA4 here.
                        return false;
                    }
                }
            }

            // Every character encoded to two bytes with a code below 0xEAA4.
            return true;
        }

        /// <summary>
        /// ひらがな
        /// </summary>
        /// <param name="st">文字列</param>
        public static bool Hiragana(string st)
        {
            //空白
            if (st.Length == 0)
            {
                return true;
            }

            // The whole string must consist of characters from ぁ through ん or the full-width
            // hyphen －. A single other character fails the match.
            Regex r = new Regex("^[ぁ-ん－]+$");
            Match m = r.Match(st);

            //マッチしてたらtrue
            if (m.Success)
            {
                return true;
            }

            return false;

        }

        /// <summary>
        /// 全角カタカナ
        /// </summary>
        /// <param name="st">文字列</param>
        public static bool ZenkakuKatakana(string st)
        {
            //空白
            if (st.Length == 0)
            {
                return true;
            }

            // The same rule as Hiragana, with the range running from ァ through ヴ plus －.
            Regex r = new Regex("^[ァ-ヴ－]+$");
            Match m = r.Match(st);

            //マッチしてたらtrue
            if (m.Success)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 半角数字
        /// </summary>
        /// <param name="st">数字を含む文字列</param>
        public static bool HankakuNumber(string st)
        {
            //空白
            if (st.Length == 0)
            {
                return true;
            }

            // [0-9] covers ASCII digits only, so full-width digits fail. $ also matches before a
            // final newline, so "123\n" passes.
            Regex r = new Regex("^[0-9]+$");
            Match m = r.Match(st);

            //マッチしてたらtrue
            if (m.Success)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// メールアドレス
        /// </summary>
        /// <param name="st">文字列</param>
        public static bool ValidEmailAddress(string st)
        {
            //空白
            if (st.Length == 0)
            {
                return true;
            }

            // The whole string must be the address; the final domain label must be 2 to 4 letters.
            Regex r = new Regex(@"^[A-Z0-9._%+-]+@[A-Z0-9.-]+\.[A-Z]{2,4}$",
            RegexOptions.IgnoreCase);
            Match m = r.Match(st);

            //マッチしてたらtrue
            if (m.Success)
            {
                return true;
            }

            return false;

        }

        /// <summary>
        /// 電話番号
        /// </summary>
        /// <param name="st">文字列</param>
        public static bool ValidPhoneNumber(string st)
        {
            //空白
            if (st.Length == 0)
            {
                return true;
            }

            // The whole string must be a number such as 03-1234-5678.
            Regex rNum = new Regex(@"^\d{2,4}-\d{2,4}-\d{4}$");
            // \d here also matches non-ASCII Unicode digits, such as full-width ones. A number
            // written without hyphens, like 0312345678, fails.
            Match mNum = rNum.Match(st);

            //マッチしてたらtrue
            if (mNum.Success)
            {
                return true;
            }

            return false;

        }

        /// <summary>
        /// 郵便番号
        /// </summary>
        /// <param name="st">文字列</param>
        public static bool ValidZip(string st)
        {
            //空白
            if (st.Length == 0)
            {
                return true;
            }

            // \A and \z anchor the true start and end of the string, and ECMAScript limits \d to
            // 0-9, so only the form 123-4567 passes.
            Regex r = new Regex(@"\A\d\d\d-\d\d\d\d\z", RegexOptions.ECMAScript);
            Match m = r.Match(st);

            //マッチしてたらtrue
            if (m.Success)
            {
                return true;
            }

            return false;

        }
    }
}
