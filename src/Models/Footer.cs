/*
 * Holds up to six footer lines, each with an optional font style, and writes them as one 'Y'
 * command where every line adds a style field and then a text field.
 */
namespace GreekEcrs.CitizenIII.Models
{
    /// <summary>
    /// 打印页脚,支持打印6行，可以单独设置每行的字体大小
    /// </summary>
    public class Footer
    {
        public FontStyle? FontStyle1 { get; set; }

        public FontStyle? FontStyle2 { get; set; }

        public FontStyle? FontStyle3 { get; set; }

        public FontStyle? FontStyle4 { get; set; }

        public FontStyle? FontStyle5 { get; set; }

        public FontStyle? FontStyle6 { get; set; }

        public string Line1 { get; set; } = "";

        public string Line2 { get; set; } = "";

        public string Line3 { get; set; } = "";

        public string Line4 { get; set; } = "";

        public string Line5 { get; set; } = "";

        public string Line6 { get; set; } = "";

        public override string ToString()
        {
            // An unset style is written as an empty field and the text is inserted unchanged. With
            // no styles set and only Line1 "Hi", the result is "Y//Hi" followed by ten slashes.
            var str = $"Y/{ (FontStyle1.HasValue ? ((int)FontStyle1.Value).ToString() : "") }/{ Line1 }" +
                $"/{ (FontStyle2.HasValue ? ((int)FontStyle2.Value).ToString() : "") }/{ Line2 }" +
                $"/{ (FontStyle3.HasValue ? ((int)FontStyle3.Value).ToString() : "") }/{ Line3 }" +
                $"/{ (FontStyle4.HasValue ? ((int)FontStyle4.Value).ToString() : "") }/{ Line4 }" +
                $"/{ (FontStyle5.HasValue ? ((int)FontStyle5.Value).ToString() : "") }/{ Line5 }" +
                $"/{ (FontStyle6.HasValue ? ((int)FontStyle6.Value).ToString() : "") }/{ Line6 }";
            return str;
        }
    }
}
