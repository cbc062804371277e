/*
 * Screens text typed into NGUI inputs. An edit containing an emoji-like character or a square
 * bracket is rejected by returning the last accepted value, and the single-line variant then
 * strips CR and LF. SetupInputForSingleLine hooks this into an input's onChange and keeps the last
 * accepted value in a closure.
 */
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// ユーザー入力値のフィルター.
/// </summary>
public static class UserInputFilter
{
    /// <summary>
    /// 絵文字パターン.
    /// </summary>
    private const string ETC_PATTERN = "[⌚-⌛]|[⏩-⏬]|[⏰-⏳]|[⛎]|[✀-➿]|[〰]";

    /// <summary>
    /// BBコードのスタック用.
    /// </summary>
    private static readonly char[] BB_CODE_CHARACTERS = new char[] { '[', ']' };

    /// <summary>
    /// フィルターをかける（名前）.
    /// </summary>
    /// <param name="currentValue">フィルターをかける前の表示値.</param>
    /// <param name="nameInputValue">ユーザー入力値.※onChangeから取得.</param>
    /// <returns>フィルターをかけた後の表示値.</returns>
    public static string FilterForName(string currentValue, string nameInputValue)
    {
        // Emojiを含むかチェック.
        string result = nameInputValue;
        // ContainsEmoji passes the value to Regex.IsMatch, which throws on null, so nameInputValue
        // must not be null.
        bool containsEmoji = ContainsEmoji(nameInputValue);
        bool containsBbCode = ContainsBbCode(nameInputValue);
        if (containsEmoji || containsBbCode)
        {
            // A rejected edit is undone as a whole: typing a bracket after Taro returns Taro.
            result = currentValue;
        }

        return result;
    }

    /// <summary>
    /// フィルターをかける（シングルライン）.
    /// </summary>
    /// <param name="currentValue">フィルターをかける前の表示値.</param>
    /// <param name="chatInputValue">ユーザー入力値.※onChangeから取得.</param>
    /// <returns>フィルターをかけた後の表示値.</returns>
    public static string FilterForSingleLine(string currentValue, string chatInputValue)
    {
        // Filtering runs first, then CR and LF are removed from whichever value won, so ab, CR,
        // LF, cd gives abcd.
        return TrimCRAndLF(UserInputFilter.FilterForName(currentValue, chatInputValue));
    }

    /// <summary>
    /// BBコードが含まれるのかチェック.
    /// </summary>
    /// <returns>BBコードが含まれるかどうか.</returns>
    /// <param name="input">入力値.</param>
    private static bool ContainsBbCode(string input)
    {
        // Any square bracket counts, whether or not it forms a tag.
        return 0 <= input.IndexOfAny(BB_CODE_CHARACTERS);
    }

    /// <summary>
    /// 絵文字or特殊文字が含まれるのか正規表現でチェック.
    /// </summary>
    /// <returns>絵文字or特殊文字が含まれるかどうか.</returns>
    /// <param name="input">入力値.</param>
    private static bool ContainsEmoji(string input)
    {
        var regex = new Regex(ETC_PATTERN);
        // Besides the fixed ranges, any combining mark (M), other symbol (So) or private use
        // character (Co) rejects the input.
        if (regex.IsMatch(input) || Regex.IsMatch(input, @"\p{M}|\p{So}|\p{Co}"))
        {
            return true;
        }

        // サロゲートペアのチェック.
        foreach (char ch in input)
        {
            if (string.IsNullOrEmpty(ch.ToString()))
            {
                continue;
            }

            // Surrogate code units occur only in characters outside the Basic Multilingual Plane,
            // so every such character is rejected.
            if (char.IsSurrogate(ch))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// シングルラインで扱うため、CR+LFを削除する.
    /// </summary>
    /// <returns>文字列.</returns>
    /// <param name="str">削除対象とする文字列.</param>
    private static string TrimCRAndLF(string str)
    {
        return string.IsNullOrEmpty(str) ? str : str.Replace("\n", string.Empty).Replace("\r", string.Empty);
    }

    /// <summary>
    /// UIInputの初期値を設定.
    /// </summary>
    /// <param name="input">対象のinput.</param>
    /// <param name="initialValue">initialValue初期値（表示名）.</param>
    public static void SetupInputForSingleLine(UIInput input, string initialValue)
    {
        // The delegate captures currentValue, so each edit is checked against the last value the
        // filter let through.
        string currentValue = input.value = initialValue;
        input.onChange.Add(new EventDelegate(() =>
            {
                var filteredValue = UserInputFilter.FilterForSingleLine(currentValue, input.value);
                input.value = filteredValue;
                currentValue = filteredValue;
            }));
    }
}
