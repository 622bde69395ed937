/*
 * Groups TextChecker's static checks into forbidden characters, character kinds and formats.
 * IncludeXmlProhibitionCharacter answers true when it finds a forbidden character, so an empty
 * string gives false. Every other check answers whether the text is acceptable, and each of them
 * accepts an empty string.
 */
using SigsamConsole.Core;
using Xunit;

namespace SigsamConsole.Tests
{
    /// <summary>
    /// Each check's accept branch, reject branch and answer for an empty string.
    /// </summary>
    public class TextCheckerTests
    {
        [Fact]
        public void ProhibitionChecks()
        {
            // Kanji and ASCII letters pass, but half-width katakana and a circled digit count as
            // forbidden.
            Assert.False(TextChecker.IncludeXmlProhibitionCharacter("申請abc"));
            Assert.True(TextChecker.IncludeXmlProhibitionCharacter("ｱ"));
            Assert.True(TextChecker.IncludeXmlProhibitionCharacter("①"));
            Assert.False(TextChecker.IncludeXmlProhibitionCharacter(""));

            Assert.True(TextChecker.ValidFileNameProhibitionCharacter("申請書.xml"));
            // A half-width space makes the file name invalid.
            Assert.False(TextChecker.ValidFileNameProhibitionCharacter("申請 書.xml"));
            Assert.True(TextChecker.ValidFileNameProhibitionCharacter(""));
        }

        [Fact]
        public void CharacterKindChecks()
        {
            Assert.True(TextChecker.Zenkaku("全角カナ"));
            Assert.False(TextChecker.Zenkaku("全角a"));
            // An ideographic space fails Zenkaku even though it is full width, and so does an
            // ASCII letter.
            Assert.False(TextChecker.Zenkaku("全角　空白"));
            Assert.True(TextChecker.Zenkaku(""));

            // The full-width hyphen-minus is accepted alongside hiragana, but katakana is not.
            Assert.True(TextChecker.Hiragana("ひらがな－"));
            Assert.False(TextChecker.Hiragana("ひらカナ"));
            Assert.True(TextChecker.Hiragana(""));

            Assert.True(TextChecker.ZenkakuKatakana("カタカナ－"));
            // Half-width katakana fails the full-width katakana check.
            Assert.False(TextChecker.ZenkakuKatakana("ｶﾀｶﾅ"));
            Assert.True(TextChecker.ZenkakuKatakana(""));

            Assert.True(TextChecker.HankakuNumber("0123"));
            // Only ASCII digits count as numbers; full-width digits are rejected.
            Assert.False(TextChecker.HankakuNumber("０１２"));
            Assert.True(TextChecker.HankakuNumber(""));
        }

        [Fact]
        public void FormatChecks()
        {
            Assert.True(TextChecker.ValidEmailAddress("sato@example.com"));
            // A domain without a dot is rejected.
            Assert.False(TextChecker.ValidEmailAddress("sato@example"));
            Assert.True(TextChecker.ValidEmailAddress(""));

            Assert.True(TextChecker.ValidPhoneNumber("03-1234-5678"));
            // Phone numbers and zip codes are accepted only with their hyphens.
            Assert.False(TextChecker.ValidPhoneNumber("0312345678"));
            Assert.True(TextChecker.ValidPhoneNumber(""));

            Assert.True(TextChecker.ValidZip("100-0001"));
            Assert.False(TextChecker.ValidZip("1000001"));
            Assert.True(TextChecker.ValidZip(""));
        }
    }
}
